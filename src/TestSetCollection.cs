/*
 * Keeps one TestSet for each of the eleven bands in a list whose position equals the band's enum
 * value. The constructor creates and fills each entry from the band table, the indexer maps a band
 * to its position by integer cast, and serialization stores the whole list under one key.
 * InitializeFromClone and SetToDefault update the existing entries in place instead of replacing
 * them.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable]
    internal class TestSetCollection : ITestSetCollection, ISerializable
    {
        /// <summary>
        /// Must equal the number of band enum values used as indices; e.g. band value 10 maps to
        /// the eleventh slot.
        /// </summary>
        const int NumberOfBands = 11;

        List<ITestSet> testSets;
        //*************************Start:Default Ctr*************************
        internal TestSetCollection()
        {
            testSets = new List<ITestSet>(NumberOfBands);
            for (int ii = 0; ii < NumberOfBands; ii++)
            {
                testSets.Add(new TestSet());
                 ((TestSet)testSets[ii]).InitializeTestSetParams((TestSetConst.TestSetBand)ii);
            }

        }
        //*************************End:Default Ctr*************************

        //*************************Start:Indexer*************************
        public ITestSet this[TestSetConst.TestSetBand key]
        {
            get
            {
                return testSets[(int)key];
            }
            set
            {
                // The setter accepts any ITestSet, but InitializeFromClone and SetToDefault cast
                // each entry to TestSet and throw on another type.
                testSets[(int)key] = value;
            }
        }

        //*************************End:Indexer*************************

        #region IEnumerable Members

        public System.Collections.Generic.IEnumerator<ITestSet> GetEnumerator()
        {
            return testSets.GetEnumerator();
        }

        #endregion

        #region Serialization

        public TestSetCollection(SerializationInfo info, StreamingContext context)
        {
            testSets = (List<ITestSet>)info.GetValue("TestSets", typeof(List<ITestSet>));
        }
 
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TestSets", testSets);
        }

        #endregion

        #region ITestSetCollection Members

        public void InitializeFromClone(ITestSetCollection clone)
        {
            for (int ii = 0; ii < NumberOfBands; ii++)
            {
               ((TestSet)testSets[ii]).InitializeFromClone(clone[(TestSetConst.TestSetBand)ii]);
            }

        }

        #endregion
        internal void SetToDefault()
        {
            for (int ii = 0; ii < NumberOfBands; ii++)
                ((TestSet)testSets[ii]).SetToDefault((TestSetConst.TestSetBand)ii);
        }
    }
}
