/*
 * Describes a mixed-mode port selection made of one differential port pair plus one single-ended
 * port, and turns that selection into measurement bit fields on its parent trace. The single-ended
 * port is the only state added here; it is serialized under the key SingleTon1 next to what the
 * base class writes. CalculateBitMask maps the pair and the single-ended port to physical port
 * numbers, clears the parent's mixed-mode bit fields and sets the bits the current ResponseType
 * needs. Afterwards, even after a logged exception, it raises the DSPChannelMeasTranslationConfig
 * action flag and reports a settings change. AssignPortSelection is the path that changes the
 * selection and also recomputes the mask; the property setters and the clone and default helpers
 * only assign values.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec.MTEnum;
using ObneTec;
using ObneTec.Utilities;
using NMath = CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    [Serializable]
    internal class MixedModeOneDiffOneSingletonsPortSetup : MixedModePortSetup, IMixedModeOneDiffOneSingletonsPortSetup
    {
        #region Delcaration
        private MixedModeSingleEndedPortEnum singleEndedPort = MixedModeSingleEndedPortEnum.Port0;
        #endregion

        #region Serialization
        /// <summary>
        /// Deserialization constructor. The base class reads its own values first. If SingleTon1 is
        /// absent or unreadable, the exception is swallowed and the port keeps its initializer
        /// value, Port0.
        /// </summary>
        private MixedModeOneDiffOneSingletonsPortSetup(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            try
            {
                SingleEndedPort1 = (MixedModeSingleEndedPortEnum)info.GetValue("SingleTon1", typeof(MixedModeSingleEndedPortEnum));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the base data, then the single-ended port. Any exception is swallowed, so a
        /// failure in the base call also leaves SingleTon1 unwritten, and the reading constructor
        /// then falls back to Port0.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("SingleTon1", singleEndedPort);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Clone
        internal void InitializeFromClone(IMixedModeOneDiffOneSingletonsPortSetup clone)
        {
            try
            {
                // PortNone in the source is not copied, so the current single-ended port is kept;
                // the pair and response type are copied in every case. CalculateBitMask is not
                // called here.
                if (clone.SingleEndedPort1 != MixedModeSingleEndedPortEnum.PortNone)
                {
                    SingleEndedPort1 = clone.SingleEndedPort1;
                }
                this.Pair1 = clone.Pair1;
                this.ResponseType = clone.ResponseType;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", ex);
            }
        }

        /// <summary>
        /// Default selection is Port0 with Pair0 and response Scd22, which differs from the SD11
        /// response the public constructor passes to the base.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                SingleEndedPort1 = MixedModeSingleEndedPortEnum.Port0;
                this.Pair1 = MixedModePortPairEnum.Pair0;
                this.ResponseType = MixedModeEnum.Scd22;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitilizeFromClone of MixedModeOneDiffOneSingletonPortSetup.", ex);
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Create a mixed mode port setup object with the default setting.
        /// </summary>
        /// <param name="p1">A mixed-mode port pair assignment.</param>
        /// <param name="p">A parent trace.</param>
        public MixedModeOneDiffOneSingletonsPortSetup(MixedModePortPairEnum p1, MixedModeSingleEndedPortEnum s1, ITrace p)
            : base(p1, p, MixedModeEnum.SD11)
        {
            // Assigns through the property, which only stores the value; no bit mask is computed
            // at construction.
            SingleEndedPort1 = s1;
        }
        #endregion

        #region IMixedModePortSetup Properties
        /// <summary>
        /// Get or set the port setup.
        /// </summary>
        public MixedModeSingleEndedPortEnum SingleEndedPort1
        {
            get { return singleEndedPort; }
            set { singleEndedPort = value; }
        }

        /// <summary>
        /// Get the port setup type.
        /// </summary>
        public override MixedModeType Type
        {
            get { return MixedModeType.OneDiffOneSingletons; }
        }

        /// <summary>
        /// Either setting of IsExternalPortsTestSetOn yields the pair label, a colon, then the
        /// single-ended label.
        /// </summary>
        public override string PortLabel
        {
            get
            {
                if (SysConfig.IsExternalPortsTestSetOn == false)
                    return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" + HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort);
                else
                    return HelperFunctions.GetMixModePortPairStr(Pair1) + ":" + HelperFunctions.GetMixModeSingletonPortStr(singleEndedPort);
            }
        }
        #endregion

        #region IMixedModePortSetup Methods

        /// <summary>
        /// For Measurement Class.
        /// </summary>
        /// <param name="pair1"></param>
        /// <param name="s1"></param>
        public void AssignPortSelection(MixedModePortPairEnum pair1, MixedModeSingleEndedPortEnum s1)
        {
            try
            {
                // Both selections are stored before the update event is fired, so handlers see the
                // new values. If the event call throws, the exception is logged and
                // CalculateBitMask is skipped, leaving the new selection with the previous bit
                // fields.
                Pair1 = pair1;
                singleEndedPort = s1;
                ((IIParentTrace)ParentTrace).FireUpdateMixedModePortEvent();
                CalculateBitMask();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignPortSelection.", ex);
            }
        }

        /// <summary>
        /// Calculate the mask for FP to indicate which S parameter belongs to what pair port.
        /// </summary>
        internal override void CalculateBitMask()
        {
            // With no parent trace nothing is cleared, set or signalled, including the work in the
            // finally block.
            if (ParentTrace != null)
            {
                try
                {
                    PortNumberEnum driven, observe1;
                    PortNumberEnum singleton;

                    // Fallback port numbers passed by ref. The helpers receive them together with
                    // Pair1 and SingleEndedPort1, and whatever they leave in these variables is
                    // what the switch uses.
                    driven = PortNumberEnum.Port1;
                    observe1 = PortNumberEnum.Port2;
                    singleton = PortNumberEnum.Port3;

                    HelperClass.GetIndividualPortPair(ref driven, ref observe1, Pair1);
                    HelperClass.GetSingletonPortPair(ref singleton, SingleEndedPort1);

                    ((MixedModeResponse)ParentTrace.MixedMode).ClearAllBitField();

                    // All bit fields were cleared just before, so bits from the previous selection
                    // or response do not remain; a ResponseType without a case below leaves them
                    // all cleared.
                    switch (ResponseType)
                    {
                        // Common-mode transmission involving the single-ended port: a transmission
                        // bit from the singleton is set on each pair port, using the singleton's
                        // measurement sweep.
                        case MixedModeEnum.Scc21:
                        case MixedModeEnum.Scc12:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(driven, ResponseHelper.GetTransmissionBit(singleton, driven), GetAppropriateMeasureSweep(singleton));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(observe1, ResponseHelper.GetTransmissionBit(singleton, observe1), GetAppropriateMeasureSweep(singleton));
                            break;
                        // Reverse direction: both bits are set on the singleton port, one for
                        // transmission from each pair port, each with that pair port's sweep.
                        case MixedModeEnum.Sds21:
                        case MixedModeEnum.Sds12:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singleton, ResponseHelper.GetTransmissionBit(driven, singleton), GetAppropriateMeasureSweep(driven));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(singleton, ResponseHelper.GetTransmissionBit(observe1, singleton), GetAppropriateMeasureSweep(observe1));
                            break;
                        // All four of these responses request the same data: reflection at both
                        // pair ports and transmission in both directions between them.
                        case MixedModeEnum.Scd11:
                        case MixedModeEnum.Scd21:
                        case MixedModeEnum.Scd12:
                        case MixedModeEnum.Scd22:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(driven, ResponseHelper.GetReflectionBit(driven), GetAppropriateMeasureSweep(driven));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(observe1, ResponseHelper.GetReflectionBit(observe1), GetAppropriateMeasureSweep(observe1));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(observe1, ResponseHelper.GetTransmissionBit(driven, observe1), GetAppropriateMeasureSweep(driven));
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(driven, ResponseHelper.GetTransmissionBit(observe1, driven), GetAppropriateMeasureSweep(observe1));
                            break;
                        // SD11 needs only the reflection at the driven port. SD21 below needs only
                        // the observe1-to-driven transmission bit on the driven port, using
                        // observe1's sweep.
                        case MixedModeEnum.SD11:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(driven, ResponseHelper.GetReflectionBit(driven), GetAppropriateMeasureSweep(driven));
                            break;
                        case MixedModeEnum.SD21:
                            ((MixedModeResponse)ParentTrace.MixedMode).SetBitField(driven, ResponseHelper.GetTransmissionBit(observe1, driven), GetAppropriateMeasureSweep(observe1));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in calculateBitMask of MixedMode.", ex);
                }
                finally
                {
                    // Runs even after a caught exception. The calibration module is re-initialized
                    // for this trace number except during the system's initialization phase, while
                    // the action flag and SettingChanges run in every case.
                    if (SysCtrl.InitializationPhase == false)
                    {
                        ChannelComponents.BaseCalModule.PerformMixedModeInit((int)ParentTrace.TraceNum);
                    }
                    this.ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    this.ActionClass.SettingChanges();
                }
            }
        }
        #endregion
    }
}
