/*
 * Holds the stored memory trace as separate real, imaginary and conjugate-square lists, sized by
 * SetNumPoints. It is serializable through custom ISerializable code that stores and restores only
 * the data field under the key "Data". InitializeFromClone copies that same field from another
 * instance.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using ObneTec;

#endregion Using Directives

namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// The constructor marked private below and GetObjectData must use the same "Data" key, or
    /// reading saved data fails.
    /// </summary>
    [Serializable()]     
    internal class MemoryData : AbstractDataClass, ISerializable
    {
        #region Constructors
        /// <summary>
        /// Starts with three empty lists; SetNumPoints gives them their length. The type argument
        /// is kept as the buffer's id.
        /// </summary>
        public MemoryData(MTEnum.TraceBuffEnum type)
        {
            realValues = new List<float>();
            imagValues = new List<float>();
            conjugateSquare = new List<float>();
            id = type;
        }

        // Custom Serialization is supported
        private MemoryData(SerializationInfo info, StreamingContext context)  
        { 
            // Reset the property value using the GetValue method.
            try
            {
                // This path restores only the data field and does not create the real, imaginary
                // or conjugate-square lists.
                data = (List<List<float>>)info.GetValue("Data", typeof(List<List<float>>));
            }
            catch(Exception ex)
            {
                // Errors are logged and then rethrown, so a failed read also fails the surrounding
                // deserialization.
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of MemoryData.", ex);
                throw ex;
            }
        }

        #endregion

        #region Interface Implementation: ISerializable

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            try
            {
                info.AddValue("Data", (object)data);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of MemoryData.", ex);
                throw ex;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Takes over only the clone's data field; the value lists and the point count stay as they
        /// are.
        /// </summary>
        internal void InitializeFromClone(MemoryData clone)
        {
            data = clone.data;
        }
      
        internal void SetToDefault()
        {
            
        }

        private void ReducePoints(List<float> list, int points, float val)
        {
            list.Clear();
            list = null;

            list = new List<float>();
            for (int i = 0; i < points; i++)
            {
                list.Add(val);
            }
        }

        /// <summary>
        /// Resizes all three lists to exactly the given number of points, keeping existing values.
        /// New entries are padded with -20 for real values, 0 for imaginary values and 1 for the
        /// conjugate square.
        /// </summary>
        protected override void SetNumPoints(int points)
        {
            // Example: 3 real values and 5 points adds two entries of -20.0, giving indices 3 and
            // 4.
            if (points > this.realValues.Count)
            {
                int difference = points - this.realValues.Count;
                for (int i = 0; i < difference; i++)
                {
                    this.realValues.Add(-20.0f);
                }
            }

            if (points > this.imagValues.Count)
            {
                int difference = points - this.imagValues.Count;
                for (int i = 0; i < difference; i++)
                {
                    this.imagValues.Add(0.0f);
                }
            }

            if (points > this.conjugateSquare.Count)
            {
                int difference = points - this.conjugateSquare.Count;
                for (int i = 0; i < difference; i++)
                {
                    this.conjugateSquare.Add(1.0f);
                }
            }
             
            // Shrinking removes the tail from index points onward. Example: 10 values and 4 points
            // gives removalAmount 6, starting at index 4, so indices 4..9 go. Zero points simply
            // clears the list.
            if (points < this.realValues.Count)
            {
                if (points == 0)
                {
                    this.realValues.Clear();
                }
                else
                {
                    int removalAmount = this.realValues.Count - points;
                    int removalExclusiveStart = points - 1;
                    this.realValues.RemoveRange(removalExclusiveStart + 1, removalAmount);

                    // Capacity is trimmed only when the helper reports it worthwhile. The real
                    // list keeps one extra slot, while the other two lists are trimmed to their
                    // exact count.
                    if (HelperFunctions.CallTrimExcess(this.realValues))
                    {
                        this.realValues.TrimExcess();
                        this.realValues.Capacity = this.realValues.Count + 1;
                    }
                }
            }

            if (points < this.imagValues.Count)
            {
                if (points == 0)
                {
                    this.imagValues.Clear();
                }
                else
                {
                    int removalAmount = this.imagValues.Count - points;
                    int removalExclusiveStart = points - 1;
                    this.imagValues.RemoveRange(removalExclusiveStart + 1, removalAmount);

                    if (HelperFunctions.CallTrimExcess(this.imagValues))
                    {
                        this.imagValues.TrimExcess();
                        this.imagValues.Capacity = this.imagValues.Count;
                    }
                }
            }

            if (points < this.conjugateSquare.Count)
            {
                if (points == 0)
                {
                    this.conjugateSquare.Clear();
                }
                else
                {
                    int removalAmount = this.conjugateSquare.Count - points;
                    int removalExclusiveStart = points - 1;
                    this.conjugateSquare.RemoveRange(removalExclusiveStart + 1, removalAmount);

                    if (HelperFunctions.CallTrimExcess(this.conjugateSquare))
                    {
                        this.conjugateSquare.TrimExcess();
                        this.conjugateSquare.Capacity = this.conjugateSquare.Count;
                    }
                }
            }

            // The stored count is updated, and the valid index range resets to 0..0 until new data
            // sets it again.
            numPoints = points;
            this.StartIndex = 0;
            this.StopIndex = 0;
        }
        #endregion Methods
    }
}
