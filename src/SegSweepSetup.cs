/*
 * Holds the settings of a segmented sweep: its type, a list of frequency segments, a start/stop
 * index pair for point sweeps or a start/stop frequency pair for discrete-frequency sweeps, and
 * the total point count. The two list-taking constructors copy the caller's segments into a new
 * list through HelperFunctions.CloneSegmentList, which also fills totalPoints by reference, while
 * the type-only constructor starts with an empty list. ISerializable support writes and reads
 * seven named values; isDiscrete and the access point are not among them, so after deserialization
 * they hold false and null.
 */
using System;
using System.Collections.Generic;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    #region Serialized class
    /// <summary>
    /// With ISerializable the formatter rebuilds the object through the protected
    /// (SerializationInfo, StreamingContext) constructor, not the public ones.
    /// </summary>
    [Serializable]
    class SegSweepSetup : IISegSweepSetup, ISerializable
    {
        private SegSweepType type;
        private List<IFrequencySweepSegment> segments;
        private int startIndex;
        private int stopIndex;
        private double startFreq;
        private double stopFreq;
        private int totalPoints;
        private bool isDiscrete;
        /// <summary>
        /// Stored only by the index-based constructor; the other constructors leave it null.
        /// </summary>
        private IIApplicationAccessPoint appAccessPoint;
        private bool IsDiscrete
        {
            get { return isDiscrete; }
            set { isDiscrete = value; }
        }
		
		/// <summary>
		/// Key names must match those written in GetObjectData exactly; a missing key or wrong type
		/// makes GetValue throw, which is logged and rethrown with its original stack.
		/// </summary>
		protected SegSweepSetup(SerializationInfo info, StreamingContext context)
		{
			try
			{
                this.type = (SegSweepType)info.GetValue("SegType", typeof(SegSweepType));
                this.segments = (List<IFrequencySweepSegment>)info.GetValue("Segments", typeof(List<IFrequencySweepSegment>));
				this.startFreq = info.GetDouble("StartFreq");
				this.stopFreq = info.GetDouble("StopFreq");
                this.startIndex = info.GetInt32("StartIndex");
                this.stopIndex = info.GetInt32("StopIndex");
                this.totalPoints = info.GetInt32("TotalPoints");
			}
			catch (Exception e0)
			{
				MtELWrapper.WriteErrorToEventLog("Error in serialization of SegSweepSetup.", e0);
				throw;
			}
		}
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
                info.AddValue("SegType", this.type);
                // The list is added as one object, so the formatter also serializes every segment
                // it contains.
                info.AddValue("Segments", this.segments);
				info.AddValue("StartFreq", this.startFreq);
				info.AddValue("StopFreq", this.stopFreq);
                info.AddValue("StartIndex", this.startIndex);
                info.AddValue("StopIndex", this.stopIndex);
                info.AddValue("TotalPoints", this.totalPoints);

			}
			catch (Exception e0)
			{
				MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SegSweepSetup", e0);
				throw;
			}
		}
		#endregion

        
        /// <summary>
        /// The caller's segments are not kept; they are copied into a fresh list for a point sweep,
        /// with the model argument fixed to NIVNA_KRAKATOA converted by numeric value to
        /// RENROTIXModel.
        /// </summary>
        public SegSweepSetup(int strt, int stp, List<IFrequencySweepSegment> segs, 
            IIApplicationAccessPoint appAP)
        {
            type = SegSweepType.POINT_SWEEP;
            segments = new List<IFrequencySweepSegment>();
            startIndex = strt;
            stopIndex = stp;
            isDiscrete = false;
            this.appAccessPoint = appAP;
            // totalPoints is passed by ref so the helper sets the point count while copying.
            HelperFunctions.CloneSegmentList(segs, segments, type, ref totalPoints, null, (RENROTIXModel)NIVNAModel.NIVNA_KRAKATOA, appAP);
        }

        /// <summary>
        /// Leaves startIndex and stopIndex at zero and does not store appAP, although it is passed
        /// to the copy helper.
        /// </summary>
        public SegSweepSetup(double strt, double stp, List<IFrequencySweepSegment> segs, 
            IIApplicationAccessPoint appAP)
        {
            type = SegSweepType.DISCRETE_FREQ_SWEEP;
            segments = new List<IFrequencySweepSegment>();
            startFreq = strt;
            stopFreq = stp;
            HelperFunctions.CloneSegmentList(segs, segments, type, ref totalPoints, null, (RENROTIXModel)NIVNAModel.NIVNA_KRAKATOA, appAP);
        }

        /// <summary>
        /// Indices, frequencies and totalPoints all start at zero until set through the properties.
        /// </summary>
        public SegSweepSetup(SegSweepType type)
        {
            this.type = type;
            this.segments = new List<IFrequencySweepSegment>();
        }

        #region IIntSegSweepSettup Members

        public SegSweepType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// The getter returns the live list and the setter stores the given list without copying,
        /// unlike the constructors.
        /// </summary>
        public List<IFrequencySweepSegment> Segments
        {
            get
            {
                return segments;
            }
            set
            {
                segments = value;
            }
        }

        public int StartIndex
        {
            get
            {
                return startIndex;
            }
            set
            {
                startIndex = value;
            }
        }

        public int StopIndex
        {
            get
            {
                return stopIndex;
            }
            set
            {
                stopIndex = value;
            }
        }

        public double StartFreq
        {
            get
            {
                return startFreq;
            }
            set
            {
                startFreq = value;
            }
        }

        public double StopFreq
        {
            get
            {
                return stopFreq;
            }
            set
            {
                stopFreq = value;
            }
        }

        /// <summary>
        /// Set independently of Segments; assigning a new list does not recompute it.
        /// </summary>
        public int TotalNumPoints
        {
            get
            {
                return totalPoints;
            }
            set
            {
                totalPoints = value;
            }
        }

        #endregion
	}
}
