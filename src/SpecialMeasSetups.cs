/*
 * Holds the port assignments for mixed-mode measurements, one setup object per mode (two-port,
 * three-port, four-port with one differential pair, four-port with two), and the one, two and
 * three port selections for SnP measurements. MXPSetups creates the four mode setups with the
 * external test set flag read from the system configuration, and fans InitializeFromClone and
 * SetToDefault out to each in a fixed order. Each class saves its values under named keys; the
 * mode setups swallow read failures and keep field defaults, while MXPSetups logs and rethrows.
 * Port limits without the test set are checked only by M2PSetup.Pair1 and by SnPSetups for S1P and
 * S2P.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using ObneTec;
using System.IO;

namespace VallaLio.Impl
{
    /// <summary>
    /// Base for the mixed-mode setups, holding whether an external multiport test set is on; its
    /// own serialization methods save and read nothing, so the flag is not kept across a save and
    /// load.
    /// </summary>
    [Serializable()]
    internal abstract class MTObjectWithExtTestSetMode : ISerializable
    {
        private bool externalTestSetOn;

        public bool IsExternalPortsTestSetOn
        {
            get { return externalTestSetOn; }
            internal set { externalTestSetOn = value; }
        }

        /// <summary>
        /// Called by the mode setups' flag-taking constructors; the setter is internal, so only
        /// this assembly can change the flag afterwards.
        /// </summary>
        internal MTObjectWithExtTestSetMode(bool testSetMode)
        {
            IsExternalPortsTestSetOn = testSetMode;
        }

        /// <summary>
        /// Used implicitly by every subclass deserialization constructor, which leaves the flag
        /// false on a loaded setup.
        /// </summary>
        internal MTObjectWithExtTestSetMode()
        {
            // do nothing
        }

        private MTObjectWithExtTestSetMode(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Each subclass lists ISerializable again and declares a public GetObjectData, so by
        /// interface re-implementation the runtime calls the subclass method, not this empty one.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    [Serializable()]
    internal class M2PSetup : MTObjectWithExtTestSetMode, IM2PSetup, ISerializable
    {
        /// <summary>
        /// No initializer, so until DefaultSetup or a load sets it the pair holds the enum's zero
        /// value.
        /// </summary>
        MTEnum.MixedModePortPairEnum pair1;

        internal M2PSetup(bool isExternalSetOn)
            : base(isExternalSetOn)
        {
        }

        /// <summary>
        /// The base default constructor runs here, so the test set flag is false after
        /// deserialization; the saved pair is restored to the field without the two-port rule, and
        /// a failed read leaves the object with its field defaults instead of failing the load.
        /// </summary>
        internal M2PSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                pair1 = (MTEnum.MixedModePortPairEnum)info.GetValue("Pair1",
                    typeof(MTEnum.MixedModePortPairEnum));
            }
            catch (Exception)
            {
                // don't want to throw the exception, there was some problem when serializing
                // this info, thi is a new object
            }
        }

        /// <summary>
        /// Writes only Pair1; the test set flag is not saved, matching the base class.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pair1", Pair1);
        }

        /// <summary>
        /// Goes through the Pair1 setter, so copying a three or four port pair into a setup without
        /// the test set resets it to PORT12 and throws; the cast throws InvalidCastException if the
        /// argument does not also implement IMXPSetup.
        /// </summary>
        internal void InitializeFromClone(IM2PSetup setup)
        {
            Pair1 = ((IMXPSetup)setup).Pair1;
        }

        /// <summary>
        /// PORT12 passes the Pair1 check whether or not the test set is on.
        /// </summary>
        internal void DefaultSetup()
        {
            // set to defaults
            Pair1 = MTEnum.MixedModePortPairEnum.PORT12;
        }

        public MTEnum.MixedModeType Type
        {
            get { return MTEnum.MixedModeType.MIXED_MODE_2P; }
        }
        /// <summary>
        /// With the test set on any pair is stored; without it only PORT12 and PORT21 are kept.
        /// Example: setting PORT34 without the test set first sets the pair to PORT12 and then
        /// throws VNAArgumentException, so the old value is lost as well.
        /// </summary>
        public MTEnum.MixedModePortPairEnum Pair1
        {
            get
            {
                return pair1;
            }
            set
            {
                try
                {
                    if (IsExternalPortsTestSetOn)
                        pair1 = value;
                    else
                        if (value != MTEnum.MixedModePortPairEnum.PORT12 &&
                            value != MTEnum.MixedModePortPairEnum.PORT21)
                        {
                            pair1 = MTEnum.MixedModePortPairEnum.PORT12;
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MODEL_RELATED_EXCEPTION,
                              "Can't select three and four port pair without multiport test set." ,
                                  "GenRange.");
                        }
                        else
                            pair1 = value;
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e; // rethrow, let it bubble to parent
                }
            }
        }
        /// <summary>
        /// Built from Pair1 alone, since this mode has no single-ended port.
        /// </summary>
        public string PortLabel
        {
            get
            {
                string ports = HelperFunctions.GetMixModePortPairStr(Pair1);
                return ports;
            }
        }
    }

    [Serializable()]
    internal class M3PSetup : MTObjectWithExtTestSetMode, IM3PSetup, ISerializable
    {
        MTEnum.MixedModePortPairEnum pair1;
        /// <summary>
        /// Defaults to PORT3, which is also what remains when a load fails before this key is read.
        /// </summary>
        MTEnum.MixedModeSingleEndedPortEnum singleEndedPort = MTEnum.MixedModeSingleEndedPortEnum.PORT3;

        internal M3PSetup(bool testSetMode)
            : base(testSetMode)
        {
        }

        /// <summary>
        /// Reads in order through the properties, which do no checks here; if the Pair1 read fails,
        /// the single-ended port is not read and keeps PORT3, and pair1 keeps its zero value,
        /// because the exception is swallowed.
        /// </summary>
        internal M3PSetup(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Pair1 = (MTEnum.MixedModePortPairEnum)info.GetValue("Pair1",
                    typeof(MTEnum.MixedModePortPairEnum));
                SingleEndedPort1 = (MTEnum.MixedModeSingleEndedPortEnum)info.GetValue("SingleTon1",
                    typeof(MTEnum.MixedModeSingleEndedPortEnum));
            }
            catch (Exception)
            {
                // don't want to throw exception, there was some big with the serialization of this
                // object. Just create a new one
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pair1", Pair1);
            // The key SingleTon1 must match the one the deserialization constructor reads.
            info.AddValue("SingleTon1", singleEndedPort);
        }

        /// <summary>
        /// Unlike M2PSetup, no port rule applies, so any pair and single-ended port are copied as
        /// given.
        /// </summary>
        internal void InitializeFromClone(IM3PSetup setup)
        {
            Pair1 = ((IMXPSetup)setup).Pair1;
            SingleEndedPort1 = setup.SingleEndedPort1;
        }

        internal void DefaultSetup()
        {
            // set to defaults
            Pair1 = MTEnum.MixedModePortPairEnum.PORT12;
            SingleEndedPort1 = MTEnum.MixedModeSingleEndedPortEnum.PORT3;
        }

        public MTEnum.MixedModeSingleEndedPortEnum SingleEndedPort1
        {
            set { singleEndedPort = value; }
            get { return singleEndedPort; }
        }
        public MTEnum.MixedModeType Type
        {
            get { return MTEnum.MixedModeType.MIXED_MODE_3P; }
        }
        public MTEnum.MixedModePortPairEnum Pair1
        {
            get { return pair1; }
            set { pair1 = value; }
        }
        /// <summary>
        /// Joins the pair text and the single-ended port text with a colon.
        /// </summary>
        public string PortLabel
        {
            get
            {
                if (IsExternalPortsTestSetOn)
                    return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" +
                            HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort);
                else
                    return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" +
                        HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort);
            }
        }
    }

    [Serializable()]
    internal class M4PSetupOneDiff : MTObjectWithExtTestSetMode, IM4POneDiffSetup, ISerializable
    {
        private MTEnum.MixedModePortPairEnum pair1;
        /// <summary>
        /// PORT3 and PORT4 are the defaults for the two single-ended ports, and they remain when a
        /// load fails before reaching them.
        /// </summary>
        private MTEnum.MixedModeSingleEndedPortEnum singleEndedPort = MTEnum.MixedModeSingleEndedPortEnum.PORT3;
        private MTEnum.MixedModeSingleEndedPortEnum singleEndedPort2 = MTEnum.MixedModeSingleEndedPortEnum.PORT4;

        internal M4PSetupOneDiff(bool testSetMode)
            : base(testSetMode)
        {
        }

        /// <summary>
        /// Reads Pair1, SingleTon1 and SingleTon2 in that order; a failure stops the sequence and
        /// leaves the rest at their field defaults without failing the load.
        /// </summary>
        internal M4PSetupOneDiff(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Pair1 = (MTEnum.MixedModePortPairEnum)info.GetValue("Pair1",
                    typeof(MTEnum.MixedModePortPairEnum));
                SingleEndedPort1 = (MTEnum.MixedModeSingleEndedPortEnum)info.GetValue("SingleTon1",
                    typeof(MTEnum.MixedModeSingleEndedPortEnum));
                SingleEndedPort2 = (MTEnum.MixedModeSingleEndedPortEnum)info.GetValue("SingleTon2",
                    typeof(MTEnum.MixedModeSingleEndedPortEnum));
            }
            catch (Exception)
            {
                // don't want to throw it, somwthing went wrng with the serialization of an old object
                // just create a new one
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pair1", Pair1);
            info.AddValue("SingleTon1", singleEndedPort);
            info.AddValue("SingleTon2", singleEndedPort2);
        }

        /// <summary>
        /// Copies all three values with no port rule; the IMXPSetup cast supplies Pair1.
        /// </summary>
        internal void InitializeFromClone(IM4POneDiffSetup setup)
        {
            Pair1 = ((IMXPSetup)setup).Pair1;
            SingleEndedPort1 = setup.SingleEndedPort1;
            SingleEndedPort2 = setup.SingleEndedPort2;
        }

        internal void DefaultSetup()
        {
            // set to defaults
            Pair1 = MTEnum.MixedModePortPairEnum.PORT12;
            SingleEndedPort1 = MTEnum.MixedModeSingleEndedPortEnum.PORT3;
            SingleEndedPort2 = MTEnum.MixedModeSingleEndedPortEnum.PORT4;
        }

        public MTEnum.MixedModeSingleEndedPortEnum SingleEndedPort1
        {
            set
            {
                singleEndedPort = value;
            }
            get { return singleEndedPort; }
        }
        public MTEnum.MixedModeType Type
        {
            get { return MTEnum.MixedModeType.MIXED_MODE_4P_ONE_DIFF; }
        }
        public MTEnum.MixedModePortPairEnum Pair1
        {
            get { return pair1; }
            set { pair1 = value; }
        }
        public string PortLabel
        {
            get
            {
                // The label has three colon-separated parts: the pair, the first single-ended port
                // and the second single-ended port.
                return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" +
                       HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort) + ":" +
                       HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort2);
            }
        }
        public MTEnum.MixedModeSingleEndedPortEnum SingleEndedPort2
        {
            set { singleEndedPort2 = value; }
            get { return singleEndedPort2; }
        }

    }

    [Serializable()]
    internal class M4PSetupTwoDiff : MTObjectWithExtTestSetMode, IM4PTwoDiffSetup, ISerializable
    {
        MTEnum.MixedModePortPairEnum pair1;
        /// <summary>
        /// Defaults to PORT34, which is also what DefaultSetup sets and what remains if Pair2
        /// cannot be read.
        /// </summary>
        MTEnum.MixedModePortPairEnum pair2=MTEnum.MixedModePortPairEnum.PORT34;

        internal M4PSetupTwoDiff(bool testSetMode)
            : base(testSetMode)
        {
        }

        /// <summary>
        /// A missing or unreadable key is ignored; Pair2 is not read if Pair1 fails.
        /// </summary>
        internal M4PSetupTwoDiff(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Pair1 = (MTEnum.MixedModePortPairEnum)info.GetValue("Pair1",
                    typeof(MTEnum.MixedModePortPairEnum));
                Pair2 = (MTEnum.MixedModePortPairEnum)info.GetValue("Pair2",
                    typeof(MTEnum.MixedModePortPairEnum));
            }
            catch (Exception)
            {
                // ignore, we may have an old version of this file which can't be loaded now
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pair1", Pair1);
            info.AddValue("Pair2", pair2);
        }

        internal void InitializeFromClone(IM4PTwoDiffSetup setup)
        {
            Pair1 = ((IMXPSetup)setup).Pair1;
            // Writes the field directly; Pair2 has no check either, so this matches using the
            // property.
            pair2 = setup.Pair2;
        }

        internal void DefaultSetup()
        {
            // set to defaults
            Pair1 = MTEnum.MixedModePortPairEnum.PORT12;
            pair2 = MTEnum.MixedModePortPairEnum.PORT34;
        }

        public MTEnum.MixedModeType Type
        {
            get { return MTEnum.MixedModeType.MIXED_MODE_4P_TWO_DIFF; }
        }
        public MTEnum.MixedModePortPairEnum Pair1
        {
            get { return pair1; }
            set { pair1 = value; }
        }


        public MTEnum.MixedModePortPairEnum Pair2
        {
            set { pair2 = value; }
            get { return pair2; }
        }
        public string PortLabel
        {
            get
            {
                // The label is the two pair strings joined by a colon.
                return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" +
                        HelperFunctions.GetMixModePortPairStr(pair2);
            }
        }
    }


    /// <summary>
    /// Owns one setup per mixed-mode type and exposes them through read-only properties, so callers
    /// change values on the child objects rather than replacing them.
    /// </summary>
    [Serializable()]
    internal class MXPSetups : MTObjectsWithSystemControl, IMXPSetups, ISerializable
    {
        private IM3PSetup m3PSetup;
        private IM2PSetup m2PSetup;
        private IM4POneDiffSetup m4pOneDiffSetup;
        private IM4PTwoDiffSetup m4pTwoDiffSetup;

        /// <summary>
        /// The test set flag is read once here; the child setups keep that value, so M2PSetup.Pair1
        /// checks against the configuration as it was at construction.
        /// </summary>
        internal MXPSetups(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            // from the configuration instance see if the box has a test set
            m3PSetup = new M3PSetup(sysCtrl.Configuration.IsExternalPortsTestSetOn);
            m2PSetup = new M2PSetup(sysCtrl.Configuration.IsExternalPortsTestSetOn);
            m4pOneDiffSetup = new M4PSetupOneDiff(sysCtrl.Configuration.IsExternalPortsTestSetOn);
            m4pTwoDiffSetup = new M4PSetupTwoDiff(sysCtrl.Configuration.IsExternalPortsTestSetOn);
        }

        // no public serialization for this class
        private MXPSetups(SerializationInfo info, StreamingContext context)
        {
            // Children are restored by their own deserialization constructors, so the setup
            // classes above come back with the test set flag false; any failure is logged and
            // rethrown, failing the whole load.
            try
            {
                // don't need to set File info because at this point it has been set
                m2PSetup = (IM2PSetup)info.GetValue("M2PSetup", typeof(IM2PSetup));
                m3PSetup = (IM3PSetup)info.GetValue("M3PSetup", typeof(IM3PSetup));
                m4pTwoDiffSetup = (IM4PTwoDiffSetup)info.GetValue("M4PTwoDiffSetup", typeof(IM4PTwoDiffSetup));
                m4pOneDiffSetup = (IM4POneDiffSetup)info.GetValue("M4POneDiffSetup", typeof(IM4POneDiffSetup));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of MXPSetups.", e);
                throw e;
            }
        }

        /// <summary>
        /// Each child is written under its key and serialized by its own GetObjectData; the keys
        /// must match those read above.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("M2PSetup", m2PSetup);
                info.AddValue("M3PSetup", m3PSetup);
                info.AddValue("M4PTwoDiffSetup", m4pTwoDiffSetup);
                info.AddValue("M4POneDiffSetup", m4pOneDiffSetup);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of MXPSetups.", e);
                throw e;
            }
        }

        /// Needed for save as and export
        internal void InitializeFromClone(IMXPSetups clone)
        {
            // The casts require the children to be the concrete setup classes this type creates.
            // The M2P copy runs first and can throw on a three or four port pair without the test
            // set; the exception is logged and rethrown, and the remaining three setups are then
            // not copied. A null clone leaves everything unchanged.
            try
            {
                if (clone != null)
                {
                    ((M2PSetup)m2PSetup).InitializeFromClone(clone.M2PSetup);
                    ((M3PSetup)m3PSetup).InitializeFromClone(clone.M3PSetup);
                    ((M4PSetupOneDiff)m4pOneDiffSetup).InitializeFromClone(clone.M4POneDiffSetup);
                    ((M4PSetupTwoDiff)m4pTwoDiffSetup).InitializeFromClone(clone.M4PTwoDiffSetup);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of mxpSetups.", e);
                throw e;
            }
        }

        /// this is needed when the file is opened.
        internal void SetToDefault()
        {
            // Each child resets itself, and every default value passes its setter, so none of
            // these calls hits the port check.
            try
            {
                ((M2PSetup)this.m2PSetup).DefaultSetup();
                ((M3PSetup)this.m3PSetup).DefaultSetup();
                ((M4PSetupOneDiff)this.m4pOneDiffSetup).DefaultSetup();
                ((M4PSetupTwoDiff)this.m4pTwoDiffSetup).DefaultSetup();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PolarSetup.", e);
                throw e;
            }
        }
        
        public IM3PSetup M3PSetup
        {
            get { return m3PSetup; }
        }
        public IM4POneDiffSetup M4POneDiffSetup
        {
            get { return m4pOneDiffSetup; }
        }
        public IM4PTwoDiffSetup M4PTwoDiffSetup
        {
            get { return m4pTwoDiffSetup; }
        }
        public IM2PSetup M2PSetup
        {
            get { return m2PSetup; }
        }

    }

    [Serializable()]
    internal class SnPSetups : MTObjectsWithSystemControl, ISnPSetups, ISerializable
    {
        /// <summary>
        /// No initializer, so S1PPort holds the enum's zero value until SetToDefault, a clone copy
        /// or a load sets it.
        /// </summary>
        private MTEnum.S1PPortEnum s1pPort;
        private MTEnum.S2PPortEnum s2pPort = MTEnum.S2PPortEnum.PORT12;
        private MTEnum.S3PPortEnum s3pPort = MTEnum.S3PPortEnum.PORT123;

        internal SnPSetups(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

        // no public serialization for this class
        private SnPSetups(SerializationInfo info, StreamingContext context)
        {
            // Fields are set directly, skipping the port checks. A failed read is only logged, not
            // rethrown, so the load continues with the values read so far and the initializer
            // defaults PORT12 and PORT123 for the rest.
            try
            {
                s1pPort = (MTEnum.S1PPortEnum)info.GetValue("S1PPort",
                    typeof(MTEnum.S1PPortEnum));
                s2pPort = (MTEnum.S2PPortEnum)info.GetValue("S2PPort",
                    typeof(MTEnum.S2PPortEnum));
                s3pPort = (MTEnum.S3PPortEnum)info.GetValue("S3PPort",
                    typeof(MTEnum.S3PPortEnum));
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of SnPSetups.", e);
            }
        }

        /// <summary>
        /// Keys match the three read by the deserialization constructor.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("S1PPort", s1pPort);
                info.AddValue("S2PPort", s2pPort);
                info.AddValue("S3PPort", s3pPort);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of SnpSetups.", e);
                throw e;
            }
        }

        /// Needed for export and save as
        internal void InitializeFromClone(ISnPSetups clone)
        {
            // Copies through the setters in S1P, S2P, S3P order, so a port rejected by the test
            // set check stops the copy there and the error is logged and rethrown; a null clone
            // changes nothing.
            try
            {
                if (clone != null)
                {
                    this.S1PPort = clone.S1PPort;
                    this.S2PPort = clone.S2PPort;
                    this.S3PPort = clone.S3PPort;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SnpSetup.", e);
                throw e;
            }
        }

        internal void SetToDefault()
        {
            try
            {
                // PORT1 and PORT12 pass the checks with or without the test set.
                S1PPort = MTEnum.S1PPortEnum.PORT1;
                S2PPort = MTEnum.S2PPortEnum.PORT12;
                S3PPort = MTEnum.S3PPortEnum.PORT123;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of SnpSetup.", e);
                throw e;
            }
        }

        public MTEnum.S1PPortEnum S1PPort
        {
            get { return s1pPort; }
            set
            {
                try
                {
                    // The flag is read from SysConfig on each set. Without the test set, PORT3 and
                    // PORT4 throw and the field keeps its old value; any other port is stored.
                    if (SysConfig.IsExternalPortsTestSetOn)
                        s1pPort = value;
                    else
                    {
                        if (value == MTEnum.S1PPortEnum.PORT3 ||
                            value == MTEnum.S1PPortEnum.PORT4)
                        {
                            // range exception
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MODEL_RELATED_EXCEPTION,
                                "Can only select Port12 in system without multiport test set.", "Genrange error.");
                        }
                        else
                        {
                            s1pPort = value;
                        }
                    }
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e; // keep the postion info
                }
                catch (Exception e)
                {
                    // Any error other than VNAArgumentException is logged and swallowed, so the
                    // caller sees no failure and the field may be unchanged.
                    MtELWrapper.WriteErrorToEventLog("Exception caught in S1pPort set.", e);
                }
            }
        }

        public MTEnum.S2PPortEnum S2PPort
        {
            get { return s2pPort; }
            set
            {
                try
                {
                    if (SysConfig.IsExternalPortsTestSetOn)
                        s2pPort = value;
                    else
                    {
                        // The field is forced to PORT12 before the check, so a rejected value
                        // still changes the setting: without the test set, any port other than
                        // PORT12 stores PORT12 and then throws, while PORT12 itself is stored and
                        // the setter returns.
                        s2pPort = MTEnum.S2PPortEnum.PORT12;
                        if (value != MTEnum.S2PPortEnum.PORT12)
                        {
                            // range exception
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MODEL_RELATED_EXCEPTION,
                                "Can only select Port12 in system without multiport test set.", "Genrange error.");
                        }
                    }
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e; // keep the postion info
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in S1pPort set.", e);
                }
            }
        }
        public MTEnum.S3PPortEnum S3PPort
        {
            get { return s3pPort; }
            set
            {
                try
                {
                    // No test set check: every S3P port value is stored.
                    s3pPort = value;
                }
                catch (VNAException.VNAArgumentException e)
                {
                    throw e; // keep the postion info
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in S1pPort set.", e);
                }
            }
        }
    }
}
