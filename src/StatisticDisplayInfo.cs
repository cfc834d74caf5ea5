/*
 * Builds the text shown for a trace's statistics: mean, standard deviation and peak-to-peak for an
 * upper and a lower graph, the statistic range, and a one-line table summary. UpdateReadoutString
 * pulls the numbers from the parent statistic, formats them in the units the graph type calls for,
 * and stores them. The readout properties only return those stored strings, so they change only
 * after that call. Which side is refreshed and which side TableReadout shows both follow the graph
 * type's group and the same upper-graph check, so the two agree.
 */
using System;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;
using ObneTec.VNAException;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
    internal class StatisticDisplayInfo : ObneTec.IStatisticDisplayInfo,
        System.Runtime.Serialization.ISerializable
    {
        #region Private Member Variables
        /// <summary>
        /// Through parent.Parent, the readouts reach the trace number, the active marker and the
        /// parent trace.
        /// </summary>
        private IIStatistic parent;

        /// <summary>
        /// Prefix for TableReadout: the trace number plus a space for some models, otherwise empty.
        /// </summary>
        private string chanTraceString = "";
        /// <summary>
        /// Shown until UpdateReadoutString first formats real values.
        /// </summary>
        private string upperMean = "0.00 dB";
        private string lowerMean = "0.00 dB";
        private string upperStdDev = "0.00 dB";
        private string lowerStdDev = "0.00 dB";
        private string upperPToP = "0.00 dB";
        private string lowerPToP = "0.00 dB";

        /// <summary>
        /// Labels padded to the same width, prepended by the WHeading properties and RangeReadout.
        /// </summary>
        private string meanStr = "Mean      : ";
        private string stdDevStr = "Std.Dev.  : ";
        private string pToPStr = "P-P       : ";
        private string statRangeStr = "Stat.Range: ";

        /// <summary>
        /// Defaults to A_Two; the constructor overwrites it with the caller's model.
        /// </summary>
        private ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.A_Two;
        #endregion

        #region Private Properties
        private string ChanTraceString
        {
            get { return chanTraceString; }
            set { chanTraceString = value; }
        }
        #endregion

        #region Internal Properties
        internal IIStatistic Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        #endregion

        #region Constructor
        public StatisticDisplayInfo(IIStatistic parent,
            ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            Parent = parent;
            m_NIVNAModel = enumNIVNAModel;

            // Only B_One and Zero get the trace-number prefix; for example, trace 3 gives "3 ".
            // For other models, TableReadout starts with an empty prefix.
            if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.B_One ||
                    m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.Zero)
            {
                // Relies on Parent being assigned just above; for these two models, a null parent
                // throws here.
                chanTraceString = Parent.Parent.TraceNum.ToString() + " ";
            }
        }

        protected StatisticDisplayInfo(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion

        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion

        #region IStatisticDisplayInfo Properties

        public string RangeReadout
        {
            get
            {
                // In the active-marker-to-reference range, the text is "Stat.Range: " followed by
                // the helper's marker label and " to Ref."; any other range gives "Stat.Range:
                // Entire Swp.".
                string retStr = statRangeStr;
                if (Parent.StatisticRange ==
                    ObneTec.MTEnum.StatisticRangeEnum.ActiveMktoRef)
                {
                    retStr += HelperFunctions.GetMarkerNumString(Parent.Parent.ActiveMarkerNum) +
                        " to Ref.";
                }
                else
                {
                    retStr += ("Entire Swp.");
                }

                return retStr;
            }
        }

        

        public string LowerDeviationReadout
        {
            get { return lowerStdDev; }
            internal set { lowerStdDev = value; }
        }

        /// <summary>
        /// Joins the padded heading with the stored value; for example, "Std.Dev.  : 0.00 dB"
        /// before any update.
        /// </summary>
        public string LowerDeviationReadoutWHeading
        {
            get { return stdDevStr + LowerDeviationReadout; }
        }

        public string LowerMeanReadout
        {
            get { return lowerMean; }
            internal set { lowerMean = value; }
        }

        public string LowerMeanReadoutWHeading
        {
            get { return meanStr + LowerMeanReadout; }
        }

        public string LowerPeakToPeakReadout
        {
            get { return lowerPToP; }
            internal set { lowerPToP = value; }

        }

        public string LowerPeakToPeakReadoutWHeading
        {
            get { return pToPStr + LowerPeakToPeakReadout; }
        }

        public string UpperDeviationReadout
        {
            get { return upperStdDev; }
            internal set { upperStdDev = value; }
        }

        public string UpperDeviationReadoutWHeading
        {
            get { return stdDevStr + UpperDeviationReadout; }
        }

        public string UpperMeanReadout
        {
            get { return upperMean; }
            internal set { upperMean = value; }
        }

        public string UpperMeanReadoutWHeading
        {
            get { return meanStr + UpperMeanReadout; }
        }

        public string UpperPeakToPeakReadout
        {
            get { return upperPToP; }
            internal set { upperPToP = value; }
        }

        public string UpperPeakToPeakReadoutWHeading
        {
            get { return pToPStr + UpperPeakToPeakReadout; }
        }
        
        #region TableReadout
        public string TableReadout
        {
            get
            {
                // The graph type is read on every call, so the summary follows the trace's current
                // graph rather than the one used at the last update.
                ObneTec.MTEnum.GraphTypeEnum gtype = Parent.Parent.ParentTrace.GraphType;

                //  based on transmission (only one graph displayed), if using upper 
                //    per rect graph type display upper results 
                if (HelperFunctions.GetGraphTypeGroup(gtype) ==
                    ObneTec.MTEnum.GraphTypeGroup.NoneGroup)
                {
                    // Uses the same upper-or-lower check as UpdateReadoutString, so the side shown
                    // is the side last refreshed for a single-graph type.
                    if (HelperFunctions.CheckIfUseUpperPerRectGraphType(gtype))
                    {
                        return ChanTraceString + " " + ((ObneTec.IResponseSetting)Parent.Parent.ParentTrace.Response).ParamName + " : " +
                            RangeReadout + ";" +
                            "Mean: " + UpperMeanReadout + ";" +
                            "Std.Dev.: " + UpperDeviationReadout + ";" +
                            "P-P: " + UpperPeakToPeakReadout;
                    }
                    return ChanTraceString + " " + ((ObneTec.IResponseSetting)Parent.Parent.ParentTrace.Response).ParamName + " : " +
                        RangeReadout + ";" +
                        "Mean: " + LowerMeanReadout + ";" +
                        "Std.Dev.: " + LowerDeviationReadout + ";" +
                        "P-P: " + LowerPeakToPeakReadout;
                }
                // Every group other than NoneGroup shows both sides, upper first, with each pair
                // comma-separated. For groups UpdateReadoutString leaves untouched, these are
                // earlier or default strings.
                return ChanTraceString + " " + ((ObneTec.IResponseSetting)Parent.Parent.ParentTrace.Response).ParamName + " : " +
                        RangeReadout + ";" +
                        "Mean: " + UpperMeanReadout + ", " + LowerMeanReadout + ";" +
                        "Std.Dev.: " + UpperDeviationReadout + ", " + LowerDeviationReadout + "; " +
                        "P-P: " + UpperPeakToPeakReadout + ", " + LowerPeakToPeakReadout;



            }       // get

        }
        #endregion
        #endregion

        #region Internal Methods
        internal void UpdateReadoutString()
        {
            ObneTec.MTEnum.GraphTypeEnum gtype = Parent.Parent.ParentTrace.GraphType;
            // All six values are read up front, even though a single-graph type formats only three
            // of them.
            float upperM = Parent.UpperMeanValue;
            float lowerM = Parent.LowerMeanValue;
            float upperS = Parent.UpperStdDeviationValue;
            float lowerS = Parent.LowerStdDeviationValue;
            float upperP = Parent.UpperPeakToPeakValue;
            float lowerP = Parent.LowerPeakToPeakValue;

            // If the helper does not set a side's terminator, that side is formatted with
            // SpecialCase1.
            Terminator.TerminatorType ut = Terminator.TerminatorType.SpecialCase1;
            Terminator.TerminatorType lt = Terminator.TerminatorType.SpecialCase1;

            // based on the graph type this method sets
            // upper and lower terminator types
            HelperFunctions.GetYAxisUnitPerGraphType(gtype, ref ut, ref lt);
            switch (HelperFunctions.GetGraphTypeGroup(gtype))
            {
                case ObneTec.MTEnum.GraphTypeGroup.NoneGroup:
                    bool uOn = HelperFunctions.CheckIfUseUpperPerRectGraphType(gtype);
                    // Single graph: only the displayed side is refreshed, and the early return
                    // keeps the lower strings from being overwritten. The other side keeps its
                    // previous text.
                    if (uOn)
                    {
                        UpperMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperM, ut, 5);
                        UpperDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperS, ut, 5);
                        UpperPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperP, ut, 5);
                        return;
                    }
                    LowerMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerM, lt, 5);
                    LowerDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerS, lt, 5);
                    LowerPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerP, lt, 5);
                    break;
                // Split rectangular and Smith chart groups format both sides, upper with ut and
                // lower with lt, all with the same argument 5.
                case ObneTec.MTEnum.GraphTypeGroup.SplitRectGroup:
                    UpperMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperM, ut, 5);
                    UpperDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperS, ut, 5);
                    UpperPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperP, ut, 5);
                    LowerMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerM, lt, 5);
                    LowerDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerS, lt, 5);
                    LowerPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerP, lt, 5);
                    break;
                case ObneTec.MTEnum.GraphTypeGroup.SmithChartGroup:
                    UpperMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperM, ut, 5);
                    UpperDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperS, ut, 5);
                    UpperPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            upperP, ut, 5);
                    LowerMeanReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerM, lt, 5);
                    LowerDeviationReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerS, lt, 5);
                    LowerPeakToPeakReadout =
                            UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(
                            lowerP, lt, 5);
                    break;
                // Any other group leaves all six stored strings as they were, so TableReadout
                // shows earlier or default values for it.
                default:
                    break;
            }
        }
        #endregion
    }
}
