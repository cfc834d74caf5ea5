/*
 * Holds the geometry and dielectric settings of one microstrip calibration kit, on top of the
 * shared CalKit behaviour. The id-based constructor sets a label, an impedance of 50.0 and the
 * preset values that creatMicrostripKit picks for that id. RestoreFactoryCoef runs the same preset
 * again later. Each numeric property setter stores its value and then raises its own change event,
 * tagged with the active channel number. The kit goes through binary serialization by
 * GetObjectData and the matching protected constructor, and InitializeFromClone copies another
 * kit's settings through the setters so that subscribers see each change.
 */
using System;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using ObneTec.PostProcessing.Calibration;
using MicrostripKitId = ObneTec.PostProcessing.Calibration.CalKitConst.MicrostripKitId;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable()]
    class MicrostripKit : CalKit, IMicroStripKit
    {
        #region Private Fields

        private MicrostripKitId kitId;
        private double stripWidth;
        private double substrateThickness;
        private double impedance;
        /// <summary>
        /// Starts at 1.0, a value the SubstrateDielectric setter accepts. A kit built with the
        /// access-point-only constructor keeps it, while the other doubles stay at zero and kitId
        /// stays at the enum's zero value.
        /// </summary>
        private double substrateDielectric = 1.0;
        private double effectiveDielectric;
        #endregion Private Fields
        
        #region Constructors

        /// <summary>
        /// Applies no preset and does not set Label, so every field keeps its initial value; a
        /// later RestoreFactoryCoef would apply the preset for the zero kit id.
        /// </summary>
        public MicrostripKit(ICalKitAccessPoint kitAccess) :base(kitAccess){ }
        
        /// <summary>
        /// Rebuilds a kit from the keys GetObjectData writes, after the base class has read its own
        /// part, so the key names here must match those. Fields are assigned directly, so no events
        /// fire. Any failure, such as a missing key, is logged to the event log and rethrown, so
        /// deserialization fails instead of producing a half-filled kit.
        /// </summary>
        protected MicrostripKit(SerializationInfo info, StreamingContext context) : base(info,context)
        {
            try
            {
                kitId = (MicrostripKitId)info.GetValue("KitId", typeof(MicrostripKitId));
                stripWidth = info.GetDouble("StripWidth");
                substrateThickness = info.GetDouble("SubstrateThickness");
                impedance = info.GetDouble("Impedance");
                substrateDielectric = info.GetDouble("SubstrateDielectric");
                effectiveDielectric = info.GetDouble("EffectiveDielectric");
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Serialization of MicrostripKit", exp);
                throw exp;
            }
        }

        /// <summary>
        /// Writes the base class data first and then the six fields under fixed keys that the
        /// protected constructor reads back; a failure is logged and rethrown.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("KitId", kitId);
                info.AddValue("StripWidth", stripWidth);
                info.AddValue("SubstrateThickness", substrateThickness);
                info.AddValue("Impedance", impedance);
                info.AddValue("SubstrateDielectric", substrateDielectric);
                info.AddValue("EffectiveDielectric", effectiveDielectric);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of MicrostripKit", exp);
                throw exp;
            }
        }
        /// <summary>
        /// kitId is stored before the preset is applied so that RestoreFactoryCoef can later find
        /// it. Label comes from CalKitConst.MicrostripKitName indexed by the id's integer value, so
        /// that table needs an entry for every id used. The setters called here raise events only
        /// if a handler is attached, which cannot happen yet on a new kit.
        /// </summary>
        public MicrostripKit(MicrostripKitId id, ICalKitAccessPoint kit)
            : base(kit)
        {
            kitId = id;
            Label = CalKitConst.MicrostripKitName[(int)id];
            Impedance = 50.0;
            creatMicrostripKit(id);
        }
        #endregion Constructors

        #region Other Methods

        /// <summary>
        /// Copies the clone's values through the property setters, so subscribers are notified of
        /// each one, and then passes the clone to the base class. Any exception is logged and not
        /// rethrown. For example, a clone whose SubstrateDielectric is zero or below makes that
        /// setter throw, so EffectiveDielectric and the base data are not copied and the caller is
        /// not told.
        /// </summary>
        internal void InitializeFromClone(IMicroStripKit clone)
        {
            try
            {
                kitId = clone.KitId;
                Label = clone.Label;
                Impedance = clone.Impedance;
                SubstrateThickness = clone.SubstrateThickness;
                StripWidth = clone.StripWidth;
                SubstrateDielectric = clone.SubstrateDielectric;
                EffectiveDielectric = clone.EffectiveDielectric;
                base.InitializeFromClone((ICalKit)clone);
            }
            catch (Exception exp)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MicrostripKit.", exp);
            }
        }
        #endregion Other Methods

        #region Private Methods
        /// <summary>
        /// Applies fixed values for the three listed substrate ids; every other id gets 1.0E-03 for
        /// thickness and width and 1.0 for both dielectric constants. For
        /// RogersSubstrateRt5880_0066, thickness becomes 0.381E-03 and width 0.35814E-03, with
        /// dielectrics 9.96 and 6.69. Each assignment goes through a setter, so subscribers get
        /// four events. Impedance and Label are left as they are.
        /// </summary>
        private void creatMicrostripKit(MicrostripKitId id)
        {
            switch (id)
            {
                case MicrostripKitId.RogersSubstrateRt5880_005:
                    SubstrateThickness = 0.254E-03;
                    StripWidth = 0.23876E-03;
                    SubstrateDielectric = 9.96;
                    EffectiveDielectric = 6.69;
                    break;
                case MicrostripKitId.RogersSubstrateRt5880_0066:
                    SubstrateThickness = 0.381E-03;
                    StripWidth = 0.35814E-03;
                    SubstrateDielectric = 9.96;
                    EffectiveDielectric = 6.69;
                    break;
                case MicrostripKitId.RogersSubstrateRt5880_025:
                    SubstrateThickness = 0.635E-03;
                    StripWidth = 0.5969E-03;
                    SubstrateDielectric = 9.96;
                    EffectiveDielectric = 6.69;
                    break;
                default:
                    SubstrateThickness = 1.0E-03;
                    StripWidth = 1.0E-03;
                    SubstrateDielectric = 1.0;
                    EffectiveDielectric = 1.0;
                    break;
            }
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Setting this neither reapplies the preset nor raises an event; call RestoreFactoryCoef
        /// afterwards to load the values for the new id.
        /// </summary>
        public MicrostripKitId KitId
        {
            get { return kitId; }
            set { kitId = value; }
        }

        /// <summary>
        /// The event is raised in the finally block, so it fires even when the store throws, and it
        /// carries the value passed in. The active channel number is read from SysCtrl only when a
        /// handler is attached. The other setters follow the same pattern.
        /// </summary>
        public double StripWidth
        {
            get { return stripWidth; }
            set
            {
                try
                {
                    stripWidth = value;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    if (StripWidthEvent != null)
                        StripWidthEvent(this, new ThreeParamEventArgs<double>(value, SysCtrl.ChannelCollection.ActiveChannelNumber, ApplicationEnum.MtDotNet));
                }
            }
        }

        public double SubstrateThickness
        {
            get { return substrateThickness; }
            set 
            {
                try
                {
                    substrateThickness = value;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    if (SubstrateThicknessEvent != null)
                        SubstrateThicknessEvent(this, new ThreeParamEventArgs<double>(value, SysCtrl.ChannelCollection.ActiveChannelNumber, ApplicationEnum.MtDotNet));
                }
            }
        }

        /// <summary>
        /// Any double is stored, including zero or negative values; only SubstrateDielectric has a
        /// range check.
        /// </summary>
        public double Impedance
        {
            get { return impedance; }
            set
            {
                try
                {
                    impedance = value;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    if (ImpedanceEvent != null)
                        ImpedanceEvent(this, new ThreeParamEventArgs<double>(value, SysCtrl.ChannelCollection.ActiveChannelNumber, ApplicationEnum.MtDotNet));
                }
            }
        }

        /// <summary>
        /// Values of zero or below are rejected: the field is reset to 1.0 and a
        /// VNAArgumentException is thrown, yet the finally block still raises
        /// SubstrateDielectricEvent with the value passed in. For example, setting -2.0 leaves 1.0
        /// stored while handlers receive -2.0.
        /// </summary>
        public double SubstrateDielectric
        {
            get { return substrateDielectric; }
            set 
            {
                try
                {
                    if (value <= 0.0)
                    {
                        substrateDielectric = 1.0;
                        throw new VNAArgumentException(ExceptionEnum.CalKitArgumentFreqOutOfRange, "Out of range.", "Out of range.");
                    }
                    else
                        substrateDielectric = value;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    if (SubstrateDielectricEvent != null)
                        SubstrateDielectricEvent(this, new ThreeParamEventArgs<double>(value, SysCtrl.ChannelCollection.ActiveChannelNumber, ApplicationEnum.MtDotNet));
                }
            }
        }

        public double EffectiveDielectric
        {
            get { return effectiveDielectric; }
            set 
            {
                try
                {
                    effectiveDielectric = value;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    if (EffectiveDielectricEvent != null)
                        EffectiveDielectricEvent(this, new ThreeParamEventArgs<double>(value, SysCtrl.ChannelCollection.ActiveChannelNumber, ApplicationEnum.MtDotNet));
                }
            }
        }

        #endregion Public Properties

        #region Events
        /// <summary>
        /// Each event is raised by the matching setter with a ThreeParamEventArgs&lt;double&gt;
        /// holding the new value, the active channel number and ApplicationEnum.MtDotNet, although
        /// the events are declared as plain EventHandler.
        /// </summary>
        public event EventHandler EffectiveDielectricEvent;
        public event EventHandler ImpedanceEvent;
        public event EventHandler StripWidthEvent;
        public event EventHandler SubstrateThicknessEvent;
        public event EventHandler SubstrateDielectricEvent;
        #endregion Events


        #region ICalKit Members


        /// <summary>
        /// Reloads the preset for the current kitId through creatMicrostripKit; Impedance and Label
        /// keep their current values.
        /// </summary>
        public void RestoreFactoryCoef()
        {
            creatMicrostripKit(this.kitId);
        }

        #endregion
    }
}
