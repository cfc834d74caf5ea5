/*
 * Holds the settings for an LRX singleton calibration: the thru location, the single-ended port,
 * whether the reflect standard is open or short, and the open and short model objects. The
 * properties read and write these fields directly, with no checks. For .NET custom serialization,
 * GetObjectData writes five named values and the protected constructor reads them back under the
 * same names, so the keys in the two must stay in step.
 */
using System;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;


namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    internal class LRXSingletonSetup : ILRXSingletonSetup , ISerializable
    {
        private LRXSingletonThruLocation thruLocation;
        private IShortModel shortModel;
        private IOpenModel openModel;
        /// <summary>
        /// A new instance starts with an Open reflect and Port2; deserialization overwrites both.
        /// </summary>
        private LRXSingletonReflectType reflectType = LRXSingletonReflectType.Open;
        private PortNumberEnum singletonPort = PortNumberEnum.Port2;


        /// <summary>
        /// Creates default models so that both model getters return objects on a fresh instance;
        /// thruLocation keeps its enum default.
        /// </summary>
        public LRXSingletonSetup()
        {
            shortModel = new ShortModel();
            openModel = new OpenModel();

        }
        /// <summary>
        /// The formatter calls this constructor; GetValue throws if a key is missing, and the catch
        /// rethrows that exception unchanged.
        /// </summary>
        protected LRXSingletonSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                thruLocation = (LRXSingletonThruLocation)info.GetValue("ThruLocation", typeof(LRXSingletonThruLocation));
                singletonPort = (PortNumberEnum)info.GetValue("SingleEndedPort", typeof(PortNumberEnum));
                reflectType = (LRXSingletonReflectType)info.GetValue("ReflectType", typeof(LRXSingletonReflectType));
                openModel = (IOpenModel)info.GetValue("OpenModel", typeof(IOpenModel));
                shortModel = (IShortModel)info.GetValue("ShortModel", typeof(IShortModel));

            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// The models are stored through their interface types, so each concrete model must itself
        /// be serializable for the formatter to write it.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("ThruLocation", thruLocation);
                info.AddValue("SingleEndedPort", singletonPort);
                info.AddValue("ReflectType", reflectType);
                info.AddValue("OpenModel", openModel);
                info.AddValue("ShortModel", shortModel);


            }
            catch
            {
            }


        }
        #region ILRXSingletonSetup

        #region public IShortModel ShortModel
        /// <summary>
        /// The setter accepts null, which replaces the default model.
        /// </summary>
        public IShortModel ShortModel
        {
            get
            {
                return shortModel;
            }
            set
            {
                shortModel = value;
            }
        }


        #endregion

        #region public IOpenModel OpenModel
        public IOpenModel OpenModel
        {
            get
            {
                return openModel; 
            }
            set
            {
                openModel = value; 
            }
        } 
        #endregion
        #region ReflectType
        public LRXSingletonReflectType ReflectType
        {
            get
            {
                return reflectType;

            }
            set
            {
                reflectType = value;
            }
        } 
        #endregion

        #region ThruLocation
        public LRXSingletonThruLocation ThruLocation
        {
            get
            {
                return thruLocation;
            }
            set
            {
                thruLocation = value;
            }
        } 
        #endregion
        #region SingleTonPort
        /// <summary>
        /// This property is backed by the value serialized under the key "SingleEndedPort".
        /// </summary>
        public PortNumberEnum SingleTonPort
        {
            get
            {
                return singletonPort;
            }
            set
            {
                singletonPort = value;
            }
        } 
        #endregion

        #endregion
          


    }
}
