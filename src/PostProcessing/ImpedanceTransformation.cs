/*
 * Manages an arbitrary port-impedance transformation for one measurement channel. It keeps
 * resistive and reactive values for each port, passes them to the channel's base calibration
 * module, and labels each trace with the impedance it is referenced to. When post-processing runs
 * and IsApply is true, the calibration module transforms the channel's S-parameter data. The
 * transformed samples are then copied into the in/out buffer of each displayed S-parameter trace.
 * A trace's impedance comes from its driving port, or for mixed-mode responses from a series or
 * parallel combination of the pair's port impedances. IsApply can become true only while
 * AllowToBeTurnOn is true, and port edits flow through SetResistiveChange and SetReactiveChange.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using CenterSpace.NMath.Core;

using ObneTec;
using ObneTec.Utilities;
using ObneTec.PostProcessing;

using VallaLio.Impl.ActionClass;

using Rendalor.Calibration;


namespace VallaLio.Impl.PostProcessing
{
    /// <summary>
    /// Please refer to ImpedanceTransformationInterface.txt.
    /// </summary>
    [Serializable]
    internal class ImpedanceTransformation : PostProcessingControlBase, IImpedanceTransformation, ISerializable
    {

        #region Events
        /// <summary>
        /// Each event is a private field wrapped by a public add/remove pair, so outside code can
        /// subscribe but only this class can raise it; the setters below raise the private field
        /// after checking it for null.
        /// </summary>
        event EventHandler<PortRelatedParamEventArgs<double>> ResistiveChange;
        public event EventHandler<PortRelatedParamEventArgs<double>> ResistiveChangeEvent
        {
            add { ResistiveChange += value; }
            remove { ResistiveChange -= value; }
        }

        event EventHandler<PortRelatedParamEventArgs<double>> ReactiveChange;
        public event EventHandler<PortRelatedParamEventArgs<double>> ReactiveChangeEvent
        {
            add { ReactiveChange += value; }
            remove { ReactiveChange -= value; }
        }

        event EventHandler<OneParamEventArg<bool>> IsApplyChange;
        public event EventHandler<OneParamEventArg<bool>> IsApplyChangeEvent
        {
            add { IsApplyChange += value; }
            remove { IsApplyChange -= value; }
        }

        event EventHandler<OneParamEventArg<bool>> AllowToBeTurnedOnChange;
        public event EventHandler<OneParamEventArg<bool>> AllowToBeTurnedOnChangeEvent
        {
            add { AllowToBeTurnedOnChange += value; }
            remove { AllowToBeTurnedOnChange -= value; }
        }
        #endregion Events

        #region Constructors, Initializers
        /// <exclude>Excluded from documentation.</exclude>
        public ImpedanceTransformation(IIActionClass action, int maxPorts) : base(action)
        {
            // Only the port collection is built here; isApply and allowToBeTurnOn keep the bool
            // default false, so a new instance starts with the transformation off and not allowed.
            ImpedancePorts = new ImpedanceTransformationPortCollection(maxPorts, this);
        }

        /// <exclude>Excluded from documentation.</exclude>
        protected ImpedanceTransformation(SerializationInfo info, StreamingContext context) // Serialization constructor.
        {
            // Only the port collection and isApply are restored; allowToBeTurnOn is not stored by
            // GetObjectData, so after deserialization it holds the default false.
            try
            {
                // The key names must match those written in GetObjectData exactly, or GetValue
                // throws and the failure is logged and rethrown.
                ports = (IImpedanceTransformationPortCollection)info.GetValue("ImpedancePorts", typeof(IImpedanceTransformationPortCollection));
                isApply = info.GetBoolean("IsApply");
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of ImpedanceTransformation.", e);
                throw;
            }
        }

        /// <exclude>Excluded from documentation.</exclude>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // Writes the same two keys the serialization constructor reads; adding a stored
                // field means changing both places together.
                info.AddValue("ImpedancePorts", ports);
                info.AddValue("IsApply", isApply);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ImpedanceTransformation", e);
                throw;
            }
        }
        
        
        /// <summary>
        /// Used to set the settings away from the default.
        /// </summary>
        internal void InitializeFromClone(IImpedanceTransformation clone)
        {
            try
            {
                // The clone's IsApply is honoured only while this instance allows turning on, so a
                // clone with IsApply true still yields false when AllowToBeTurnOn is false. The
                // field is written directly, so no calibration setting is pushed and no
                // IsApplyChange event is raised here.
                if (clone.IsApply && AllowToBeTurnOn) { isApply = true; }
                else { isApply = false; }
                
                ((ImpedanceTransformationPortCollection)ports).InitializeFromClone(clone.ImpedancePorts);
            }
            catch (Exception e) { MtELWrapper.WriteErrorToEventLog("Exception caught in initializeFromClone of ImpedanceTransformation.", e); throw e; }
        }

        /// <summary>
        /// Used to set all settings to the default.
        /// </summary>
        internal void SetToDefault()
        {
            // turn the parameter off
            try
            {
                // Writes the field rather than the IsApply property, so trace impedances are not
                // reset and IsApplyChange is not raised; the port collection then restores its own
                // defaults.
                isApply = false;
                ((ImpedanceTransformationPortCollection)ports).SetToDefault();
            }
            catch (Exception e) { MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of ImpedanceTransformation.", e); throw e; }
        }
        #endregion Constructors, Initializers

        #region Private members

        /// <summary>
        /// Backing field for IsApply; true means PerformTransformation transforms data and traces
        /// carry the port impedances.
        /// </summary>
        private bool isApply;
        /// <summary>
        /// Per-port impedance settings, indexed by port enum; every impedance lookup in this class
        /// reads Resistive and Reactive from here.
        /// </summary>
        private IImpedanceTransformationPortCollection ports;
        /// <summary>
        /// Gate for IsApply: while false the IsApply setter forces the transformation off.
        /// </summary>
        private bool allowToBeTurnOn;

        /// <summary>
        /// Shortcut to the base calibration module held by the inherited channelComponents; it
        /// performs the transform and receives each port's impedance.
        /// </summary>
        private BaseCal BaseCal { get { return channelComponents.BaseCalModule; } }

        #endregion Private members


        #region PostProcessingControlBase Members
        /// <exclude>Excluded from documentation.</exclude>
        public override void PerformProcessing()
        {
            // Any exception from the transformation is logged and not rethrown, so one failed pass
            // does not stop the post-processing chain.
            try
            {
                PerformTransformation();
            }
            catch (Exception e) { MtELWrapper.WriteErrorToEventLog("Error in Execute of ImpedanceTransformation " + e.Message); }
        }
        #endregion PostProcessingControlBase Members

        /// <summary>
        /// Handle the transformation of raw inOutData to display inOutData.
        /// </summary>
        private void AssignInOutBuffer()
        {
            try
            {
                // The collection is read once into a local so every index in the loop refers to
                // the same collection.
                ITraceCollection tc = TraceCollection;
                // Only the first NumberOfDisplayTrace entries are visited, and of those only
                // traces marked for display.
                for (int j = 0; j < tc.NumberOfDisplayTrace; j++)
                {
                    if (tc[j].IsDisplay)
                    {
                        // The response is locked first and then its InOutData, so the buffer copy
                        // cannot interleave with other code that locks those same objects.
                        lock (tc[j].Response)
                        {
                            // Only S-parameter responses have a post-process buffer that the
                            // calibration module transformed; other response kinds are skipped.
                            if (tc[j].Response is SParameter)
                            {
                                SParameter sparam = (SParameter)tc[j].Response;

                                lock (tc[j].InOutData)
                                {
                                    // The inclusive loop writes index StopIndex, so the list must
                                    // hold more than StopIndex items.
                                    if (tc[j].InOutData.Count > ProcessingParams.StopIndex)
                                    {
                                        // Copies only the processing window StartIndex..StopIndex
                                        // inclusive. For example, with StartIndex 0 and StopIndex
                                        // 200 the list needs at least 201 items; with only 200 the
                                        // trace is skipped and an error is logged.
                                        for (int i = ProcessingParams.StartIndex; i <= ProcessingParams.StopIndex; i++)
                                        {
                                            // Overwrites the displayed sample with the transformed
                                            // value from the S-parameter's post-processing data
                                            // buffer at the same index.
                                            tc[j].InOutData[i] = sparam.PostProcessDataInterface.DataBuffer[i];
                                        }
                                    }
                                    else 
                                    { MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex -- ImpedanceTransformation."); }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) { MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.AssignInOutBuffer: ", e); throw e; }
        }

        /// <summary>
        /// CALLED BY PerformProcessing() method of this class.
        /// Perform arbitrary impedance transformation for all intermediate data item, but the cached data item is untouch.
        /// This transform is always done after a response measurement, that is the current calibration, if any, or the RawData must be the one used in Processing Buffer for its calculations.
        /// It will be done for all traces not only active, because the trace response can be change irrelevant to change the Impedance transformation.
        /// </summary>
        internal void PerformTransformation()
        {
            try
            {
                // When IsApply is false nothing is touched, and InOutData keeps whatever earlier
                // processing left there.
                if (IsApply)
                {
                    // The calibration module must transform the channel's S-parameter data before
                    // AssignInOutBuffer copies from the post-process buffers; reversing these two
                    // calls would copy untransformed samples.
                    BaseCal.ArbitraryImpedanceTransform(channelComponents.SparamData);
                    AssignInOutBuffer();
                }
            }
            catch (Exception e) { MtELWrapper.WriteErrorToEventLog("Error in Execute of ImpedanceTransformation " + e.Message); }
        }

        #region IImpedanceTransformation Members
        /// <summary>
        /// This object contains all the information about the required impedance transformation. Modify the settings of this
        /// class to change the impedance transformation results.
        /// </summary>
        public IImpedanceTransformationPortCollection ImpedancePorts
        {
            get { return ports; }
            internal set { ports = value; }
        }

        /// <summary>
        /// Gets or sets whether an arbitrary impedance process may be turned on.  Controls access to the <see cref="IsApply"/> property.
        /// </summary>
        /// <remarks>
        /// This property is independent from <see cref="IsApply"/>.  <see cref="IsApply"/> must be set to true to allow
        /// the arbitrary impedance to be in effect.
        /// </remarks>
        public bool AllowToBeTurnOn
        {
            get { return allowToBeTurnOn; }
            internal set
            {
                // Setting the same value again does nothing: no change to IsApply and no event.
                if (allowToBeTurnOn != value)
                {
                    // The field is updated before IsApply is touched, so the IsApply setter sees
                    // the new false value and cannot keep the transformation on.
                    allowToBeTurnOn = value;

                    // Goes through the IsApply property, not the field, so trace impedances are
                    // reset to the calibration's reference impedance and IsApplyChange fires
                    // before AllowToBeTurnedOnChange does.
                    if (!allowToBeTurnOn && isApply) { IsApply = false; }

                    // Now emit the changed event.
                    if (AllowToBeTurnedOnChange != null)
                    {
                        AllowToBeTurnedOnChange(this, new OneParamEventArg<bool>(value));
                    }
                }
            }
        }
        private FloatComplex GetParallelImpedance(FloatComplex Za, FloatComplex Zb)
        {
            FloatComplex z = IntMTConstants.ZeroComplex;
            // Parallel combination 1/(1/Za + 1/Zb). For example, two 50+0j ports give
            // 1/(0.02+0.02) = 25+0j.
            z = IntMTConstants.OneComplex / ((IntMTConstants.OneComplex / Za) + (IntMTConstants.OneComplex / Zb)); ;
            return z;
        }
        private FloatComplex GetSeriesImpedance(FloatComplex Za, FloatComplex Zb)
        {
            FloatComplex z = IntMTConstants.ZeroComplex;

            // Series combination is the plain complex sum. For example, two 50+0j ports give
            // 100+0j.
            z = Za + Zb;

            return z;
        }
        private FloatComplex GetNormalImpedance(MTEnum.PortNumberEnum drivingPort)
        {
            FloatComplex z;
            // Port 1 is the fallback: a driving port outside P1..P4, or P3/P4 while the
            // external-ports test set is off, yields port 1's impedance.
            IImpedanceTransformationPort port = ports[MTEnum.PortNumberEnum.P1];

            switch (drivingPort)
            {
                case MTEnum.PortNumberEnum.P1:
                    port = ports[MTEnum.PortNumberEnum.P1];
                    break;
                case MTEnum.PortNumberEnum.P2:
                    port = ports[MTEnum.PortNumberEnum.P2];
                    break;
                case MTEnum.PortNumberEnum.P3:
                    // For example, drivingPort P3 with the external test set off leaves port at
                    // P1, so the trace is labelled with port 1's impedance.
                    if (SysConfig.IsExternalPortsTestSetOn)
                        port = ports[MTEnum.PortNumberEnum.P3];
                    break;
                case MTEnum.PortNumberEnum.P4:
                    if (SysConfig.IsExternalPortsTestSetOn)
                        port = ports[MTEnum.PortNumberEnum.P4];
                    break;
            }
            
            // Builds the complex impedance from the port's resistive real part and reactive
            // imaginary part.
            z = new FloatComplex (port.Resistive,port.Reactive);
            return z;
        }
        private void HandleMixedModeOneDiffTwoSingleton(ITrace t)
        {
            MTEnum.PortNumberEnum diffPortA = MTEnum.PortNumberEnum.P1;
            MTEnum.PortNumberEnum diffPortB = MTEnum.PortNumberEnum.P2;
            
        	// Resolves the first differential pair into its two physical ports; P1 and P2 are only
        	// the initial values passed by ref.
        	HelperClass.GetIndividualPortPair(ref diffPortA, ref diffPortB, t.MixedMode.Pair1);

            FloatComplex ZDA;
            FloatComplex ZDB;
            // Starts at 1+0j, so a response type matched by no case leaves the trace impedance at
            // 1 with a zero reactive term.
            FloatComplex z = new FloatComplex(1.0f, 0.0f);
            ZDA = new FloatComplex(ports[diffPortA].Resistive, ports[diffPortA].Reactive);
            ZDB = new FloatComplex(ports[diffPortB].Resistive, ports[diffPortB].Reactive);

            MTEnum.PortNumberEnum SingleA = HelperClass.GetPortEnumFromSingleton(t.MixedMode.SingleEndedPort1);
            MTEnum.PortNumberEnum SingleB = HelperClass.GetPortEnumFromSingleton(t.MixedMode.SingleEndedPort2);

            // Each response type maps to one of three results: parallel of the pair (25 for two
            // 50-ohm ports), series of the pair (100), or the impedance of the first or second
            // single-ended port.
            switch (t.MixedMode.ResponseType)
            {
                case MTEnum.MixedModeEnum.DDSff12:
                    //Default, Diff SE mode will be used.
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DCCff12:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.FF1_P13P24:
                    //For simplicity when mid point is not physically measurable, claim port 1 impedance as trace impedance.
                    z = GetNormalImpedance(SingleA);
                    break;
                case MTEnum.MixedModeEnum.FF2_P13P24:
                    z = GetNormalImpedance(SingleB);
                    break;
                case MTEnum.MixedModeEnum.DDScc12:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DCCcc12:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.CC1_P13P24:
                    z = GetNormalImpedance(SingleA);
                    break;
                case MTEnum.MixedModeEnum.CC2_P13P24:
                    z = GetNormalImpedance(SingleB);
                    break;
                case MTEnum.MixedModeEnum.DCSfc12:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.FC1_P13P24:
                    //For simplicity.
                    z = GetNormalImpedance(SingleA);
                    break;
                case MTEnum.MixedModeEnum.DSSfc12:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.FC2_P13P24:
                    z = GetNormalImpedance(SingleB);
                    break;
                case MTEnum.MixedModeEnum.DSScf12:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DCScf12:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.CF1_P13P24:
                    z = GetNormalImpedance(SingleA);
                    break;
                case MTEnum.MixedModeEnum.CF2_P13P24:
                    z = GetNormalImpedance(SingleB);
                    break;
            }

            // Both parts of the chosen impedance are written to the trace, overwriting any earlier
            // values.
            t.TraceImpedance = z.Real;
            t.TraceImpedanceReactiveTerm = z.Imag;      
        }
        private void HandleMixedModeOneDiffOneSingleton(ITrace t)
        {
            MTEnum.PortNumberEnum diffPortA = MTEnum.PortNumberEnum.P1;
            MTEnum.PortNumberEnum diffPortB = MTEnum.PortNumberEnum.P2;

        	// Only one single-ended port exists in this mode, so every single-ended case below
        	// uses that same port.
        	HelperClass.GetIndividualPortPair(ref diffPortA, ref diffPortB, t.MixedMode.Pair1);

            FloatComplex ZDA;
            FloatComplex ZDB;
            FloatComplex z = new FloatComplex (1.0f,0.0f);
            ZDA = new FloatComplex (ports[diffPortA].Resistive,ports[diffPortA].Reactive);
            ZDB = new FloatComplex(ports[diffPortB].Resistive, ports[diffPortB].Reactive);

            MTEnum.PortNumberEnum Single = HelperClass.GetPortEnumFromSingleton(t.MixedMode.SingleEndedPort1);


            // As in the two-singleton handler, each case picks parallel or series of the pair, or
            // the single-ended port's impedance; unmatched types keep the 1+0j default.
            switch (t.MixedMode.ResponseType)
            {
                case MTEnum.MixedModeEnum.D1Ss11:
                    //Default, Diff SE mode will be used.
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Ss11:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D1Sf11:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Sf11:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DDScc11:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D1Sc11:
                    z = GetNormalImpedance(Single);
                    break;
                case MTEnum.MixedModeEnum.D2Sc11:
                    z = GetNormalImpedance(Single);
                    break;
                case MTEnum.MixedModeEnum.D1Sfc11:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Sfc11:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DDScf11:
                    z = GetNormalImpedance(Single);
                    break;
                case MTEnum.MixedModeEnum.D1Sscf11:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Sscf11:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D1Scf11:
                    z = GetNormalImpedance(Single);
                    break;
                case MTEnum.MixedModeEnum.D2Scf11:
                    z = GetNormalImpedance(Single);
                    break;
                case MTEnum.MixedModeEnum.D1Scf11_P13:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D1Scf11_P24:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Scf11_P13:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D2Scf11_P24:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DSScf11_P13:
                    z = GetNormalImpedance(Single);
                    break;
            }

            t.TraceImpedance = z.Real;
            t.TraceImpedanceReactiveTerm = z.Imag;  
        }
        private void HandleMixedModeOneDiffPair(ITrace t)
        {
            MTEnum.PortNumberEnum diffPortA = MTEnum.PortNumberEnum.P1;
            MTEnum.PortNumberEnum diffPortB = MTEnum.PortNumberEnum.P2;

        	// In this mode both ports come from Pair1 and every case combines ZDA and ZDB, so no
        	// single-ended port is resolved.
        	HelperClass.GetIndividualPortPair(ref diffPortA, ref diffPortB, t.MixedMode.Pair1);

            FloatComplex ZDA;
            FloatComplex ZDB;
            FloatComplex z = new FloatComplex(1.0f, 0.0f);
            ZDA = new FloatComplex(ports[diffPortA].Resistive, ports[diffPortA].Reactive);
            ZDB = new FloatComplex(ports[diffPortB].Resistive, ports[diffPortB].Reactive);

            // D11 and D22 (with their _P13/_P24 variants) use the series sum, and D12 and D21 use
            // the parallel combination; other types keep 1+0j.
            switch (t.MixedMode.ResponseType)
            {
                case MTEnum.MixedModeEnum.D11:
                    //Default, Diff SE mode will be used.
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D12:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D21:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D22:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D11_P13:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D11_P24:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D12_P13:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D12_P24:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D21_P13:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D21_P24:
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D22_P13:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.D22_P24:
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
            }

            t.TraceImpedance = z.Real;
            t.TraceImpedanceReactiveTerm = z.Imag;  
        }
        private void HandleMixedModeTwoDiffPairs(ITrace t)
        {
            MTEnum.PortNumberEnum diffPortA = MTEnum.PortNumberEnum.P1;
            MTEnum.PortNumberEnum diffPortB = MTEnum.PortNumberEnum.P2;
            MTEnum.PortNumberEnum diffPortC = MTEnum.PortNumberEnum.P3;
            MTEnum.PortNumberEnum diffPortD = MTEnum.PortNumberEnum.P4;
        	// Pair1 supplies ports A and B and Pair2 supplies ports C and D; the case groups below
        	// choose which pair to combine.
        	HelperClass.GetIndividualPortPair(ref diffPortA, ref diffPortB,t.MixedMode.Pair1);
            HelperClass.GetIndividualPortPair(ref diffPortC, ref diffPortD, t.MixedMode.Pair2);

            FloatComplex ZDA, ZDB;
            FloatComplex z = new FloatComplex(1.0f, 0.0f);


            // Suffix 11 gives the series of pair 1, 12 the series of pair 2, 21 the parallel of
            // pair 1 and 22 the parallel of pair 2, and the DD/DC and _CDP variants share the
            // rule. For example, pair 2 at 50 and 75 ohms gives 125 for DD12.
            switch (t.MixedMode.ResponseType)
            {
                case MTEnum.MixedModeEnum.DD11:
                case MTEnum.MixedModeEnum.DC11:
                case MTEnum.MixedModeEnum.DD11_CDP:
                case MTEnum.MixedModeEnum.DC11_CDP:
                    ZDA = new FloatComplex(ports[diffPortA].Resistive, ports[diffPortA].Reactive);
                    ZDB = new FloatComplex(ports[diffPortB].Resistive, ports[diffPortB].Reactive);
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
			    case MTEnum.MixedModeEnum.DD12:
                case MTEnum.MixedModeEnum.DC12:
                case MTEnum.MixedModeEnum.DD12_CDP:
                case MTEnum.MixedModeEnum.DC12_CDP:
                    ZDA = new FloatComplex(ports[diffPortC].Resistive, ports[diffPortC].Reactive);
                    ZDB = new FloatComplex(ports[diffPortD].Resistive, ports[diffPortD].Reactive);
                    z = GetSeriesImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DD21:
                case MTEnum.MixedModeEnum.DC21:
                case MTEnum.MixedModeEnum.DD21_CDP:
                case MTEnum.MixedModeEnum.DC21_CDP:
                    ZDA = new FloatComplex(ports[diffPortA].Resistive, ports[diffPortA].Reactive);
                    ZDB = new FloatComplex(ports[diffPortB].Resistive, ports[diffPortB].Reactive);
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
                case MTEnum.MixedModeEnum.DD22:
                case MTEnum.MixedModeEnum.DC22:
                case MTEnum.MixedModeEnum.DD22_CDP:
                case MTEnum.MixedModeEnum.DC22_CDP:
                    ZDA = new FloatComplex(ports[diffPortC].Resistive, ports[diffPortC].Reactive);
                    ZDB = new FloatComplex(ports[diffPortD].Resistive, ports[diffPortD].Reactive);
                    z = GetParallelImpedance(ZDA, ZDB);
                    break;
            }
            t.TraceImpedance = z.Real;
            t.TraceImpedanceReactiveTerm = z.Imag;
        }
        private void HandleMixedMode(ITrace t)
        {
            // Dispatches on how the mixed-mode ports are grouped; an unrecognised type falls to
            // default, which leaves the trace impedance unchanged.
            switch (t.MixedMode.Type)
            {
                default:
                    break;
                case MTEnum.MixedModeType.TwoDiffPairs:
                    HandleMixedModeTwoDiffPairs(t);
                    break;
                case MTEnum.MixedModeType.OneDiffPair:
                    HandleMixedModeOneDiffPair(t);
                    break;
                case MTEnum.MixedModeType.OneDiffOneSingleton:
                    HandleMixedModeOneDiffOneSingleton(t);
                    break;
                case MTEnum.MixedModeType.OneDiffTwoSingleton:
                    HandleMixedModeOneDiffTwoSingleton(t);
                    break;
            }
            

        }

        /// <summary>
        /// Gets or sets whether the transformation is affected.
        /// </summary>
        /// <remarks>
        /// You may not set this property to true unless the <see cref="AllowToBeTurnOn"/> property is also true.
        /// If the <see cref="AllowToBeTurnOn"/> properry is set to false, after the change this property will be set to false as well.
        /// </remarks>
        public bool IsApply
        {
            get { return isApply; }
            set
            {
                bool oldval = isApply;

                // A request for true is turned into false while AllowToBeTurnOn is false; a
                // request for false is always accepted.
                if(AllowToBeTurnOn)
                    isApply = value;
                else
                    isApply = false;

                // Calibration and trace side effects run only on an actual change, but
                // IsApplyChange is raised on every set, even when the value stayed the same or a
                // true request was refused.
                if (isApply != oldval)
                {
                    if (isApply)
                    {
                        // Ports 1 and 2 are always sent to the calibration module when the
                        // transformation turns on.
                        BaseCal.ArbitraryImpedancePortSetting(MTEnum.PortNumberEnum.P1,
                            ports[MTEnum.PortNumberEnum.P1].Resistive, ports[MTEnum.PortNumberEnum.P1].Reactive);
                        BaseCal.ArbitraryImpedancePortSetting(MTEnum.PortNumberEnum.P2,
                            ports[MTEnum.PortNumberEnum.P2].Resistive, ports[MTEnum.PortNumberEnum.P2].Reactive);

                        // Ports 3 and 4 are sent only with the external-ports test set on and more
                        // than two ports in the collection, since indexing P3/P4 needs those
                        // entries.
                        if (SysConfig.IsExternalPortsTestSetOn && ports.Count > 2)
                        {
                            BaseCal.ArbitraryImpedancePortSetting(MTEnum.PortNumberEnum.P3,
                                ports[MTEnum.PortNumberEnum.P3].Resistive, ports[MTEnum.PortNumberEnum.P3].Reactive);
                            BaseCal.ArbitraryImpedancePortSetting(MTEnum.PortNumberEnum.P4,
                                ports[MTEnum.PortNumberEnum.P4].Resistive, ports[MTEnum.PortNumberEnum.P4].Reactive);
                        }
                        // Every trace is relabelled, not only displayed ones, so a trace shown
                        // later already carries the port impedance.
                        foreach (ITrace t in TraceCollection)
                        {
                            SetTraceImpedance(t);
                        }
                    }
                    else
                    {
                        ((TraceCollection)this.TraceCollection).SetAllTracesImpedance((float)ChannelComponents.TrCalibrator.ExistingCal.RefImpedance);
                    }
                }

                // Raised with the resulting value of isApply, not the requested value, so
                // listeners see false when a true request was refused.
                if (IsApplyChange != null)
                {   
                    // emit the changed event
                    IsApplyChange(this, new OneParamEventArg<bool>(isApply));
                }
            }
        }



		/// <summary>
		/// This method just determine whether impedance transformation should be set for each trace.
		/// </summary>
		internal void SetTraceImpedanceIfDisplayAndOn()
		{ 
			// Unlike the IsApply setter, this walks only displayed traces and does nothing while
			// the transformation is off.
			if (IsApply)
			{
				foreach (ITrace t in TraceCollection)
				{
					if(t.IsDisplay)
						SetTraceImpedance(t);
				}
			}
		}

		/// <summary>
		/// Set Trace impedance parameters when trace is on and IsApply is true only (In other situation,
		/// impedance related parameters are meaningless to the trace).
		/// </summary>
		internal void SetTraceImpedance(ITrace t)
        {
            // Mixed-mode responses are recognised by ParamName and handled before the S-parameter
            // check, because their impedance combines several ports.
            if (t.Response.ParamName == MTEnum.ResponseEnum.MixedMode)
            {
                HandleMixedMode(t);
            }
            else
            {
                // Responses that are neither mixed-mode nor S-parameters keep their current trace
                // impedance.
                if (t.Response is SParameter)
                {
                    // The trace takes the impedance of the port driving its response; other
                    // driving-port values leave the trace unchanged.
                    switch (t.Response.DrivingPort)
                    {
                        case MTEnum.PortNumberEnum.P1:
                            t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P1].Resistive;
                            t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P1].Reactive;
                            break;
                        case MTEnum.PortNumberEnum.P2:
                            t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P2].Resistive;
                            t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P2].Reactive;

                            break;
                        case MTEnum.PortNumberEnum.P3:
                            // P3 and P4 are used only with the external-ports test set on;
                            // otherwise the trace keeps its previous impedance.
                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P3].Resistive;
                                t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P3].Reactive;
                            }

                            break;
                        case MTEnum.PortNumberEnum.P4:


                            if (SysConfig.IsExternalPortsTestSetOn)
                            {
                                t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P4].Resistive;
                                t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P4].Reactive;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the resistive term of the traces driven by the given port, only when IsApply is true.
        /// </summary>
        internal void SetTraceImpedanceBaseOnResistive(double val, MTEnum.PortNumberEnum port)
        {
            // Does nothing while the transformation is off, so traces keep the reference impedance
            // set when IsApply became false.
            if (IsApply)
            {
                MTEnum.PortNumberEnum tracePort;
                // Each trace is cast to the concrete Trace type while iterating the collection.
                foreach (Trace t in TraceCollection)
                {
                    tracePort = t.Response.DrivingPort;
                    // Only S-parameter traces driven by the changed port are touched; the new
                    // resistive term is read back from the port collection, and the reactive term
                    // stays as it was.
                    if (t.Response is SParameter && tracePort == port)
                    {
                        switch (tracePort)
                        {
                            case MTEnum.PortNumberEnum.P1:
                                t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P1].Resistive;
                                break;
                            case MTEnum.PortNumberEnum.P2:
                                t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P2].Resistive;
                                break;
                            case MTEnum.PortNumberEnum.P3:
                                if (SysConfig.IsExternalPortsTestSetOn) { t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P3].Resistive; }
                                break;
                            case MTEnum.PortNumberEnum.P4:
                                if (SysConfig.IsExternalPortsTestSetOn) { t.TraceImpedance = (float)ports[MTEnum.PortNumberEnum.P4].Resistive; }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the reactive term of the traces driven by the given port, only when IsApply is true.
        /// </summary>
        internal void SetTraceImpedanceBaseOnReactive(double val, MTEnum.PortNumberEnum port)
        {
            // Mirror of SetTraceImpedanceBaseOnResistive for the reactive term; it does nothing
            // while IsApply is false.
            if (IsApply)
            {
                MTEnum.PortNumberEnum tracePort;
                foreach (Trace t in TraceCollection)
                {
                    tracePort = t.Response.DrivingPort;
                    // Only S-parameter traces driven by the given port get the port's stored
                    // reactive value, and their resistive term is left alone.
                    if (t.Response is SParameter && tracePort == port)
                    {
                        switch (tracePort)
                        {
                            case MTEnum.PortNumberEnum.P1:
                                t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P1].Reactive;
                                break;
                            case MTEnum.PortNumberEnum.P2:
                                t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P2].Reactive;
                                break;
                            case MTEnum.PortNumberEnum.P3:
                                if (SysConfig.IsExternalPortsTestSetOn) { t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P3].Reactive; }
                                break;
                            case MTEnum.PortNumberEnum.P4:
                                if (SysConfig.IsExternalPortsTestSetOn) { t.TraceImpedanceReactiveTerm = (float)ports[MTEnum.PortNumberEnum.P4].Reactive; }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle resitive change and set Indicated traces (only the driving channel of these traces) impedances, if IsApply
        /// is true only. 
        /// </summary>
        internal void SetResistiveChange(double val, MTEnum.PortNumberEnum port)
        {
            // Traces are refreshed first, and this step has no effect unless IsApply is true.
            SetTraceImpedanceBaseOnResistive(val, port);
            // The calibration module gets the port's current resistive and reactive pair even when
            // the transformation is off, so turning it on later uses up-to-date values.
            BaseCal.ArbitraryImpedancePortSetting(port, ports[port].Resistive, ports[port].Reactive);
            
            // Listeners receive the value passed in, with this channel's number, application name
            // and the port, after the trace and calibration updates are done.
            if (this.ResistiveChange != null)
            {
                this.ResistiveChange(this, new PortRelatedParamEventArgs<double>(val, this.ActionClass.ChannelNumber, this.ActionClass.AppName, port));
            }
        }

        /// <summary>
        /// Handle reactive change and set Indicated traces (only the driving channel of these traces) impedances, if IsApply
        /// is true only. 
        /// </summary>
        internal void SetReactiveChange(double val, MTEnum.PortNumberEnum port)
        {
            // Same order as SetResistiveChange: traces are updated (only while IsApply is true),
            // then the calibration module, then the event.
            SetTraceImpedanceBaseOnReactive(val, port);
            // Both parts of the port's impedance are sent together, so a reactive change also
            // resends the current resistive value.
            BaseCal.ArbitraryImpedancePortSetting(port, ports[port].Resistive, ports[port].Reactive);
            
            if (this.ReactiveChange != null)
            {
                // The event carries the value passed in together with the channel number,
                // application name and port, so listeners can tell which port changed.
                this.ReactiveChange(this, new PortRelatedParamEventArgs<double>(val, this.ActionClass.ChannelNumber, this.ActionClass.AppName, port));
            }
        }
        #endregion IImpedanceTransformation Members
    }
}
