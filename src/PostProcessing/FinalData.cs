/*
 * Concrete final-data buffers that start at 201 points, with every real value at -20, every
 * imaginary value at 0 and every magnitude-squared value at 1. SetNumPoints resizes the three
 * lists independently of one another. Whenever a list grows or shrinks, every one of its entries
 * is reset to that list's default, so no data survives a point-count change. Every call also zeros
 * StartIndex and StopIndex, even when the count is unchanged.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal class FinalData : AbstractDataClass
    {
        #region CONSTRUCTORS
        /// <summary>
        /// The buffer id is fixed here; the base class exposes it only through the read-only
        /// BuffId.
        /// </summary>
        public FinalData(MTEnum.TraceBuffEnum type)
        {
            // default to 201 points
            realValues = new List<float>();
            imagValues = new List<float>();
            conjugateSquare = new List<float>();

            // numPoints still holds its field initializer, 201, at this point, so each list ends
            // up with 201 entries.
            for (int i = 0; i < numPoints; ++i)
            {
                realValues.Add( -20f );
                imagValues.Add( 0f );
                conjugateSquare.Add( 1f );
            }

            id = type;
        }

        #endregion

        #region HELPERS
    

        private void ReducePoints(ref List<float> list, int points, float val)
        {
            list.Clear();
            list = null;
            list = new List<float>();
            for (int i = 0; i < points; ++i)
            {
                list.Add(val);
            }
        }

        private List<float> ReducePoints(List<float> list, int points, float val)
        {
            list.Clear();
            list = null;
            List<float> returnValue = new List<float>();
            for (int i = 0; i < points; ++i)
            {
                returnValue.Add(val);
            }
            return returnValue;
        }

        #endregion

        #region Virtual
        protected override void SetNumPoints(int points)
        {
            // Growing: existing entries are overwritten with -20 before the shortfall is appended.
            // For example, going from 201 to 401 resets the 201 entries and adds 200 more.
            if (points > this.realValues.Count)
            {
                // pad with noise floor
                int populateRealValues = points - this.realValues.Count;
                for (int i = 0; i < this.realValues.Count; ++i)
                {
                    this.realValues[i] = -20f;
                }

                for (int i = 0; i < populateRealValues; ++i)
                {
                    realValues.Add(-20f);
                }
            }
            if (points > this.imagValues.Count)
            {
                // pad with noise floor
                int populateImagValues = points - this.imagValues.Count;
                for (int i = 0; i < this.imagValues.Count; ++i)
                {
                    this.imagValues[i] = 0f;
                }

                for (int i = 0; i < populateImagValues; ++i)
                {
                    this.imagValues.Add(0f);
                }
            }
            if (points > this.conjugateSquare.Count)
            {
                // pad with 1's
                int populateConjugateVals = points - this.conjugateSquare.Count;
                for (int i = 0; i < this.conjugateSquare.Count; ++i)
                {
                    this.conjugateSquare[i] = 1f;
                }

                for (int i = 0; i < populateConjugateVals; ++i)
                {
                    this.conjugateSquare.Add(1f);
                }
            }

            // Shrinking: removing Count - points entries from index points - 1 leaves exactly
            // points entries. For 201 to 100, it removes 101 entries from index 99, leaving 100,
            // which are then reset to -20. A target of zero clears the list instead, since points
            // - 1 would be a negative index.
            if (points < this.realValues.Count)
            {
                if (points == 0)
                {
                    this.realValues.Clear();
                }
                else
                {
                    int removeCount = this.realValues.Count - points;
                    int startIndex = points - 1;
                    this.realValues.RemoveRange(startIndex, removeCount);
                    for (int i = 0; i < this.realValues.Count; ++i)
                    {
                        this.realValues[i] = -20f;
                    }
                    // Capacity is shrunk only when the helper says so for this list. Setting
                    // Capacity to Count after TrimExcess forces it down even where TrimExcess
                    // alone would keep spare space.
                    if (HelperFunctions.CallTrimExcess(realValues))
                    {
                        this.realValues.TrimExcess();
                        this.realValues.Capacity = this.realValues.Count;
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
                    int removeCount = this.imagValues.Count - points;
                    int startIndex = points - 1;
                    this.imagValues.RemoveRange(startIndex, removeCount);
                    for (int i = 0; i < this.imagValues.Count; ++i)
                    {
                        this.imagValues[i] = 0f;
                    }
                    if (HelperFunctions.CallTrimExcess(imagValues))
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
                    int removeCount = this.conjugateSquare.Count - points;
                    int startIndex = points - 1;
                    this.conjugateSquare.RemoveRange(startIndex, removeCount);
                    for (int i = 0; i < this.conjugateSquare.Count; ++i)
                    {
                        this.conjugateSquare[i] = 1f;
                    }
                    if (HelperFunctions.CallTrimExcess(conjugateSquare))
                    {
                        this.conjugateSquare.TrimExcess();
                        this.conjugateSquare.Capacity = this.conjugateSquare.Count;
                    }
                }
            }
            // The count is recorded only after all three lists are resized. The start/stop window
            // is set to 0 whether or not any list changed size.
            numPoints = points;
            StartIndex = 0;
            StopIndex = 0;
        }
        #endregion

    }
}
