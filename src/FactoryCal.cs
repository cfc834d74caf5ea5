/*
 * Groups an RF calibration bound to port 1 and a receiver calibration module into one serializable
 * factory calibration object. The normal constructor builds both from the system control. The
 * serialization constructor and GetObjectData store them under the keys "RFCal" and "RcvrCal". The
 * two read-only properties hand out those same instances.
 */
using System;
using System.Runtime.Serialization;
using ObneTec;

namespace VallaLio.Impl
{
    /// <summary>
    /// This class exposes factory calibration module
    /// </summary>
    [Serializable]
    internal class FactoryCal :ObneTec.IFactoryCal, ISerializable
    {

        #region Member Variables

        /// <summary>
        /// Built for port 1 in the normal constructor, or read from the "RFCal" entry when
        /// deserialized; RFCal returns this same reference.
        /// </summary>
        ObneTec.IFactoryRFCal rfCal;
        /// <summary>
        /// Read after rfCal during deserialization, so if the "RcvrCal" entry is absent the lookup
        /// throws inside the inner try, this field stays null and rfCal keeps its value.
        /// </summary>
        ObneTec.IFactoryRcvrCalModule rcvrCal;
        #endregion

        #region Constructors
        internal FactoryCal(ObneTec.ISystemControl sysCtrl)
        {
            rfCal = new FactoryRFCal(ObneTec.MTEnum.PortNumberEnum.Port1, sysCtrl);
            rcvrCal = new FactoryRcvrCalModule(sysCtrl);
        }
        #endregion

        #region Serialization Members
        /// <summary>
        /// Called by the formatter; a failure reading either entry is swallowed by the inner catch,
        /// so the object is still produced with whichever field was read before the failure.
        /// </summary>
        protected FactoryCal(SerializationInfo info, StreamingContext context)
        {
            try
            {

                try // 2.6 added the try catch blocks after adding the new parameteres AmpCalNormMode added to RcvrCal (SEARCH for 2.6)
                {
                    rfCal = (ObneTec.IFactoryRFCal)info.GetValue("RFCal", typeof(ObneTec.IFactoryRFCal));
                    // added in V1.5
                    rcvrCal = (ObneTec.IFactoryRcvrCalModule)info.GetValue("RcvrCal", typeof(ObneTec.IFactoryRcvrCalModule));

                }
                catch (Exception) { }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryCal.", e);
            }


        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try // 2.6 added the try catch blocks after adding the new parameteres AmpCalNormMode added to RcvrCal (SEARCH for 2.6)
                {
                    // These key names must match the ones read back in the serialization
                    // constructor.
                    info.AddValue("RFCal", rfCal);
                    // added in V1.5
                    info.AddValue("RcvrCal", rcvrCal);
                }
                catch (Exception) { }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryCal", e);
            }
        }
        #endregion


        #region Internal Members
        internal void InitializeFromClone(ObneTec.IFactoryCal clone)
        {
        }

        internal void DefaultSetup()
        {
        }
        #endregion

        #region Public Methods

        public ObneTec.IFactoryRFCal RFCal
        { get { return rfCal; } }

        public ObneTec.IFactoryRcvrCalModule RcvrCalModule
        { get { return rcvrCal; } }
        #endregion



    }
}
