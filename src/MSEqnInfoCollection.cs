/*
 * Keeps one equation entry per source for a band, built in source order so that the entry for
 * source i sits at list index i and the indexer can turn a source enum straight into a position.
 * Three constructors choose the kind of entry: BlankMSEqnInfo placeholders with no band, MSEqnInfo
 * entries bound to a band controller, or MSEqnInfo copies of another collection rebound to a new
 * controller. Each validated MSEqnInfo setter first range-checks the new value. Outside define
 * mode it then puts the value in place for a moment and asks the band's control whether the whole
 * band is still valid, restoring the old value before deciding. A value that passes is kept and
 * raises the edit mode flag if it differs, and listeners are notified after every attempt,
 * including rejected ones.
 */
using System;
using System.Collections.Generic;

using VallaLio.Impl.Validation;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// This is the class that holds a collection of MultipleSrcEqn items.
    /// A user can obtains an enumerator on this collection using the 
    /// "GetEnumerator()" method to go through the collection in the order the 
    /// objects were created. 
    /// </summary>
    /// <remarks>
    /// This class implements the clone interface using copy constructor
    /// </remarks>
    [Serializable]
    internal class MSEqnInfoCollection :
        IMSEqnInfoCollection,
        System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The index equals the integer value of the source enum; the list is filled once by a
        /// constructor and is never resized in this class.
        /// </summary>
        private List<IMSEqnInfo> msEqnInfo;
        /// <summary>
        /// Stays 0 in the placeholder constructor, since no controller is given there.
        /// </summary>
        private int bandNum;


        #region Constructors, Cloning etc...
        /// <summary>
        /// Builds maxSrc placeholders; for example, maxSrc 3 gives sources 0, 1 and 2 at indices 0,
        /// 1 and 2. A maxSrc of 0 gives an empty collection, and a negative maxSrc makes the List
        /// constructor throw.
        /// </summary>
        public MSEqnInfoCollection(int maxSrc, MTEnum.MSEqnSrc eqnSrc)
        {
            this.msEqnInfo = new List<IMSEqnInfo>(maxSrc);
            for (int i = 0; i < maxSrc; i++)
            {
                BlankMSEqnInfo blank = new BlankMSEqnInfo((MTEnum.SrcEnum)i, eqnSrc);
                this.msEqnInfo.Add(blank);
            }
        }

        /// <summary>
        /// Copies bandNum and each entry from clone, rebinding the copies to ctrl. clone must hold
        /// at least maxSrc entries, and each of those entries must be an MSEqnInfo, because a
        /// BlankMSEqnInfo at any of those positions makes the cast throw InvalidCastException.
        /// </summary>
        public MSEqnInfoCollection(int maxSrc, MultipleSrcBand ctrl, MSEqnInfoCollection clone)
        {
            this.bandNum = clone.bandNum;
            this.msEqnInfo = new List<IMSEqnInfo>(maxSrc);
            for (int i = 0; i < maxSrc; i++)
            {
                MSEqnInfo eqns = new MSEqnInfo(ctrl, (MSEqnInfo)clone[(MTEnum.SrcEnum)i]);
                this.msEqnInfo.Add(eqns);
            }
        }
        /// <summary>
        /// Takes the band number from the controller, and every entry gets the controller along
        /// with the integer and offset validators.
        /// </summary>
        public MSEqnInfoCollection(int maxSrc, MultipleSrcBand ctrl, MTEnum.MSEqnSrc eqnSrc)
        {
            this.bandNum = ctrl.BandNum;
            this.msEqnInfo = new List<IMSEqnInfo>(maxSrc);
            for (int i = 0; i < maxSrc; i++)
            {
                MSEqnInfo eqns = new MSEqnInfo((MTEnum.SrcEnum)i, ctrl, eqnSrc);
                this.msEqnInfo.Add(eqns);
            }
        }


        #endregion

        #region ISerializable Implementation

        protected MSEqnInfoCollection(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            // A failure here is logged and not rethrown; if the EqnInfo entry could not be read,
            // msEqnInfo stays null and any later indexing or enumeration throws.
            try
            {
                this.bandNum = info.GetInt32("BandNum");
                this.msEqnInfo = (List<IMSEqnInfo>)info.GetValue("EqnInfo", typeof(List<IMSEqnInfo>));
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MSEqnInfoCollection.", e);
            }
        }

        public void GetObjectData(
           System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("BandNum", this.bandNum);
                // The whole list is stored as a single entry, and the formatter serializes each
                // element by its own type.
                info.AddValue("EqnInfo", this.msEqnInfo);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MSEqnInfoCollection.cs", e);
            }
        }


        #endregion

        #region IMSEqnInfoCollection Members

        /// <summary>
        /// Yields the entries in index order, which is source order.
        /// </summary>
        public System.Collections.Generic.IEnumerator<IMSEqnInfo> GetEnumerator()
        {
            return this.msEqnInfo.GetEnumerator();
        }

        public IMSEqnInfo this[MTEnum.SrcEnum key]
        {
            get
            {
                // A key outside 0 to count-1 throws ArgumentOutOfRangeException from List. The
                // setter replaces the entry without touching that entry's SrcNum, so the two can
                // disagree.
                return this.msEqnInfo[(int)key];
            }
            set
            {
                this.msEqnInfo[(int)key] = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// A placeholder entry with plain fields: its setters do no range or band validation and send
    /// no notification. It starts with divisor 1, multiplier 1, offset 0 and cwFlag false.
    /// </summary>
    internal class BlankMSEqnInfo : IMSEqnInfo
    {
        int divisor = 1;
        double multipler = 1;
        bool cwFlag;
        double offset;
        MTEnum.SrcEnum srcNum;
        MTEnum.MSEqnSrc eqnSrc;

        public BlankMSEqnInfo(MTEnum.SrcEnum srcNum, MTEnum.MSEqnSrc eqnSrc)
        {
            this.srcNum = srcNum;
            this.eqnSrc = eqnSrc;
        }
        /// <summary>
        /// Copies the four equation values and keeps this entry's own source number and equation
        /// source.
        /// </summary>
        internal void SetEqnInfo(IMSEqnInfo eqnInfo)
        {
            this.divisor = eqnInfo.Divisor;
            this.multipler = eqnInfo.Multiplier;
            this.offset = eqnInfo.Offset;
            this.cwFlag = eqnInfo.CwFlag;
        }
        #region IMultipleSrcSrcEqn Members

        public ObneTec.MTEnum.SrcEnum SrcNum
        {
            get
            {
                return this.srcNum;
            }
            internal set
            {
                this.srcNum = value;
            }
        }

        public MTEnum.MSEqnSrc EqnSrc
        {
            get
            {
                return this.eqnSrc;
            }
            set
            {
                this.eqnSrc = value;
            }
        }

        public bool CwFlag
        {
            get
            {
                return this.cwFlag;
            }
            set
            {
                this.cwFlag = value;
            }
        }

        public int Divisor
        {
            get
            {
                return this.divisor;
            }
            set
            {
                this.divisor = value;
            }
        }

        public double Multiplier
        {
            get
            {
                return this.multipler;
            }
            set
            {
                this.multipler = value;
            }
        }

        public double Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                this.offset = value;
            }
        }

        #endregion
    }
    /// <summary>
    /// An instance of this class is available to set an equation for one specific 
    /// source for one specfic band. Only mulitple source bands can access this class.
    /// </summary>
    [Serializable]
    internal class MSEqnInfo : IMSEqnInfo, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// These validators are created only by the two band-bound constructors; an entry made any
        /// other way has them null until they are assigned here.
        /// </summary>
        internal Validator<double> OffsetValidator
        {
            get { return offsetValidator; }
            set { offsetValidator = value; }
        }

        internal Validator<int> RangeValidator
        {
            get { return rangeValidator; }
            set { rangeValidator = value; }
        }

        internal Validator<double> RangeValidatorDouble
        {
            get { return rangeValidatorD; }
            set { rangeValidatorD = value; }
        }


        int divisor = 1;
        double multiplier = 1;
        bool cwFlag;
        double offset;
        MTEnum.SrcEnum srcNum;
        MTEnum.MSEqnSrc eqnSrc;


        int bandNum;
        /// <summary>
        /// Used for the define-mode check, band validation, edit mode and notifications. It is null
        /// after the two-argument constructor and after deserialization, so it must be assigned
        /// before any validated setter runs.
        /// </summary>
        MultipleSrcBand bandCtrl;
        Validator<int> rangeValidator;
        Validator<double> rangeValidatorD;
        Validator<double> offsetValidator;

        internal MultipleSrcBand BandCtrl
        {
            get { return bandCtrl; }
            set { bandCtrl = value; }
        }

        /// <summary>
        /// Copies the four equation values directly into the fields, skipping validation, edit mode
        /// and notification.
        /// </summary>
        internal void SetEqnInfo(IMSEqnInfo eqnInfo)
        {
            this.divisor = eqnInfo.Divisor;
            this.multiplier = eqnInfo.Multiplier;
            this.offset = eqnInfo.Offset;
            this.cwFlag = eqnInfo.CwFlag;
        }

        #region Public Property Accessors

        public MTEnum.MSEqnSrc EqnSrc
        {
            get
            {
                return this.eqnSrc;
            }
            set
            {
                this.eqnSrc = value;
            }
        }
        #endregion

        #region Private Member Accessors
        #endregion

        #region Constructors and ISerialize Interfaces
        /// <summary>
        /// Creates an entry with no controller and no validators, so the validated setters need
        /// both assigned through the internal properties first.
        /// </summary>
        public MSEqnInfo(MTEnum.SrcEnum srcNum, MTEnum.MSEqnSrc eqnSrc)
        {
            this.srcNum = srcNum;
            this.eqnSrc = eqnSrc;
        }


        public MSEqnInfo(MultipleSrcBand ctrl, MSEqnInfo clone)
        {
            this.bandCtrl = ctrl;

            this.srcNum = clone.SrcNum;
            this.bandNum = clone.bandNum;
            this.eqnSrc = clone.eqnSrc;

            // Divisor is limited to the range -1000 to 1000 and offset to the range -9e15 to 9e15;
            // the multiplier check uses whatever RangeValidatorDouble holds.
            this.RangeValidator = new RangeValidator<int>(new ValidationSpec<int>(-1000, 1000));
            this.OffsetValidator = new RangeValidator<double>(new ValidationSpec<double>(-9e+15, 9e+15));

            this.cwFlag = clone.cwFlag;
            this.divisor = clone.divisor;
            this.multiplier = clone.multiplier;
            this.offset = clone.offset;

        }
        public MSEqnInfo(MTEnum.SrcEnum srcNum, MultipleSrcBand ctrl, MTEnum.MSEqnSrc eqnSrc)
        {
            this.bandCtrl = ctrl;
            this.srcNum = srcNum;
            this.bandNum = ctrl.BandNum;
            this.eqnSrc = eqnSrc;

            this.RangeValidator = new RangeValidator<int>(new ValidationSpec<int>(-1000, 1000));
            this.OffsetValidator = new RangeValidator<double>(new ValidationSpec<double>(-9e+15, 9e+15));

        }
        /// <summary>
        /// Restores the equation values, source and band number; the controller and validators are
        /// not part of the serialized data.
        /// </summary>
        protected MSEqnInfo(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                this.cwFlag = info.GetBoolean("CwFlag");
                this.divisor = info.GetInt32("Divisor");
                this.multiplier = info.GetDouble("Multiplier");
                this.offset = info.GetDouble("Offset");
                this.srcNum = (MTEnum.SrcEnum)info.GetValue("SrcNum", typeof(MTEnum.SrcEnum));
                this.eqnSrc = (MTEnum.MSEqnSrc)info.GetValue("EqnSrc", typeof(MTEnum.MSEqnSrc));
                this.bandNum = info.GetInt32("BandNum");

            }

            catch (Exception e)
            {
                // The error is logged and not rethrown; fields read before the failure keep their
                // values, and the rest keep their initializers.
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MSEqnInfoCollection.", e);
            }
        }

        public void GetObjectData(
           System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                info.AddValue("CwFlag", this.cwFlag);
                info.AddValue("Divisor", this.divisor);
                info.AddValue("Multiplier", this.multiplier);
                info.AddValue("Offset", this.offset);
                info.AddValue("SrcNum", this.srcNum);
                info.AddValue("EqnSrc", this.eqnSrc);
                info.AddValue("BandNum", this.bandNum);

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MSEqnInfoCollection.cs", e);
            }
        }



        #endregion

        #region IMultipleSrcSrcEqn Members
        public MTEnum.SrcEnum SrcNum
        {
            get
            {
                return this.srcNum;
            }
            internal set
            {
                this.srcNum = value;
            }
        }
        /// <summary>
        /// In define mode the setters skip the band-wide check and keep only the per-value range
        /// check.
        /// </summary>
        private bool InDefineMode
        {
            get { return this.BandCtrl.MSControl.IsInDefineMode; }
        }
        public bool CwFlag
        {
            get
            {
                return this.cwFlag;
            }
            set
            {
                // Here prevValue holds the candidate value, unlike in the other setters, since a
                // flag has no per-value validator.
                bool prevValue = value;

                try
                {
                    // The new value sits in the field only while ValidateBand runs, so the band is
                    // checked as if the change were already made; the old value is then restored
                    // before anything is decided.
                    bool tmpValue = this.cwFlag;
                    this.cwFlag = prevValue;
                    bool retValue = true;
                    if (!this.InDefineMode)
                        retValue = this.BandCtrl.MSControl.ValidateBand(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                    this.cwFlag = tmpValue;
                    if (!retValue)
                    {
                        // On rejection, prevValue becomes the old value, so the finally block
                        // below finds nothing to change.
                        prevValue = tmpValue;
                        throw new VNAException.VNAArgumentOutOfRangeException(
                            VNAException.ExceptionEnum.MsEqnOutOfRange,
                            "Equation out of range- CWFlag",
                            "MT MultipleSrc");
                    }
                }
                catch (VNAException.VNAArgumentOutOfRangeException ex)
                {
                    throw ex;
                }
                finally
                {
                    // For example, with cwFlag false, setting true on a valid band gives prevValue
                    // true, which differs from the field, so true is stored and edit mode is set.
                    // If the band is invalid, prevValue is false, nothing changes and the
                    // exception propagates.
                    if (this.cwFlag != prevValue)
                    {
                        this.cwFlag = prevValue;
                        this.BandCtrl.MSControl.SetEditMode(true);
                    }
                    // Listeners are notified after every attempt, including rejected values and
                    // values equal to the current one.
                    BandCtrl.MSControl.SendEventToListener(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                }
            }
        }

        public int Divisor
        {
            get
            {
                return this.divisor;
            }
            set
            {
                // prevValue starts at the current divisor and becomes the candidate only if
                // Validate writes the new value back through the ref.
                int prevValue = this.divisor;
                try
                {
                    this.RangeValidator.Validate(value, ref prevValue);
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
                finally
                {

                    // This block runs even when Validate throws, so the band check and the
                    // notification still happen, using the unchanged divisor.
                    try
                    {

                        // Swaps the candidate into the field for the duration of ValidateBand,
                        // then restores it from tmpValue, so the field holds the old value again
                        // when the decision is made.
                        int tmpValue = this.divisor;
                        if (prevValue != this.divisor)
                            this.divisor = prevValue;

                        bool retValue = true;
                        if (!this.InDefineMode)
                            retValue = this.BandCtrl.MSControl.ValidateBand(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                        this.divisor = tmpValue;
                        if (!retValue)
                        {
                            prevValue = tmpValue;
                            throw new VNAException.VNAArgumentOutOfRangeException(
                                VNAException.ExceptionEnum.MsEqnOutOfRange,
                                "Equation out of range- Divisor",
                                "MT MultipleSrc");
                        }
                    }
                    catch (VNAException.VNAArgumentOutOfRangeException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // For example, with divisor 1, setting 4 when both checks pass leaves
                        // prevValue at 4, which differs from the field, so 4 is stored and edit
                        // mode is set. Setting 1 again leaves edit mode untouched but still
                        // notifies.
                        if (this.divisor != prevValue)
                        {
                            this.divisor = prevValue;
                            this.BandCtrl.MSControl.SetEditMode(true);
                        }
                        BandCtrl.MSControl.SendEventToListener(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));
                    }
                }
            }
        }

        /// <summary>
        /// prevValue starts at the current multiplier, so the multiplier is left unchanged unless
        /// the double validator writes a value back by ref.
        /// </summary>
        public double Multiplier
        {
            get
            {
                return this.multiplier;
            }
            set
            {
                double prevValue = this.multiplier;
                try
                {
                    this.RangeValidatorDouble.Validate(value, ref prevValue);
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
                finally
                {
                    try
                    {

                        double tmpValue = this.multiplier;
                        if (prevValue != this.multiplier)
                            this.multiplier = prevValue;


                        // Outside define mode the band is validated with the candidate multiplier
                        // in place; inside define mode only the per-value check applies.
                        bool retValue = true;
                        if (!this.InDefineMode)
                            retValue = this.BandCtrl.MSControl.ValidateBand(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                        this.multiplier = tmpValue;
                        if (!retValue)
                        {
                            prevValue = tmpValue;
                            throw new VNAException.VNAArgumentOutOfRangeException(
                                VNAException.ExceptionEnum.MsEqnOutOfRange,
                                "Equation out of range- Multiplier",
                                "MT MultipleSrc");
                        }
                    }
                    catch (VNAException.VNAArgumentOutOfRangeException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // For example, with multiplier 1.0, setting 2.5 on a band that rejects it
                        // resets prevValue to 1.0, so the field stays 1.0, edit mode is not set
                        // and the exception leaves the setter after listeners are notified.
                        if (this.multiplier != prevValue)
                        {
                            this.multiplier = prevValue;
                            this.BandCtrl.MSControl.SetEditMode(true);
                        }
                        BandCtrl.MSControl.SendEventToListener(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                    }
                }
            }
        }

        public double Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                // The range applies only if OffsetValidator was created by a band-bound
                // constructor, which gives it -9e15 to 9e15.
                double prevValue = this.offset;
                try
                {
                    this.OffsetValidator.Validate(value, ref prevValue);
                }
                catch (VNAException.VNAArgumentException ex)
                {
                    throw ex;
                }
                finally
                {
                    try
                    {
                        double tmpValue = this.offset;
                        if (prevValue != this.offset)
                            this.offset = prevValue;



                        bool retValue = true;
                        if (!this.InDefineMode)
                            retValue = this.BandCtrl.MSControl.ValidateBand(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                        this.offset = tmpValue;
                        if (!retValue)
                        {
                            prevValue = tmpValue;
                            throw new VNAException.VNAArgumentOutOfRangeException(
                                VNAException.ExceptionEnum.MsEqnOutOfRange,
                                "Equation out of range",
                                "MT MultipleSrc");
                        }
                    }
                    catch (VNAException.VNAArgumentOutOfRangeException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // A changed offset is committed only here, after both checks, and marks
                        // the band control as edited.
                        if (this.offset != prevValue)
                        {
                            this.offset = prevValue;
                            this.BandCtrl.MSControl.SetEditMode(true);
                        }
                        BandCtrl.MSControl.SendEventToListener(new MultipleSrcEventArgs(this.BandCtrl, this.EqnSrc, this));

                    }
                }
            }
        }



        #endregion
    }
}
