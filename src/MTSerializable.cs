/*
 * An abstract base that adds version, port-count, instrument-type and 100K-setup entries to the
 * custom serialization of the class it extends. The deserialization constructor reads each entry
 * in its own try block, so a missing entry leaves the field's initial value. The exception is a
 * missing Is100KSetup during a recall, which raises a version-mismatch exception. GetObjectData
 * writes the running system's values from SysConfig rather than the stored fields, and always
 * records the instrument type as AVNA.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ObneTec;

namespace VallaLio.Impl
{
    abstract class MTSerializable : MTObjectsWithSystemControl, ISerializable
    {
        private string versionNum = "2.0.0f1";
        private Boolean is100KSetup = VallaLio.IntMTConstants.Is100KSetup;
        private MTEnum.InstrumentType instrumentType;
        public MTEnum.InstrumentType InstrumentType

        {
            get { return instrumentType; }
            set { instrumentType = value; }
        }
        /// <summary>
        /// Holds the count read back from a stream; NumPorts returns it, while GetNumPorts
        /// recomputes from SysConfig.
        /// </summary>
        UInt32 numPorts = 2;
        private String lastBackwardVersionNum = "1.0.0";

        /// <summary>
        /// Four ports when SysConfig reports the external ports test set on, otherwise two; also
        /// two when SysConfig is null.
        /// </summary>
        internal UInt32 GetNumPorts()
        {
            UInt32 numPorts = 2;

            if (SysConfig != null)
            {
                if (SysConfig.IsExternalPortsTestSetOn == true)
                {
                    numPorts = 4;
                }
                else numPorts = 2;
            }

            return numPorts;
        }

        public UInt32 NumPorts
        {
            get
            {
                return numPorts;
            }
        }
        String GetVersionNum()
        {
            return SysConfig.VersionNumber;
        }
        String GetLastBackwardCompatibleVersionNum()
        {
            return SysConfig.LastBackwardCompatibleVersionNumber;
        }

        public String VersionNum
        {
            get { return versionNum; }
        }
        public String LastBackwardCompatibleVersionNum
        {
            get { return lastBackwardVersionNum; }
        }

        public Boolean Is100KSetup
        {
            get { return is100KSetup; }
            set { is100KSetup = value; }
        }
        internal MTSerializable(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

        internal MTSerializable()
        {
        }

        protected MTSerializable(SerializationInfo info,
                               StreamingContext context)
            : base(info, context)
        {
            // Both version entries share one try, so if VersionNum is missing, LastVersionNum is
            // not read and both keep their defaults.
            try
            {
                versionNum = info.GetString("VersionNum");
                lastBackwardVersionNum = info.GetString("LastVersionNum");
            }
            catch (Exception)
            {

            }
            try
            {
                // Read as a 16-bit value and widened; GetObjectData writes 2 or 4, which fits.
                numPorts = (UInt32)info.GetUInt16("NumPorts");
            }
            catch (Exception)
            {

            }
            try
            {
                instrumentType = (MTEnum.InstrumentType)info.GetValue("InstrumentType",
typeof(MTEnum.InstrumentType));
            }
            catch (Exception)
            {

            }
            try
            {
                // A missing entry raises SerializationException. Outside a recall the field keeps
                // the IntMTConstants default; during a recall the stream is rejected. Other
                // exceptions propagate.
                is100KSetup = (Boolean)info.GetBoolean("Is100KSetup");
            }
            catch (SerializationException)
            {
                if (this.SysCtrl != null)
                {
                    if (this.SysCtrl.InRecallState == true)
                    {
                        throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.ConfigFileSerializationVersionMismatch, "Version recalled is not compatible,version recalled is older than that supported by this version.", "Incompatible version.");
                    }
                }
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // This inner catch absorbs any exception from base.GetObjectData or the version
                // lookup, and the remaining entries are then not written. Each later entry has its
                // own try, so one failure does not stop the next.
                try
                {
                    base.GetObjectData(info, context);

                    info.AddValue("VersionNum", this.GetVersionNum());
                    try
                    {
                        info.AddValue("Is100KSetup", this.is100KSetup);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        info.AddValue("LastVersionNum", this.GetLastBackwardCompatibleVersionNum());
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        info.AddValue("NumPorts", this.GetNumPorts());
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // Writes AVNA whatever the InstrumentType property holds.
                        info.AddValue("InstrumentType", MTEnum.InstrumentType.AVNA);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MTSerializable", e);
            }


        }

    }
}
