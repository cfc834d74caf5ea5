/*
 * Keeps a list of two-band calibration method entries, looked up by a CalNum value cast to int.
 * The default constructor seeds two entries. Serialization stores the list under the key "Coll",
 * and deserialization reads it back from that same key, logging and rethrowing any failure.
 */
using System;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class LRXCalMethodCollection : ILRXCalMethodCollection, ISerializable
    {
        private List<ILRXCalMethod> coll;

        public LRXCalMethodCollection()
        {
            coll = new List<ILRXCalMethod>();
            coll.Add(new LRXCalMethod());
            coll.Add(new LRXCalMethod());
        }

        protected LRXCalMethodCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                coll = (List<ILRXCalMethod>)info.GetValue("Coll",typeof(List<ILRXCalMethod>));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in deserialization of LRXCalMethodCollection", e);
                throw;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Coll", coll);
            }
            catch
            {
                throw;
            }
        }

        #region ILRXCalMethodCollection Members

        /// <summary>
        /// Uses the integer value of key as a list position, so a key whose value lies outside 0 to
        /// Count-1 throws ArgumentOutOfRangeException; after the default constructor, only 0 and 1
        /// are valid.
        /// </summary>
        public ILRXCalMethod this[CalNum key]
        {
            get { return (ILRXCalMethod)coll[(int)key]; }
        }

        public IEnumerator<ILRXCalMethod> GetEnumerator()
        {
            return (IEnumerator<ILRXCalMethod>)coll.GetEnumerator();
        }

        public int Count
        {
            get { return coll.Count; }
        }

        #endregion
    }
}
