/*
 * Keeps one channel's list of trace objects, tracks which trace is active and how many are
 * displayed, and raises events when either of these or the shared annotation flag changes. The
 * public constructor builds the traces with the first one active. The custom serialization path
 * writes and restores only the trace list, the display count, the active number, the channel and
 * the application. The two validators and the action class are assigned from outside, and the
 * display-count and active-trace setters dereference them, so they must be in place before those
 * setters run. Setting the display count moves the active trace and raises action flags before it
 * calls SettingChanges.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ObneTec;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl
{
    #region TraceCollection Class
	/// <summary>
	/// This class implements interface for ITraceCollection.
	/// This is a collections of traces, and I keep the track of
	/// Active trace number.
	/// </summary>
    [System.Serializable]
    internal class TraceCollection : ITraceCollection, System.Runtime.Serialization.ISerializable
    {
        #region Internal Fields
        /// <summary>
        /// Used directly as an index into Traces through an int cast, both for reads (ActiveTrace)
        /// and for moving the IsActive flag in the setter.
        /// </summary>
        ObneTec.MTEnum.TraceEnum activeTraceNum;
        /// <summary>
        /// Entry i is created with TraceEnum value i, so a trace's list index and its cast TraceNum
        /// agree for traces built by the public constructor.
        /// </summary>
        List<ITrace> traces;
        /// <summary>
        /// Created with capacity 10 only by the public constructor and exposed read-only through
        /// PendingActionTraces. The deserializing constructor does not create it, so it is null on
        /// restored instances.
        /// </summary>
        Queue<ITrace> pendingActionTraces;
        /// <summary>
        /// Traces whose TraceNum is below this count are displayed. The public constructor does not
        /// set it, so it stays 0 until the setter, SetToDefault or InitializeFromClone assigns it.
        /// </summary>
        int numberOfDisplayTrace;
        /// <summary>
        /// Assigned through the internal property. The ActiveTraceNum setter calls it, and the
        /// NumberOfDisplayTrace setter rewrites its ValidationSpec.Max.
        /// </summary>
        Validator<ObneTec.MTEnum.TraceEnum> activeTraceNumValidator;
        /// <summary>
        /// Assigned through the internal property. The NumberOfDisplayTrace setter validates with
        /// it and reads its ValidationSpec.ActionNeeded bits.
        /// </summary>
        Validator<int> numberOfTraceValidator;
        /// <summary>
        /// Passed into every SParameter that Allocate4PortParams builds and into the arguments of
        /// each event this class raises.
        /// </summary>
        ObneTec.MTEnum.ChannelEnum chanNum;
        /// <summary>
        /// Last value given to TraceAnnotations. It is not part of the serialized data.
        /// </summary>
        bool traceAnnotations;
        /// <summary>
        /// Supplies the channel components for Allocate4PortParams and IsExternalPortsTestSetOn,
        /// and receives the flags and SettingChanges call from the display-count setter.
        /// </summary>
        ActionClass.IIActionClass actionClass;
        #endregion Internal Fields

        #region Events
        /// <summary>
        /// Marked NonSerialized so subscribers are not written with the collection. On a
        /// deserialized instance all three handlers start null and no event is delivered until
        /// listeners subscribe again.
        /// </summary>
        [System.NonSerialized]
        System.EventHandler traceActiveEvent;
        [System.NonSerialized]
        System.EventHandler traceNumberEvent;
        [System.NonSerialized]
        System.EventHandler traceAnnotationsEvent;
        #endregion Events

        #region Constructors
        /// <summary>
        /// Builds numberOfTraces traces and marks only the first as active. With numberOfTraces of
        /// 0 the Traces[0] access throws ArgumentOutOfRangeException.
        /// </summary>
        public TraceCollection(int numberOfTraces, ObneTec.MTEnum.NIVNAModel enumNIVNAModel)
        {
            // Stored before the loop because each new Trace receives the model.
            this.m_NIVNAModel = enumNIVNAModel;
            Traces = new List<ITrace>();
            for (int i = 0; i < numberOfTraces; i++)
            {
                // Trace i receives TraceEnum value i. Every trace is first marked inactive, and
                // only index 0 is switched on after the loop.
                Traces.Add(new Trace((ObneTec.MTEnum.TraceEnum)(i), this.m_NIVNAModel));
                ((Trace)Traces[i]).IsActive = false;
            }
            ((Trace)Traces[0]).IsActive = true;
            // Kept in step with Traces[0].IsActive, which is set just above.
            activeTraceNum = ObneTec.MTEnum.TraceEnum.TR1;
            // Only this constructor creates the queue. It is never refilled from serialized data.
            pendingActionTraces = new Queue<ITrace>(10);
           
        }

        /// <summary>
        /// Initializing from deserialized file 
        /// </summary>
        private TraceCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Reads the five keys written by GetObjectData. A missing key or a type mismatch
            // throws, and the exception is logged and rethrown, so the instance is never returned
            // half-built.
            try
            {
                // Only the list and four scalar fields are restored. Validators, the action class,
                // the annotation flag and the queue stay at their defaults, and m_NIVNAModel keeps
                // its field initializer value.
                traces = (List<ITrace>)info.GetValue("Traces", typeof(List<ITrace>));

                numberOfDisplayTrace = (int)info.GetValue("NumberOfDisplayTrace", typeof(int));
                activeTraceNum = (ObneTec.MTEnum.TraceEnum)info.GetValue("ActiveTraceNum", typeof(ObneTec.MTEnum.TraceEnum));
                chanNum = (ObneTec.MTEnum.ChannelEnum)info.GetValue("ChanNum", typeof(ObneTec.MTEnum.ChannelEnum));
                // appName is read back so the restored collection reports the same application in
                // its event arguments.
                appName = (ObneTec.MTEnum.ApplicationEnum)info.GetValue("AppName", typeof(ObneTec.MTEnum.ApplicationEnum));
            }
            catch (Exception ex)
            {
                // The failure is written to the event log before it propagates to the serializer.
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of TraceCollection.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// This initializer runs before either constructor body. The public constructor overwrites
        /// it, but a deserialized instance keeps NIVNA_UNKNOWN because the model is not serialized.
        /// For example, InitializeFromClone on such an instance then copies only 4 traces, and the
        /// display-count setter raises no action flag.
        /// </summary>
        ObneTec.MTEnum.NIVNAModel m_NIVNAModel = ObneTec.MTEnum.NIVNAModel.NIVNA_UNKNOWN;   
        #endregion Constructors

        #region Serializable Functions
        /// <summary>
        /// Key names must match those read by the deserializing constructor exactly. Adding a field
        /// to one side without the other breaks round-tripping.
        /// </summary>
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // The list field itself is written, so each ITrace element must also be
                // serializable for the call to succeed.
                info.AddValue("Traces", traces);
                // Values are read through the public getters, which for these four properties
                // return the backing fields unchanged.
                info.AddValue("NumberOfDisplayTrace", NumberOfDisplayTrace);
                info.AddValue("ActiveTraceNum", ActiveTraceNum);
                info.AddValue("ChanNum", ChanNum);
                info.AddValue("AppName", AppName);
            }
            catch (Exception ex)
            {
                // As with deserialization, the error is logged and then rethrown to the caller.
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TraceCollection.", ex);
                throw ex;
            }
        }
        #endregion

        #region apply data

        /// <summary>
        /// Copies another collection's state into this one. The count and active number go straight
        /// into the fields, which bypasses both setters: there is no validation, no event, no
        /// action flag, and no IsDisplay or IsActive update on the traces.
        /// </summary>
        internal void InitializeFromClone(ObneTec.ITraceCollection clone)
        {
            try
            {
                // Assigned before the per-trace copy. Nothing here recomputes which traces are
                // displayed.
                numberOfDisplayTrace = clone.NumberOfDisplayTrace;
                activeTraceNum = clone.ActiveTraceNum;

                // Number of traces copied. It is 4 for 2-port and for any model other than 4-port
                // (including NIVNA_UNKNOWN), and 12 for 4-port.
                int nValue = 4;

                if(m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_2PORT)
                {
                    nValue = 4;
                }
                else if(m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_4PORT)
                {
                    nValue = 12;
                }

                // The same index is used on this list and on the clone's indexer, which for this
                // class unboxes the int key.
                for (int traceNum = 0; traceNum < nValue; traceNum++)
                {
                    // Each trace is copied in its own try, so a failing trace is logged and the
                    // loop moves on. This also covers a list shorter than nValue, where each
                    // missing index throws and is logged.
                    try
                    {
                        ((Trace)(traces[traceNum])).InitializeFromClone(clone[traceNum]);
                    }
                    catch (System.Exception ex)
                    {
                        MtELWrapper.WriteErrorToEventLog("Error in initializing from clone for Trace # " + traceNum.ToString(), ex);
                    }
                }
            }
            catch(System.Exception ex)
            {
                // Failures outside the per-trace loop, such as reading clone properties, reach the
                // caller.
                throw ex;
            }
        }

        /// <summary>
        /// Resets through the public setters, so validation, events, IsDisplay flags and action
        /// flags all apply. The count is set first so that the active-trace validator already has
        /// its narrowed maximum when TR1 is applied at the end.
        /// </summary>
        internal void SetToDefault()
        {
            try
            {
                // Goes through the NumberOfDisplayTrace setter. That setter may itself move the
                // active trace before the final TR1 assignment.
                NumberOfDisplayTrace = 4;
                foreach(ITrace tempTrace in this.Traces)
                {
                    try
                    {
                        ((Trace)tempTrace).SetToDefault();
                    }
                    catch(System.Exception ex)
                    {
                        // A trace that fails to reset is logged and skipped, and the remaining
                        // traces are still reset.
                        MtELWrapper.WriteErrorToEventLog("Error in settingDefault for T " + tempTrace.TraceNum, ex);
                    }
                }
                // Goes through the validating setter, which also moves the IsActive flag and
                // raises ActiveTraceChangeEvent.
                this.ActiveTraceNum = ObneTec.MTEnum.TraceEnum.TR1;
            }
            catch(System.Exception ex)
            {
                throw ex;
            }
        }
        #endregion apply data
        // Allocating Sparams Responses for 4 Port
        internal void Allocate4PortParams()
        {
            // Only the first trace's response count is checked, so every trace is assumed to hold
            // the same set. After a successful call the loop has added twelve entries to every
            // trace, which keeps the check from passing again on later calls.
            int nCount = 9;
            if(Traces[0].ResponseCollection.Count < nCount)
            {
                // Requires ActionClass to be assigned. The same access point is handed to every
                // SParameter built below.
                IIApplicationAccessPoint appAccess = ActionClass.ChannelComponents;
                // Source of the raw, calibrated and post-processed tables that each SParameter is
                // wired to.
                ObneTec.ISparamDataCollection sParamCollection = appAccess.SparamData;

                SParameter sParam = null;

                // Each of the twelve blocks follows one pattern: build the SParameter with this
                // channel, two ParamDefEnum values, a port, its ResponseEnum and label, then
                // attach the action class and the three matching data tables.
                sParam = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S13, ObneTec.MTEnum.ParamDefEnum.S3, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_2, ObneTec.MTEnum.ResponseEnum.S13, "S13", appAccess);
                // Uses the field, which holds the same object as the ActionClass property read
                // above.
                sParam.ActionClass = actionClass;
                sParam.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S13_RAW];
                sParam.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S13_CALIBRATED];
                sParam.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S13_POSTPROCESSED];

                SParameter sParam23 = null;

                // Same pattern as S13, with the S23 tables.
                sParam23 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S23, ObneTec.MTEnum.ParamDefEnum.S3, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_2, ObneTec.MTEnum.ResponseEnum.S23, "S23", appAccess);
                sParam23.ActionClass = actionClass;
                sParam23.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S23_RAW];
                sParam23.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S23_CALIBRATED];
                sParam23.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S23_POSTPROCESSED];

                SParameter sParam31 = null;

                // Same pattern, with the S31 tables, ParamDefEnum.S0 and PORT_0.
                sParam31 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S31, ObneTec.MTEnum.ParamDefEnum.S0, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_0, ObneTec.MTEnum.ResponseEnum.S31, "S31", appAccess);
                sParam31.ActionClass = actionClass;
                sParam31.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S31_RAW];
                sParam31.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S31_CALIBRATED];
                sParam31.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S31_POSTPROCESSED];


                SParameter sParam32 = null;

                // Same pattern, with the S32 tables.
                sParam32 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S31, ObneTec.MTEnum.ParamDefEnum.S1, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_1, ObneTec.MTEnum.ResponseEnum.S32, "S32", appAccess);
                sParam32.ActionClass = actionClass;
                sParam32.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S32_RAW];
                sParam32.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S32_CALIBRATED];
                sParam32.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S32_POSTPROCESSED];


                SParameter sParam33 = null;

                // Same pattern, with the S33 tables.
                sParam33 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S31, ObneTec.MTEnum.ParamDefEnum.S3, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_2, ObneTec.MTEnum.ResponseEnum.S33, "S33", appAccess);
                sParam33.ActionClass = actionClass;
                sParam33.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S33_RAW];
                sParam33.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S33_CALIBRATED];
                sParam33.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S33_POSTPROCESSED];


                SParameter sParam14 = null;

                // Same pattern, with the S14 tables.
                sParam14 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S13, ObneTec.MTEnum.ParamDefEnum.S2, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_3, ObneTec.MTEnum.ResponseEnum.S14, "S14", appAccess);
                sParam14.ActionClass = actionClass;
                sParam14.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S14_RAW];
                sParam14.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S14_CALIBRATED];
                sParam14.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S14_POSTPROCESSED];


                SParameter sParam24 = null;

                // Same pattern, with the S24 tables.
                sParam24 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S23, ObneTec.MTEnum.ParamDefEnum.S2, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_3, ObneTec.MTEnum.ResponseEnum.S24, "S24", appAccess);
                sParam24.ActionClass = actionClass;
                sParam24.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S24_RAW];
                sParam24.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S24_CALIBRATED];
                sParam24.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S24_POSTPROCESSED];


                SParameter sParam34 = null;

                // Same pattern, with the S34 tables.
                sParam34 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S31, ObneTec.MTEnum.ParamDefEnum.S2, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_3, ObneTec.MTEnum.ResponseEnum.S34, "S34", appAccess);
                sParam34.ActionClass = actionClass;
                sParam34.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S34_RAW];
                sParam34.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S34_CALIBRATED];
                sParam34.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S34_POSTPROCESSED];


                SParameter sParam41 = null;

                // Same pattern, with the S41 tables.
                sParam41 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S41, ObneTec.MTEnum.ParamDefEnum.S0, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_0, ObneTec.MTEnum.ResponseEnum.S41, "S41", appAccess);
                sParam41.ActionClass = actionClass;
                sParam41.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S41_RAW];
                sParam41.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S41_CALIBRATED];
                sParam41.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S41_POSTPROCESSED];


                SParameter sParam42 = null;

                // Same pattern, with the S42 tables.
                sParam42 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S41, ObneTec.MTEnum.ParamDefEnum.S1, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_1, ObneTec.MTEnum.ResponseEnum.S42, "S42", appAccess);
                sParam42.ActionClass = actionClass;
                sParam42.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S42_RAW];
                sParam42.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S42_CALIBRATED];
                sParam42.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S42_POSTPROCESSED];


                SParameter sParam43 = null;

                // Same pattern, with the S43 tables.
                sParam43 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S41, ObneTec.MTEnum.ParamDefEnum.S3, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_2, ObneTec.MTEnum.ResponseEnum.S43, "S43", appAccess);
                sParam43.ActionClass = actionClass;
                sParam43.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S43_RAW];
                sParam43.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S43_CALIBRATED];
                sParam43.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S43_POSTPROCESSED];


                SParameter sParam44 = null;

                // Same pattern, with the S44 tables.
                sParam44 = new SParameter(chanNum, ObneTec.MTEnum.ParamDefEnum.S41, ObneTec.MTEnum.ParamDefEnum.S2, 
                    ObneTec.MTEnum.PortNumberEnum.PORT_3, ObneTec.MTEnum.ResponseEnum.S44, "S44", appAccess);
                sParam44.ActionClass = actionClass;
                sParam44.RawDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S44_RAW];
                sParam44.CorrectedDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S44_CALIBRATED];
                sParam44.PostProcessDataInterface = sParamCollection[ObneTec.MTEnum.SparamTableEnum.S44_POSTPROCESSED];
                
                #region Add Response to Traces
                // Every trace receives the same twelve SParameter instances rather than copies. A
                // change made through one trace's entry is therefore seen through every other
                // trace.
                foreach(Trace tempTrace in Traces)
                {
                    
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S13, sParam);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S23, sParam23);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S31, sParam31);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S32, sParam32);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S33, sParam33);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S14, sParam14);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S24, sParam24);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S34, sParam34);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S41, sParam41);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S42, sParam42);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S43, sParam43);
                    ((TraceResponseCollection)tempTrace.ResponseCollection).Responses.Add(ObneTec.MTEnum.ResponseEnum.S44, sParam44);

                }
                #endregion Add Response to Traces
            }
        }

        #region Properties & Methods
        /// <summary>
        /// Plain accessor. It is serialized and sent in every event argument.
        /// </summary>
        public ObneTec.MTEnum.ChannelEnum ChanNum
        {
            get { return chanNum; }
            set { chanNum = value; }
        }
        /// <summary>
        /// Backing field for AppName. It is serialized and sent in every event argument.
        /// </summary>
        ObneTec.MTEnum.ApplicationEnum appName;
        public ObneTec.MTEnum.ApplicationEnum AppName
        {
            get { return appName; }
            set { appName = value; }
        }
        #region private
        /// <summary>
        /// Must be set before NumberOfDisplayTrace is assigned, because the setter calls Validate
        /// on the field without a null check.
        /// </summary>
        internal Validator<int> NumberOfTraceValidator
        {
            get { return numberOfTraceValidator; }
            set { numberOfTraceValidator = value; }
        }

        /// <summary>
        /// Must be set before ActiveTraceNum or NumberOfDisplayTrace is assigned. The display-count
        /// setter also rewrites its ValidationSpec.Max.
        /// </summary>
        internal Validator<ObneTec.MTEnum.TraceEnum> ActiveTraceNumValidator
        {
            get { return activeTraceNumValidator; }
            set { activeTraceNumValidator = value; }
        }

        /// <summary>
        /// Exposes the queue object itself, so callers share it with this collection. It is null on
        /// deserialized instances.
        /// </summary>
        public Queue<ITrace> PendingActionTraces { get { return pendingActionTraces; } }

        #endregion


        /// <summary>
        /// Trace collecion of Traces 
        /// </summary>
        public List<ITrace> Traces
        {
            // The setter replaces the whole list without touching activeTraceNum, the display
            // count, or any IsActive or IsDisplay flag.
            get { return traces; }
            set { traces = value; }
        }

        /// <summary>
        /// This returns a ITrace with the key and TraceEnum conversion
        /// </summary>
        /// <param name="key">Should be of typeof (ObneTec.MTEnum.TraceEnum)</param>
        /// <returns>Trace Object</returns>

        ITrace ITraceCollection.this[object key]
        {
            // The key is unboxed to int. Another boxed type such as long throws
            // InvalidCastException, null throws NullReferenceException, and an index outside the
            // list throws ArgumentOutOfRangeException.
            get { return (Traces)[(int)key]; }
        }

        /// <summary>
        /// The event is fired whenever there is call in for ActiveTraceNum set by public.
        /// </summary>
        public event System.EventHandler ActiveTraceChangeEvent
        {
            // Handlers receive a ThreeParamEventArgs carrying the new active trace number, the
            // channel and the application.
            add { traceActiveEvent += value; }
            remove { traceActiveEvent -= value; }
        }

        /// <summary>
        /// The event is fired whenever NumberOfDisplayTrace is set.
        /// </summary>
        public event System.EventHandler NumberOfTraceEvent
        {
            // Handlers receive a ThreeParamEventArgs carrying the new display count, the channel
            // and the application.
            add { traceNumberEvent += value; }
            remove { traceNumberEvent -= value; }
        }

        /// <summary>
        /// Active trace number among different traces. 
        /// </summary>
        /// <para>Range is the [TR1,TR12]</para>
        public ObneTec.MTEnum.TraceEnum ActiveTraceNum
        {
            // Returns the field without checking that the trace at that index is displayed.
            get { return activeTraceNum; }
            // The finally block runs even when validation throws. It then re-applies the previous
            // value (or whatever the validator wrote through ref), raises the event, and the
            // original exception continues.
            set
            {
                // Starts as the current value, so a validator that throws before writing leaves
                // the active trace unchanged.
                ObneTec.MTEnum.TraceEnum tempActiveTrace = activeTraceNum; //Save for exception case
                try
                {
                    // Validate writes the accepted value through ref. The rest of the setter works
                    // only from tempActiveTrace, never from value.
                    ActiveTraceNumValidator.Validate(value, ref tempActiveTrace);
                }
                catch (ObneTec.VNAException.VNAArgumentException vaex)
                {
                    // Rethrown after the finally block has already run.
                    throw vaex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    try
                    {
                        ((Trace)Traces[(int)activeTraceNum]).IsActive = false;

                        // A candidate trace that is not displayed is replaced by the last
                        // displayed trace. For example, with a count of 4 and candidate index 6,
                        // the active trace becomes index 3. With a count of 0 the fallback index
                        // is -1, which throws and is logged.
                        if (((Traces)[(int)tempActiveTrace]).IsDisplay)
                        {
                            activeTraceNum = tempActiveTrace;
                        }
                        else
                        {
                            // Casts the index of the last displayed trace back to TraceEnum.
                            activeTraceNum = (ObneTec.MTEnum.TraceEnum)(this.NumberOfDisplayTrace - 1);
                        }
                        ((Trace)Traces[(int)activeTraceNum]).IsActive = true;

                        // Raised on every assignment, including when the value is unchanged or
                        // when validation threw.
                        if (traceActiveEvent != null)
                        {
                            traceActiveEvent(this, new ObneTec.ThreeParamEventArgs<ObneTec.MTEnum.TraceEnum>(activeTraceNum,
                                ChanNum, AppName));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while moving the flags or running handlers are logged and
                        // rethrown. Any validation exception in flight is replaced by this one.
                        MtELWrapper.WriteErrorToEventLog("Error occur around setting ActiveTraceNum", ex);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Active trace object refered by trace collection.
        /// </summary>
        public ITrace ActiveTrace
        {
            // Throws ArgumentOutOfRangeException if the active number lies outside the list, for
            // example after Traces has been replaced with a shorter list.
            get { return (Traces)[(int)activeTraceNum]; }
        }


        /// <summary>
        /// Enumerator for traces collection.
        /// </summary>
        public IEnumerator<ITrace> GetEnumerator()
        {
            // Returns the live list enumerator, so adding or removing traces while enumerating
            // throws InvalidOperationException.
            return Traces.GetEnumerator();
        }

        /// <summary>
        /// Number of Display traces for specific model.
        /// Traces at or beyond this number are not displayed.
        /// </summary>
        public int NumberOfDisplayTrace
        {
            // Returns the field, which InitializeFromClone may have set without updating any
            // IsDisplay flag.
            get { return numberOfDisplayTrace; }
            set
            {
                // dispTrace starts at the current count, so if Validate throws before assigning
                // it, the finally block re-applies the current count and the exception still
                // propagates.
                int dispTrace = numberOfDisplayTrace; //Save for exception case
                try
                {
                    // Uses the field directly. Validate writes the accepted count into dispTrace.
                    numberOfTraceValidator.Validate(value, ref dispTrace);
                }
                catch (ObneTec.VNAException.VNAArgumentException vaex)
                {
                    // Rethrown only after the finally block has applied dispTrace.
                    throw vaex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    try
                    {
                        // The previous count is kept to decide below which trace becomes active.
                        int oldNumOfDispTr = numberOfDisplayTrace;
                        // Display follows TraceNum rather than list position. For example, with a
                        // count of 6, traces numbered 0 to 5 are shown and the rest are hidden.
                        numberOfDisplayTrace = dispTrace;
                        foreach (Trace t in Traces)
                        {
                            if ((int)t.TraceNum < numberOfDisplayTrace)
                            {
                                t.IsDisplay = true;
                            }
                            else
                            {
                                t.IsDisplay = false;
                            }
                        }
                        // Raised before the active trace is adjusted, so handlers see the new
                        // count while the active trace may still be the old one.
                        if (traceNumberEvent != null)
                        {
                            traceNumberEvent(this, new ObneTec.ThreeParamEventArgs<int>(numberOfDisplayTrace,
                                        ChanNum, AppName));
                        }

                        // The active-trace validator's upper bound is narrowed to the last
                        // displayed trace before ActiveTraceNum is assigned below, so that
                        // assignment is validated against the new range.
                        ActiveTraceNumValidator.ValidationSpec.Max = (ObneTec.MTEnum.TraceEnum)(numberOfDisplayTrace - 1);                       
                        
                        // When the count grows, the first newly shown trace becomes active: going
                        // from 4 to 6 makes index 4 active. When it shrinks past the active trace,
                        // the last shown trace becomes active: going from 8 to 3 with index 5
                        // active gives index 2. Otherwise the active trace is unchanged.
                        if (numberOfDisplayTrace > oldNumOfDispTr)
                        {
                            ActiveTraceNum = (ObneTec.MTEnum.TraceEnum)oldNumOfDispTr;
                        }
                        else if ((int)ActiveTraceNum > (numberOfDisplayTrace - 1))
                        {
                            ActiveTraceNum = (ObneTec.MTEnum.TraceEnum)(numberOfDisplayTrace - 1);
                        }                        
                        // The 2-port model raises the validator's ActionNeeded bits. The 4-port
                        // model also raises DSPSendMeasurementConfigAction. Any other model,
                        // including NIVNA_UNKNOWN, raises no flag.
                        if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_2PORT)
                        {
                            ActionClass.ActionFlag.SetOn(NumberOfTraceValidator.ValidationSpec.ActionNeeded);
                        }
                        else if (m_NIVNAModel == ObneTec.MTEnum.NIVNAModel.NIVNA_4PORT)
                        {
                            ActionClass.ActionFlag.SetOn(NumberOfTraceValidator.ValidationSpec.ActionNeeded | VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPSendMeasurementConfigAction);
                        }
                        // Called after any flags are raised and for every model, including one
                        // where no flag was set.
                        ActionClass.SettingChanges();                      
                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the update, including in the nested ActiveTraceNum
                        // assignment, is logged and rethrown.
                        MtELWrapper.WriteErrorToEventLog("Error occur around NumberOfDisplayTrace.", ex);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Setting Next Trace Active
        /// </summary>
        public void NextTraceActive()
        {
            // Steps forward within the displayed traces and wraps to TR1 after the last one. With
            // a count of 4, index 1 goes to 2 and index 3 goes to TR1. Exceptions from the setter
            // propagate.
            if ((int)activeTraceNum < (this.NumberOfDisplayTrace - 1))
            {
                // Reads the property getter, which returns the same field tested above.
                this.ActiveTraceNum = (ObneTec.MTEnum.TraceEnum)((int)this.ActiveTraceNum + 1);
            }
            else
            {
                this.ActiveTraceNum = ObneTec.MTEnum.TraceEnum.TR1;
            }
        }

        /// <summary>
        /// Setting Previous Trace Active
        /// </summary>
        public void PrevTraceActive()
        {
            // Unlike NextTraceActive, any exception from the setter is logged and swallowed, so
            // the caller never sees a failed move.
            try
            {
                // At index 0 it wraps to the last displayed trace. With a count of 4 that is index
                // 3. Any other index steps back by one.
                if ((int)activeTraceNum > 0)
                {
                    this.ActiveTraceNum = (ObneTec.MTEnum.TraceEnum)((int)this.ActiveTraceNum - 1);
                }
                else
                {
                    this.ActiveTraceNum = (ObneTec.MTEnum.TraceEnum)(this.NumberOfDisplayTrace - 1);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PrevTraceActive", ex);
            }
        }

        /// <summary>
        /// When this event fires, new value of TraceAnnotations for this trace collection
        /// can be obtained by getting the property of this object..
        /// </summary>
        public event System.EventHandler TraceAnnotationsEvent
        {
            // Handlers receive a ThreeParamEventArgs carrying the stored flag, the channel and the
            // application.
            add { traceAnnotationsEvent += value; }
            remove { traceAnnotationsEvent -= value; }
        }

        /// <summary>
        /// Common annotations for all traces.
        /// </summary>
        public bool TraceAnnotations
        {
            // Returns the stored flag. A trace's own DisplayAnnotation may differ if it was
            // changed directly on that trace.
            get { return traceAnnotations; }
            set
            {
                try
                {
                    // Stored first, so the event in the finally block reports the new value even
                    // if updating a trace fails.
                    traceAnnotations = value;
                    foreach (Trace t in Traces)
                    {
                        // Only traces whose flag differs are written, so traces that already match
                        // are left alone.
                        if (t.DisplayAnnotation != value)
                        {
                            t.DisplayAnnotation = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If one trace throws, the traces before it are updated and those after it are
                    // not. The event still fires before the exception leaves.
                    throw ex;
                }
                finally
                {
                    // Raised on every assignment, including when the value is unchanged.
                    if (traceAnnotationsEvent != null)
                    {
                        traceAnnotationsEvent(this, new ObneTec.ThreeParamEventArgs<bool>(traceAnnotations,
                            ChanNum, AppName));
                    }
                }
            }
        }

        public ActionClass.IIActionClass ActionClass
        {
            // Must be assigned before Allocate4PortParams, IsExternalPortsTestSetOn or the
            // display-count setter runs, since all three dereference it.
            get { return actionClass; }
            set { actionClass = value; }
        }

        #endregion Properties & Methods

        #region Interface Fucntions
        /// <summary>
        /// Applies one impedance to every trace and zeroes each reactive term, so no trace keeps a
        /// reactive part from before.
        /// </summary>
        internal void SetAllTracesImpedance(float impedance)
        {
            foreach (ITrace tempTrace in Traces)
            {
                tempTrace.TraceImpedance = impedance;
                tempTrace.TraceImpedanceReactiveTerm = 0.0f;
            }
        }

        bool IsExternalPortsTestSetOn
        {
           // Read through the action class's channel components on each call, so it reflects the
           // current configuration.
           get { return actionClass.ChannelComponents.SysControl.Configuration.IsExternalPortsTestSetOn;
            }
        }
        /// <summary>
        /// Requires the external-ports option. Otherwise it throws VNAArgumentException before any
        /// trace changes.
        /// </summary>
        public void SetDfltSingleEndedResponse()
        {
            try
            {
                if(!IsExternalPortsTestSetOn)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.BOTH_ILLEGAL_COMBINATION, "Not Allowed without FourPort Options.", "Not Allowed");

                }

                // Assigns fixed single-ended responses to traces 0 to 15, so the list must hold at
                // least 16 traces. With fewer, the traces before the missing index are already
                // changed when ArgumentOutOfRangeException is thrown, and that exception is not
                // caught here.
                Traces[0].SetResponse(ObneTec.MTEnum.ResponseEnum.S11);
                Traces[1].SetResponse(ObneTec.MTEnum.ResponseEnum.S12);
                Traces[2].SetResponse(ObneTec.MTEnum.ResponseEnum.S21);
                Traces[3].SetResponse(ObneTec.MTEnum.ResponseEnum.S22);
                Traces[4].SetResponse(ObneTec.MTEnum.ResponseEnum.S13);
                Traces[5].SetResponse(ObneTec.MTEnum.ResponseEnum.S14);
                Traces[6].SetResponse(ObneTec.MTEnum.ResponseEnum.S23);
                Traces[7].SetResponse(ObneTec.MTEnum.ResponseEnum.S24);
                Traces[8].SetResponse(ObneTec.MTEnum.ResponseEnum.S31);
                Traces[9].SetResponse(ObneTec.MTEnum.ResponseEnum.S32);
                Traces[10].SetResponse(ObneTec.MTEnum.ResponseEnum.S41);
                Traces[11].SetResponse(ObneTec.MTEnum.ResponseEnum.S42);
                Traces[12].SetResponse(ObneTec.MTEnum.ResponseEnum.S33);
                Traces[13].SetResponse(ObneTec.MTEnum.ResponseEnum.S34);
                Traces[14].SetResponse(ObneTec.MTEnum.ResponseEnum.S43);
                Traces[15].SetResponse(ObneTec.MTEnum.ResponseEnum.S44);
                               
            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Requires the external-ports option. It then gives traces 0 to 15 a mixed-mode type and
        /// switches them to the MixedMode response.
        /// </summary>
        public void SetDfltMixedModeWithTwoDiffPairResponse()
        {
            try
            {
                if (!IsExternalPortsTestSetOn)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.BOTH_ILLEGAL_COMBINATION, "Not Allowed without FourPort Options.", "Not Allowed");

                }

                // Types are assigned before any trace is switched, so each trace already has its
                // type when SetResponse runs.
                Traces[0].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDD11;
                Traces[1].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDD12;
                Traces[2].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDD21;
                Traces[3].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDD22;
                Traces[4].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC22;
                Traces[5].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC21;
                Traces[6].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC12;
                Traces[7].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC11;
                Traces[8].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC11;
                Traces[9].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC21;
                Traces[10].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC12;
                Traces[11].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC22;
                Traces[12].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCD11;
                Traces[13].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCD12;
                Traces[14].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCD21;
                Traces[15].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCD22;

                // Covers every trace in the list, so any trace beyond index 15 also switches to
                // MixedMode with whatever type it already had.
                foreach (ITrace t in Traces)
                {
                    t.SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                }                
            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }

       

        /// <summary>
        /// Same option check and two-step order as the two-pair variant, with a different set of
        /// sixteen types.
        /// </summary>
        public void SetDfltMixedModeWithOneDiffPairTwoSingletons()
        {
            try
            {
                if (!IsExternalPortsTestSetOn)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.BOTH_ILLEGAL_COMBINATION, "Not Allowed without FourPort Options.", "Not Allowed");

                }

                // Traces 0 to 15 must all exist. A shorter list throws partway, after the earlier
                // types are set.
                Traces[0].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSS1;
                Traces[1].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSS2;
                Traces[2].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSS3;
                Traces[3].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSS4;
                Traces[4].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSC2;
                Traces[5].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSC3;
                Traces[6].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSC4;
                Traces[7].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCS4;
                Traces[8].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCS3;
                Traces[9].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCS2;
                Traces[10].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC2;
                Traces[11].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC3;
                Traces[12].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC4;
                Traces[13].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDS2;
                Traces[14].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDS3;
                Traces[15].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDS4;                

                // As above, every trace in the list is switched to MixedMode, not only the first
                // sixteen.
                foreach (ITrace t in Traces)
                {
                    t.SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                }
            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same option check, but only traces 0 to 8 receive a type and are switched to MixedMode.
        /// Traces from index 9 on keep their current response.
        /// </summary>
        public void SetDfltMixedModeWithOneDiffPairOneSingletons()
        {
            try
            {
                if (!IsExternalPortsTestSetOn)
                {
                    throw new ObneTec.VNAException.VNAArgumentException(
                        ObneTec.VNAException.ExceptionEnum.BOTH_ILLEGAL_COMBINATION, "Not Allowed without FourPort Options.", "Not Allowed");

                }

                // All nine types are assigned before any SetResponse call below.
                Traces[0].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SSD1;
                Traces[1].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCS1;
                Traces[2].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCD1;
                Traces[3].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SCC1;
                Traces[4].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDS1;
                Traces[5].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC1;
                Traces[6].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDD1;
                Traces[7].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC2;
                Traces[8].MixedMode.ResponseType = ObneTec.MTEnum.MixedModeEnum.SDC2;

                // Each of the nine traces is switched individually rather than in a loop, which
                // leaves the remaining traces untouched.
                Traces[0].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[1].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[2].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[3].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[4].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[5].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[6].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[7].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);
                Traces[8].SetResponse(ObneTec.MTEnum.ResponseEnum.MixedMode);

            }
            catch (ObneTec.VNAException.VNAArgumentException ex)
            {
                throw ex;
            }
        }
        #endregion Interface Functions

    }
    #endregion TraceCollection Class
}
