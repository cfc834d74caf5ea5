/*
 * Holds six IRatioData entries twice: in named fields and in a list at fixed positions, 0 AyBy, 1
 * AxBx, 2 SXX, 3 SXY, 4 SYX, 5 SYY. The constructor fills the list with six nulls. Both the enum
 * indexer setter and each named setter write the field and the matching list slot together, so
 * either route finds the same object. NumPoints is a stored number only and does not resize the
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ObneTec.MTEnum;
using ObneTec;
using NMath = CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    [Serializable]
    class RecipOrthoCollection : IRecipOrthoCollection
    {
        #region Private Declarations
        private List<IRatioData> recipOrthoBuffer = null;

        int numPoints = 0;

        IRatioData axbx = null;
        IRatioData ayby = null;
        IRatioData sxx = null;
        IRatioData sxy = null;
        IRatioData syx = null;
        IRatioData syy = null;
        #endregion

        #region Properties
        /// <summary>
        /// Assigning a new list replaces what the indexer getter and Count see, while the named
        /// getters keep returning the fields.
        /// </summary>
        public List<IRatioData> RecipOrthoBuffer
        { 
            get { return recipOrthoBuffer; }
            set { recipOrthoBuffer = value; }
        }
        #endregion
   
        #region Constructors
        /// <summary>
        /// The fields are still null here, so this adds six null placeholders; the order of the Add
        /// calls fixes the slot of each name.
        /// </summary>
        public RecipOrthoCollection()
        {
            RecipOrthoBuffer = new List<IRatioData>();
            RecipOrthoBuffer.Add(ayby);
            RecipOrthoBuffer.Add(axbx);
            RecipOrthoBuffer.Add(sxx);
            RecipOrthoBuffer.Add(sxy);
            RecipOrthoBuffer.Add(syx);
            RecipOrthoBuffer.Add(syy);
        }
        #endregion

        #region ICollection<RatioData>
        /// <summary>
        /// Six after construction; the setters in this class replace slots and never change the
        /// count.
        /// </summary>
        public int Count
        {
            get { return RecipOrthoBuffer.Count; }
        }

        // We keep our own count because the user can deal with any N exted complex numbers.
        // This is our numPoints.
        public int NumPoints
        {
            get { return numPoints; }
            set { numPoints = value; }
        }
        #endregion

        #region IList<RatioData>
        /// <summary>
        /// The enum value is used directly as the list position. Setting a key outside 0 to 5
        /// throws from the list before the switch runs, so no field changes.
        /// </summary>
        public IRatioData this[RecipOrthoTableEnum key]
        {
            get 
            { 
                return RecipOrthoBuffer[(int)key]; 
            }
            set 
            { 
                RecipOrthoBuffer[(int)key] = value; 
                switch ((int)key)
                {
                    case 0: ayby = value; break;
                    case 1: axbx = value; break;
                    case 2: sxx = value; break;
                    case 3: sxy = value; break;
                    case 4: syx = value; break;
                    case 5: syy = value; break;
                }
            }
        }
        #endregion

        public IRatioData AxBx_YDriving
        {
            get
            {
                return axbx;
            }
            set
            {
                axbx = value;
                // Removing and inserting at the same position replaces slot 1 and keeps the count
                // at six; the other named setters do the same at their own slots.
                RecipOrthoBuffer.RemoveAt(1);
                RecipOrthoBuffer.Insert(1, axbx);
            }
        }

        public IRatioData AyBy_XDriving
        {
            get
            {
                return ayby;
            }
            set
            {
                ayby = value;
                RecipOrthoBuffer.RemoveAt(0);
                RecipOrthoBuffer.Insert(0, ayby);
            }
        }

        public IRatioData SXX
        {
            get
            {
                return sxx;
            }
            set
            {
                sxx = value;
                RecipOrthoBuffer.RemoveAt(2);
                RecipOrthoBuffer.Insert(2, sxx);
            }
        }

        public IRatioData SYX
        {
            get
            {
                return syx;
            }
            set
            {
                syx = value;
                RecipOrthoBuffer.RemoveAt(4);
                RecipOrthoBuffer.Insert(4, syx);
            }
        }

        public IRatioData SXY
        {
            get
            {
                return sxy;
            }
            set
            {
                sxy = value;
                RecipOrthoBuffer.RemoveAt(3);
                RecipOrthoBuffer.Insert(3, sxy);
            }
        }

        public IRatioData SYY
        {
            get
            {
                return syy;
            }
            set
            {
                syy = value;
                RecipOrthoBuffer.RemoveAt(5);
                RecipOrthoBuffer.Insert(5, syy);
            }
        }
    }
}
