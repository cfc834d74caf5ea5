/*
 * Keeps a fixed set of two indicators plus one colour that all of them share. Indicators are
 * reached by position, through the list or through an enum key cast to an int, and enumeration
 * walks the same list. Serialization saves and restores the list and colour under two named keys,
 * while InitializeFromClone takes only the colour from another collection and starts with fresh
 * indicators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using ObneTec;

namespace VallaLio.Impl
{
    [Serializable]
    class GCIndicatorCollection : IGCIndicatorCollection, ISerializable
    {
        private List<IGCIndicator> gcIndicatorList;
        /// <summary>
        /// Both the constructor and InitializeFromClone fill the list with exactly this many
        /// default GCIndicator objects.
        /// </summary>
        private int numOfIndicator = 2;

        public GCIndicatorCollection()
        {
            gcIndicatorList = new List<IGCIndicator>(numOfIndicator);
            for (int i = 0; i < numOfIndicator; i++)
            {
                gcIndicatorList.Add(new GCIndicator());
            }
        }

        public List<IGCIndicator> GCIndicatorList
        {
            get { return gcIndicatorList; }
            set { gcIndicatorList = value; }
        }

        /// <summary>
        /// The enum key's integer value is used as the list position, so a key outside the list's
        /// range throws ArgumentOutOfRangeException.
        /// </summary>
        public IGCIndicator this[MTEnum.GCIndicator key]
        {
            get { return GCIndicatorList[(int)key]; }
            internal set { GCIndicatorList[(int)key] = value; }
        }

        #region IEnumerable<IGCIndicator> Members

        public IEnumerator<IGCIndicator> GetEnumerator()
        {
            return GCIndicatorList.GetEnumerator();
        }

        private Color gcIndicatorColor = MTConstants.DfltGCIndicatorColor;
        public Color GcIndicatorColor
        {
            get
            {
                return gcIndicatorColor;
            }
            set
            {
                gcIndicatorColor = value;
            }
        }

        /// <summary>
        /// Reads the same two key names that GetObjectData writes; renaming a key on only one side
        /// makes stored data unreadable.
        /// </summary>
        public GCIndicatorCollection(SerializationInfo info, StreamingContext context)
        {
            gcIndicatorList = (List<IGCIndicator>)info.GetValue("GCIndicatorCollection", typeof(List<IGCIndicator>));
            gcIndicatorColor = (Color)info.GetValue("GCIndicatorColor", typeof(Color));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("GCIndicatorCollection", gcIndicatorList);
            info.AddValue("GCIndicatorColor", gcIndicatorColor);
        }

        /// <summary>
        /// Indicator states from the clone are not copied; every indicator goes back to its default
        /// values.
        /// </summary>
        public void InitializeFromClone(IGCIndicatorCollection clone)
        {
            gcIndicatorList = new List<IGCIndicator>(numOfIndicator);
            for (int i = 0; i < numOfIndicator; i++)
            {
                gcIndicatorList.Add(new GCIndicator());
            }
            gcIndicatorColor = clone.GcIndicatorColor;
        }
        #endregion

    }
}
