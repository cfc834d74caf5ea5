/*
 * Base for kit objects that need their parent calibration access point. It stores that parent and
 * reaches system control and configuration through it. Its ISerializable members are empty, so
 * derived kits save and restore their own state.
 */
namespace VallaLio.Impl.PostProcessing.Calibration
{
    #region using directives
    using System;
    using System.Runtime.Serialization;
    using ObneTec.PostProcessing.Calibration;
    
    using ObneTec;
    #endregion using directives


    [Serializable]
    internal abstract class ConnectorObjects : ISerializable
    {
        
        private ICalKitAccessPoint kitAccess;
        
        public ICalKitAccessPoint KitAccessPoint
        {
            get { return kitAccess; }
            internal set { kitAccess = value; }
        }

        internal ConnectorObjects(ICalKitAccessPoint kit)
        {
            KitAccessPoint = kit;
        }

        protected ISystemControl SysCtrl
        {
            // Casts to the concrete CalKitAccessPoint: another ICalKitAccessPoint implementation
            // throws InvalidCastException, and a null parent, as after deserialization, throws
            // NullReferenceException.
            get { return ((CalKitAccessPoint)kitAccess).SysCtrl; }
        }

        protected ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        internal ConnectorObjects()
        {
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        private ConnectorObjects(SerializationInfo info, StreamingContext context)
        {
 
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }
    }
}
