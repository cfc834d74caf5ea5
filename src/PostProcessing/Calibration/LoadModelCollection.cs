/*
 * Holds load models in a list indexed by port-number enum. The constructor always creates exactly
 * two new LoadModel instances, so only keys whose integer values are 0 and 1 are valid unless the
 * list is replaced through LoadModels. Serialization writes and reads the whole list under the
 * "LoadModels" key.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class LoadModelCollection : ILoadModelCollection
    {
        /// <summary>
        /// Not readonly, so the LoadModels setter can replace it with a list of any length, or
        /// null.
        /// </summary>
        List<ILoadModel> loadModels;
        
        #region Implementation of ILoadModelCollection
        public LoadModelCollection(int maxPort)
        {
            // Capacity 2 matches the two models added below, which sit at positions 0 and 1.
            this.LoadModels = new List<ILoadModel>(2);
            LoadModel l1 = new LoadModel();
            LoadModel l2 = new LoadModel();
            this.LoadModels.Add(l1);
            this.LoadModels.Add(l2);
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Deserialization Constructor
        /// </summary>
        protected LoadModelCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The list is restored as a single value, so its length after deserialization is
                // whatever was saved.
                this.loadModels = (List<ILoadModel>)info.GetValue("LoadModels", typeof(List<ILoadModel>));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ISerializable Interface Implementation
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("LoadModels", this.loadModels);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        public List<ILoadModel> LoadModels
        {
            get { return loadModels; }
            set { loadModels = value; }
        }

        #region Implementation of IEnumerable
        public int Count
        {
            get { return this.LoadModels.Count; }
        }

        public IEnumerator<ILoadModel> GetEnumerator()
        {
            {
                return this.LoadModels.GetEnumerator();
            }
        }

        public ILoadModel this[PortNumberEnum key]
        {
            // The port enum is cast to int and used as the position; with the two default models,
            // a key whose integer value is 2 throws ArgumentOutOfRangeException.
            get { return this.LoadModels[(int)key]; }
            set { this.LoadModels[(int)key] = value; }
        }
        #endregion
    }
}
