/*
 * Holds a flat set of measurement and report settings behind the ObneTec.IGpibData properties:
 * flags, power values, header strings, a GPIB address, command and response strings,
 * parameter-type arrays and correction data. It also forwards window, trace, menu, reboot,
 * printing and state queries to whoever subscribes to its events. Most properties are plain field
 * accessors, but the isSPGCA and isSFGCA setters and the sub-mode setters keep those mode flags
 * mutually exclusive, and SkipPoints clamps its input. Defaults are written in three places: the
 * field initializers, the GpibData(true) constructor and DefaultSetup. Each raise method checks
 * its delegate for null, so with no subscriber the call does nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CenterSpace.NMath.Core;

namespace VallaLio
{
    namespace Impl
    {
        /// <summary>
        /// Because the class implements ISerializable, a formatter that honours it builds instances
        /// through the protected (SerializationInfo, StreamingContext) constructor and takes stored
        /// values from GetObjectData instead of reading the fields.
        /// </summary>
        [Serializable]
        internal class GpibData : ObneTec.IGpibData, System.Runtime.Serialization.ISerializable
        {
            #region local variables
            /// <summary>
            /// These initial values must agree with the GpibData(true) constructor and
            /// DefaultSetup, which assign the same defaults again; a default changed in only one of
            /// the three places makes a fresh object differ from a reset one.
            /// </summary>
            private bool includeisolation = false;
            private bool rpcexists = false;
            private bool enabledutid = false;
            private bool enabledutmodser = false;
            private bool enableopcomment = false;
            private bool enableopname = false;
            private bool islincalexist = false;
            private bool islincalon = false;
            private bool issfgca = false;
            private bool issfgct = false;
            private bool isspampmt = false;
            private bool isspgca = false;
            private bool isspgct = false;
            private bool printeesof = false;
            /// <summary>
            /// Power values start at 0 and are stored as given through their properties, with no
            /// range check and no check that powstart is below powstop.
            /// </summary>
            private float powstart = 0;
            private float powstop = 0;
            private float psppow = 0;
            private bool spuravoidanceon = false;
            private bool allowdiscretefill = false;
            private bool ismaximized = false;
            private bool ismaximizedwindow = false;

            /// <summary>
            /// Stored as given by GpibAddress; no range is enforced on the address.
            /// </summary>
            private int gpibaddress = 0;
            /// <summary>
            /// Left unassigned by the field initializers and the parameterless constructor;
            /// GpibData(true) and DefaultSetup set it to FComplexOne.
            /// </summary>
            private FloatComplex coeffactive;
            /// <summary>
            /// The complex value 1 + 0i, used only as the default for coeffactive.
            /// </summary>
            private FloatComplex FComplexOne = new FloatComplex(1F, 0F);
            private bool gccorrectionisok = false;
            /// <summary>
            /// Stored as given by closestIndex, with no bounds check against any list.
            /// </summary>
            private int closestindex = 0;
            private bool isflatcalexist = false;
            private bool ismfgct = false;
            private bool isamkr = false;
            private bool isflatcalexist1 = false;
            private bool isflatcalexist2 = false;
            private bool issm6449 = false;

            /// <summary>
            /// The delegate fields behind the custom events are kept out of serialized state and
            /// start null, meaning no subscribers; every raise method tests for null before
            /// invoking.
            /// </summary>
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> maximizewindow = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> reboot = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<int>> fpkmenu = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> tracemax = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> gettracemax = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> getwindowmax = null;
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> getSM6449 = null;

            /// <summary>
            /// Each event uses explicit add and remove accessors marked Synchronized, which for
            /// instance methods locks on this object, so subscriptions to all eight events are
            /// serialized against one another and against any other code that locks this instance.
            /// </summary>
            public event EventHandler<ObneTec.OneParamEventArg<bool>> WindowMaxMinStateChangeEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    // Delegate.Combine returns value alone when the field is still null and a new
                    // multicast delegate otherwise, so the cast back to the typed handler is
                    // needed and the field is replaced, not mutated.
                    this.maximizewindow = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.maximizewindow, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    // Delegate.Remove takes out the last matching occurrence of value; when
                    // nothing matches the list is unchanged, and when the last handler goes the
                    // field becomes null again.
                    this.maximizewindow = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.maximizewindow, value);
                }
            }
            /// <summary>
            /// Raised by setRebootOrShutdown with its bool argument as the payload.
            /// </summary>
            public event EventHandler<ObneTec.OneParamEventArg<bool>> AppShutDownRebootEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.reboot = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.reboot, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.reboot = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.reboot, value);
                }
            }
            /// <summary>
            /// The only event with an int payload; setFPKMenu passes its menu number through
            /// unchanged.
            /// </summary>
            public event EventHandler<ObneTec.OneParamEventArg<int>> AppSetFPKMenuEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.fpkmenu = (EventHandler<ObneTec.OneParamEventArg<int>>)System.Delegate.Combine(this.fpkmenu, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.fpkmenu = (EventHandler<ObneTec.OneParamEventArg<int>>)System.Delegate.Remove(this.fpkmenu, value);
                }
            }
            /// <summary>
            /// Raised by setTraceMax with the requested state.
            /// </summary>
            public event EventHandler<ObneTec.OneParamEventArg<bool>> AppSetTraceMaxEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.tracemax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.tracemax, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.tracemax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.tracemax, value);
                }
            }
            /// <summary>
            /// This and the two query events after it are raised with a fixed true payload, so the
            /// argument carries no request data.
            /// </summary>
            public event System.EventHandler<ObneTec.OneParamEventArg<bool>> AppGetTraceMaxStateEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.gettracemax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.gettracemax, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.gettracemax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.gettracemax, value);
                }
            }
            public event System.EventHandler<ObneTec.OneParamEventArg<bool>> AppGetWindowMaxStateEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.getwindowmax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.getwindowmax, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.getwindowmax = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.getwindowmax, value);
                }
            }
            /// <summary>
            /// Raised from the isSM6449 getter on every read, before the stored value is returned.
            /// </summary>
            public event System.EventHandler<ObneTec.OneParamEventArg<bool>> AppGetSM6449StateEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.getSM6449 = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.getSM6449, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.getSM6449 = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.getSM6449, value);
                }
            }

            /// <summary>
            /// Same pattern as the delegate fields above, declared apart from them; raised by
            /// PrintoutPrinterGraphics with a fixed true payload.
            /// </summary>
            [NonSerialized]
            private EventHandler<ObneTec.OneParamEventArg<bool>> printergraphics = null;

            public event System.EventHandler<ObneTec.OneParamEventArg<bool>> AppExecutePrinterGraphics
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add
                {
                    this.printergraphics = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Combine(this.printergraphics, value);
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove
                {
                    this.printergraphics = (EventHandler<ObneTec.OneParamEventArg<bool>>)System.Delegate.Remove(this.printergraphics, value);
                }
            }

            /// <summary>
            /// Plain instance fields holding 4 to 7; GpibData(true) and DefaultSetup copy them in
            /// the order S11, S12, S21, S22 into slots 0 to 3 of both parameter-type arrays.
            /// </summary>
            private int S11 = 4;
            private int S12 = 5;
            private int S21 = 6;
            private int S22 = 7;

            /// <summary>
            /// These flags start true, unlike every other bool field here, and GpibData(true) and
            /// DefaultSetup set them back to true.
            /// </summary>
            private bool mixdevices = true;
            private bool isnorms21 = true;
            private bool printdata = true;
            private bool printdate = true;
            private bool printheaders = true;
            private bool printmarkers = true;
            private bool rffactorycalon = true;

            //int values
            private int skippoints = 1;

                // strings
            private string datestr = " ";
            /// <summary>
            /// These string fields, like datestr above, default to a single space rather than an
            /// empty string, and both resets restore that single space.
            /// </summary>
            private string timestr = " ";
            private string dutidentity = " ";
            private string operatorname = " ";
            private string dutmodelserial = " ";
            private string operatorcomment = " ";

            /// <summary>
            /// The capacity of 16 only preallocates; the list starts with Count 0, and neither the
            /// constructors nor DefaultSetup add to it or clear it.
            /// </summary>
            private List<double> gcfreqdata = new List<double>(16);
            /// <summary>
            /// Created with four zero entries; only GpibData(true) and DefaultSetup fill them from
            /// S11 to S22, so an object from the parameterless constructor holds {0, 0, 0, 0} in
            /// both arrays.
            /// </summary>
            private int[] userparmtype = new int[4];
            private int[] userparmtype2 = new int[4];

            /// <summary>
            /// Stored as given by CommandString and ResponseString; this class itself neither sends
            /// nor parses them.
            /// </summary>
            private string commandstring = " ";
            private string responsestring = " ";

            /// <summary>
            /// Starts empty like gcfreqdata, and both resets leave it untouched.
            /// </summary>
            private List<FloatComplex> coeffet21 = new List<FloatComplex>(16);
            #endregion

            /// <summary>
            /// Applies only the field initializers, so coeffactive is unassigned and both
            /// parameter-type arrays stay all zero; GpibData(false) ends in the same state.
            /// </summary>
            public GpibData()
            { 
                
            }

            public GpibData(bool initflag)
            {
                // With initflag true the constructor writes the same defaults DefaultSetup writes,
                // and also sets isSM6449 false, which DefaultSetup leaves alone.
                if (initflag)
                {
                    this.includeisolation = false;
                    this.mixdevices = true;
                    this.rpcexists = false;
                    this.enabledutid = false;
                    this.enabledutmodser = false;
                    this.enableopcomment = false;
                    this.enableopname = false;
                    this.islincalexist = false;
                    this.islincalon = false;
                    this.isnorms21 = true;
                    this.issfgca = false;
                    this.issfgct = false;
                    this.isspampmt = false;
                    this.isspgca = false;
                    this.isspgct = false;

                    this.printdata = true;
                    this.printdate = true;
                    this.printeesof = false;
                    this.printheaders = true;
                    this.printmarkers = true;
                    this.rffactorycalon = true;
                    this.skippoints = 1;
                    this.powstart = 0;
                    this.powstop = (float)0.0;
                    this.psppow = 0f;
                    this.datestr = " ";
                    this.timestr = " ";
                    this.dutidentity = " ";
                    this.operatorname = " ";
                    this.dutmodelserial = " ";
                    this.operatorcomment = " ";
                    this.allowdiscretefill = false;
                    this.ismaximized = false;;
                    this.ismaximizedwindow = false;;
                    this.gpibaddress = 0;
                    this.commandstring = " ";
                    this.responsestring = " ";

                    // Result for both arrays: {4, 5, 6, 7}, taken from S11, S12, S21 and S22 in
                    // that order.
                    this.userparmtype[0] = this.S11;
                    this.userparmtype[1] = this.S12;
                    this.userparmtype[2] = this.S21;
                    this.userparmtype[3] = this.S22;

                    this.userparmtype2[0] = this.S11;
                    this.userparmtype2[1] = this.S12;
                    this.userparmtype2[2] = this.S21;
                    this.userparmtype2[3] = this.S22;
                    // Sets the field directly; DefaultSetup reaches the same value through the
                    // coeffActive property.
                    this.coeffactive = FComplexOne;
                    this.spuravoidanceon = false;;
                    this.gccorrectionisok = false;
                    this.closestindex = 0;
                    this.isflatcalexist = false;
                    this.ismfgct = false;
                    this.isamkr = false;
                    this.isflatcalexist1 = false;
                    this.isflatcalexist2 = false;
                    this.issm6449 = false;
                    // These fields are declared further down beside their properties; field
                    // initializers run before any constructor body, so the order of declaration
                    // does not matter here.
                    this.isflatcalon = false;
                    this.isflatcal1on = false;
                    this.isflatcal2on = false;
                    this.isctnsent = false;
                }
            }

            #region Boilerplate Serialization members
            protected GpibData(SerializationInfo info, StreamingContext context)
            {
            }

            private void deserializefile(SerializationInfo info, string basename, string extension)
            {
            }
            
            public void InitializeGpibDataFromClone(ObneTec.ISystemControl clone)
            {
            }

            public void GetObjectData(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
            }

            private void serializefile(SerializationInfo info, string basename, string extension)
            {
            }
            #endregion

            /// <summary>
            /// Called by Application control on a shutdown or exit request. makes sure everything that 
            /// was initialized gets reset
            /// </summary>
            public void DefaultSetup()
            {

                #region boolean Default settings
                // Writes defaults into the existing object directly through the fields, so the
                // exclusion rules in the mode-flag setters are bypassed; event subscriptions, the
                // gcFreqData and coeffET21 lists and isSM6449 keep whatever they held.
                this.includeisolation = false;
                this.mixdevices = true;
                this.rpcexists = false;
                this.enabledutid = false;
                this.enabledutmodser = false;
                this.enableopcomment = false;
                this.enableopname = false;
                this.islincalexist = false;
                this.islincalon = false;
                this.isnorms21 = true;
                this.issfgca = false;
                this.issfgct = false;
                this.isspgca = false;
                this.isspgct = false;
                this.isspampmt = false;
                this.printdata = true;
                this.printdate = true;
                this.printeesof = false;
                this.printheaders = true;
                this.printmarkers = true;
                this.rffactorycalon = true;
                #endregion

                #region Integer and Float Default Data
                // Written to the field, bypassing the SkipPoints clamp; 1 is within the clamp's
                // range anyway.
                this.skippoints = 1;
                this.powstart = 0;
                this.powstop = 0;
                this.psppow = 0;
                #endregion

                #region String Default Data
                this.datestr = " ";
                this.timestr = " ";
                this.dutidentity = " ";
                this.operatorname = " ";
                this.dutmodelserial = " ";
                this.operatorcomment = " ";
                #endregion

                // Writes into the arrays currently held, so an array handed in through
                // UserParmType or UserParmType2 is overwritten in place; a replacement array
                // shorter than four elements makes this throw IndexOutOfRangeException, and a null
                // one throws NullReferenceException.
                this.userparmtype[0] = this.S11;
                this.userparmtype[1] = this.S12;
                this.userparmtype[2] = this.S21;
                this.userparmtype[3] = this.S22;

                this.userparmtype2[0] = this.S11;
                this.userparmtype2[1] = this.S12;
                this.userparmtype2[2] = this.S21;
                this.userparmtype2[3] = this.S22;
                this.spuravoidanceon = false;
                this.allowdiscretefill = false;
                this.ismaximized = false;
                this.ismaximizedwindow = false;
                this.gpibaddress = 0;
             
                this.commandstring = " ";
                this.responsestring = " ";
                // Goes through the property, which only assigns the field, so the effect matches
                // the constructor's direct write.
                this.coeffActive = FComplexOne;
                this.gccorrectionisok = false;
                this.closestindex = 0;
                this.isflatcalexist = false;
                this.ismfgct = false;
                this.isamkr = false;
                this.isflatcalexist1 = false;
                this.isflatcalexist2 = false;
                this.isflatcalon = false;
                this.isflatcal1on = false;
                this.isflatcal2on = false;
                this.isctnsent = false;
            }

            #region AC_MT_Interface members
          
            /// <summary>
            /// Unless a comment says otherwise, the properties in this region store and return
            /// their field with no validation, no event and no link to other fields.
            /// </summary>
            public bool includeIsolation
            {
                get
                {
                    return this.includeisolation;
                }
                set
                {
                    this.includeisolation = value;
                }
            }
            public bool mixDevices
            {
                get
                {
                    return this.mixdevices;
                }
                set
                {
                    this.mixdevices = value;
                }
            }
            public bool rpcExists
            {
                get
                {
                    return this.rpcexists;
                }
                set
                {
                    this.rpcexists = value;
                }
            }
            /// <summary>
            /// String properties accept any value, including null, and a later reset overwrites it
            /// with a single space.
            /// </summary>
            public string DateStr
            {
                get
                {
                    return this.datestr;
                }
                set
                {
                    this.datestr = value;
                }
            }
            public string TimeStr
            {
                get
                {
                    return this.timestr;
                }
                set
                {
                    this.timestr = value;
                }
            }
            public string DutIdentity
            {
                get
                {
                    return this.dutidentity;
                }
                set
                {
                    this.dutidentity = value;
                }
            }
            public string OperatorName{
                get
                {
                    return this.operatorname;
                }
                set
                {
                    this.operatorname = value;
                }
            }
            public string DutModelSerial{
                get
                {
                    return this.dutmodelserial;
                }
                set
                {
                    this.dutmodelserial = value;
                }
            }
            
            public string OperatorComment{
                get
                {
                    return this.operatorcomment;
                }
                set
                {
                    this.operatorcomment = value;
                }
            }
            public bool EnableDutId{
                get
                {
                    return this.enabledutid;
                }
                set
                {
                    this.enabledutid = value;
                }
            }
            public bool EnableOpName{
                get
                {
                    return this.enableopname;
                }
                set
                {
                    this.enableopname = value;
                }
            }
            public bool EnableDutModSer{
                get
                {
                    return this.enabledutmodser;
                }
                set
                {
                    this.enabledutmodser = value;
                }
            }
            public bool EnableOpComment{
                get
                {
                    return this.enableopcomment;
                }
                set
                {
                    this.enableopcomment = value;
                }
            }
            public bool PrintHeaders{
                get
                {
                    return this.printheaders;
                }
                set
                {
                    this.printheaders = value;
                }
            }
            
            public bool PrintData{
                get
                {
                    return this.printdata;
                }
                set
                {
                    this.printdata = value;
                }
            }
            public bool PrintMarkers{
                get
                {
                    return this.printmarkers;
                }
                set
                {
                    this.printmarkers = value;
                }
            }
            public bool PrintDate{
                get
                {
                    return this.printdate;
                }
                set
                {
                    this.printdate = value;
                }
            }
            public bool PrintEESOF{
                get
                {
                    return this.printeesof;
                }
                set
                {
                    this.printeesof = value;
                }
            }
            public int GpibAddress{
                get
                {
                    return this.gpibaddress;
                }
                set
                {
                    this.gpibaddress = value;
                }
            }
            public string CommandString{
                get
                {
                    return this.commandstring;
                }
                set
                {
                    this.commandstring = value;
                }
            }
            public string ResponseString
            {
                get
                {
                    return this.responsestring;
                }
                set
                {
                    this.responsestring = value;
                }
            }

            /// <summary>
            /// Turning this on clears both isSFGCA and isSFGCT; turning it off changes only this
            /// field and leaves isspgct, isspampmt and ismfgct as they are.
            /// </summary>
            public bool isSPGCA
            {
                get
                {
                    return this.isspgca;
                }
                set
                {
                    this.isspgca = value;
                    // isSFGCA is cleared first through its setter, which does nothing more when
                    // given false; isSFGCT then accepts false whatever isSFGCA holds.
                    if (this.isspgca)
                    {
                        this.isSFGCA = false;
                        this.isSFGCT = false;
                    }
                }
            }
            /// <summary>
            /// One of the three sub-mode flags; its value can change only while isSPGCA is true,
            /// and setting it true clears isSPAMPMT and isMFGCT.
            /// </summary>
            public bool isSPGCT
            {
                get
                {
                    return this.isspgct;
                }
                set
                {
                    // While isSPGCA is false the assignment is silently dropped, whether true or
                    // false; for example, with isSPGCA false and isspgct false, isSPGCT = true
                    // leaves isspgct false.
                    if (this.isSPGCA)
                    {
                        this.isspgct = value;
                        // The peer setters are given false, which never enters their own clearing
                        // branch, so these calls do not recurse back here.
                        if (this.isspgct)
                        {
                            this.isSPAMPMT = false;
                            this.isMFGCT = false;
                        }
                    }
                }
            }
            /// <summary>
            /// Same rule as isSPGCT: ignored while isSPGCA is false, and setting it true clears the
            /// other two sub-modes.
            /// </summary>
            public bool isSPAMPMT
            {
                get
                {
                    return this.isspampmt;
                }
                set
                {
                    if (this.isSPGCA)
                    {
                        this.isspampmt = value;
                        if (this.isspampmt)
                        {
                            this.isSPGCT = false;
                            this.isMFGCT = false;
                        }
                    }
                }
            }
            /// <summary>
            /// Same gate and clearing as the other two sub-modes; after any accepted true, this
            /// flag is set and the other two sub-mode flags are false.
            /// </summary>
            public bool isMFGCT
            {
                get
                {
                    return this.ismfgct;
                }
                set
                {
                    if( this.isSPGCA)
                    {
                        this.ismfgct = value;
                        if (this.ismfgct)
                        {
                            this.isSPGCT = false;
                            this.isSPAMPMT = false;
                        }
                    }
                }
            }
            /// <summary>
            /// isSPGCA is cleared through its property. The three SP sub-mode fields are cleared
            /// directly, because their setters ignore changes while isSPGCA is false.
            /// </summary>
            public bool isSFGCA
            {
                get
                {
                    return this.issfgca;
                }
                set
                {
                    this.issfgca = value;
                    if (this.issfgca)
                    {
                        // Giving isSPGCA false only resets its field, so this setter is not called
                        // back.
                        this.isSPGCA = false;
                        this.isspgct = false;
                        this.isspampmt = false;
                        this.ismfgct = false;
                    }
                }
            }
            /// <summary>
            /// Accepts false at any time but true only while isSFGCA is true; for example, with
            /// isSFGCA false, isSFGCT = true leaves issfgct unchanged, while isSFGCT = false always
            /// stores false. Turning isSFGCA off does not clear issfgct.
            /// </summary>
            public bool isSFGCT
            {
                get
                {
                    return this.issfgct;
                }
                set
                {
                    if (!value || this.isSFGCA)
                    {
                        this.issfgct = value;
                    }
                }
            }
            /// <summary>
            /// Stored flag only; setTraceMax and GetTraceMaxState neither read nor write it.
            /// </summary>
            public bool isMaximized
            {
                get
                {
                    return this.ismaximized;
                }
                set
                {
                    this.ismaximized = value;
                }
            }

            /// <summary>
            /// Stored flag only; setwindowsMaxmin raises its event without updating it, so it holds
            /// whatever a caller last wrote.
            /// </summary>
            public bool isWindowMaximized
            {
                get
                {
                    return this.ismaximizedwindow;
                }
                set
                {
                    this.ismaximizedwindow = value;
                }
            }
            public bool isNormS21{
                get
                {
                    return this.isnorms21;
                }
                set
                {
                    this.isnorms21 = value;
                }
            }
            public bool AllowDiscreteFill{
                get
                {
                    return this.allowdiscretefill;
                }
                set
                {
                    this.allowdiscretefill = value;
                }
            }
            public bool isLincalExist{
                get
                {
                    return this.islincalexist;
                }
                set
                {
                    this.islincalexist = value;
                }
            }
            public bool isLincalOn{
                get
                {
                    return this.islincalon;
                }
                set
                {
                    this.islincalon = value;
                }
            }
            /// <summary>
            /// Clamps to a minimum of 1: setting 0 or -5 stores 1, setting 3 stores 3; there is no
            /// upper limit.
            /// </summary>
            public int SkipPoints{
                get
                {
                    return this.skippoints;
                }
                set
                {
                    if (value < 1)
                    {
                        value = 1;
                    }
                    this.skippoints = value;
                }
            }

            public float PowStart{
                get { return this.powstart; }
                set{ this.powstart = value; }
            }
            public float PowStop
            {
                get { return this.powstop; }
                set { this.powstop = value; }
            }
            public float PspPow
            {
                get { return this.psppow; }
                set { this.psppow = value; }
            }
            public bool RFFactoryCalOn
            {
                get { return this.rffactorycalon; }
                set { this.rffactorycalon = value; }
            }
            /// <summary>
            /// Returns the same list object held in the field, so callers that add to it change
            /// this object's data; the setter replaces the reference and accepts null.
            /// </summary>
            public List<double> gcFreqData
            {
                get { return this.gcfreqdata; }
                set { this.gcfreqdata = value; }
            }
            /// <summary>
            /// The getter hands out the array itself, so element writes by callers are seen here
            /// and are overwritten by DefaultSetup; the setter stores the given array as is, with
            /// no length check.
            /// </summary>
            public int[] UserParmType
            {
                get { return this.userparmtype; }
                set { this.userparmtype = value; }
            }
            public int[] UserParmType2{
                get { return this.userparmtype2; }
                set { this.userparmtype2 = value; }
            }
            public bool SpurAvoidanceOn
            {
                get
                {
                    return this.spuravoidanceon;
                }
                set
                {
                    this.spuravoidanceon = value;
                }
            }

            /// <summary>
            /// Shared the same way as gcFreqData: the held list is returned and replaced by
            /// reference.
            /// </summary>
            public List<FloatComplex> coeffET21
            {
                get { return this.coeffet21; }
                set { this.coeffet21 = value; }
            }

            public FloatComplex coeffActive
            {
                get { return this.coeffactive; }
                set { this.coeffactive = value; }
            }
            public bool gcCorrectionisOK
            {
                get { return this.gccorrectionisok; }
                set { this.gccorrectionisok = value; }
            }

            public int closestIndex
            {
                get { return this.closestindex; }
                set { this.closestindex = value; }
            }

            public bool isFlatCalExist
            {
                get { return this.isflatcalexist; }
                set { this.isflatcalexist = value; }
            }
            public bool isAMKR
            {
                get { return this.isamkr; }
                set { this.isamkr = value; }
            }

            public bool isFlatCalExist1
            {
                get { return this.isflatcalexist1; }
                set { this.isflatcalexist1 = value; }
            }

            public bool isFlatCalExist2
            {
                get { return this.isflatcalexist2; }
                set { this.isflatcalexist2 = value; }
            }

            public bool isSM6449
            {
                get
                {
                    // Handlers run synchronously on the reading thread, so a handler that sets
                    // isSM6449 during the call changes the value this read returns.
                    if (this.getSM6449 != null)
                    {
                        this.getSM6449(this, new ObneTec.OneParamEventArg<bool>(true));
                    }
                    // Without subscribers this is just the stored value, which is false after
                    // GpibData(true).
                    return this.issm6449;
                }
                set
                {
                    this.issm6449 = value;
                }
            }

            /// <summary>
            /// These four flags are declared here beside their properties; they start false, and
            /// both resets set them false again.
            /// </summary>
            private bool isflatcalon = false;
            public bool isFlatCalOn
            {
                get { return this.isflatcalon; }
                set { this.isflatcalon = value; }
            }
            private bool isflatcal1on = false;
            public bool isFlatCal1On
            {
                get { return this.isflatcal1on; }
                set { this.isflatcal1on = value; }
            }
            private bool isflatcal2on = false;
            public bool isFlatCal2On
            {
                get { return this.isflatcal2on; }
                set { this.isflatcal2on = value; }
            }
            private bool isctnsent = false;
            public bool isCtnSent
            {
                get { return this.isctnsent; }
                set { this.isctnsent = value; }
            }

            //these need to go through Application Control so the Window is resized
            public void setwindowsMaxmin(bool maxminstate)
            {
                // Raises WindowMaxMinStateChangeEvent with the requested state; isWindowMaximized
                // and isMaximized on this object are not updated here.
                if (this.maximizewindow != null)
                {
                    this.maximizewindow(this, new ObneTec.OneParamEventArg<bool>(maxminstate));
                }
            }
            
            public void GetWindowMaxState()
            {
                if (this.getwindowmax != null)
                {
                    // Returns nothing itself; any state a subscriber determines has to be passed
                    // back by the handler some other way.
                    this.getwindowmax(this, new ObneTec.OneParamEventArg<bool>(true));
                }
            }
            

            /// <summary>
            /// Passes doReboot through unchanged; with no subscriber nothing happens, so the call
            /// alone neither reboots nor shuts down.
            /// </summary>
            public void setRebootOrShutdown(bool doReboot)
            {
                if (this.reboot != null)
                {
                    this.reboot(this, new ObneTec.OneParamEventArg<bool>(doReboot));
                }
            }

            //All these are set and then the Application Control either gets the val or uses it directly as a trigger
            public void setFPKMenu(int fpknumber)
            {
                // fpknumber is passed through without a range check.
                if (this.fpkmenu != null)
                {
                    this.fpkmenu(this, new ObneTec.OneParamEventArg<int>(fpknumber));
                }
            }

            /// <summary>
            /// Raises AppSetTraceMaxEvent and changes no field of this object.
            /// </summary>
            public void setTraceMax(bool maxstate)
            {
                if (this.tracemax != null)
                {
                    this.tracemax(this, new ObneTec.OneParamEventArg<bool>(maxstate));
                }
            }
            //this asks the AC for a boolean value associated with the trace max flat
            public void GetTraceMaxState()
            {
                // Like GetWindowMaxState, this returns nothing and sends a fixed true.
                if (this.gettracemax != null)
                {
                    this.gettracemax(this, new ObneTec.OneParamEventArg<bool>(true));
                }
            }

            /// <summary>
            /// Raises AppExecutePrinterGraphics with a fixed true; the Print flags on this object
            /// are not read here.
            /// </summary>
            public void PrintoutPrinterGraphics()
            {
                if (this.printergraphics != null)
                {
                    this.printergraphics(this, new ObneTec.OneParamEventArg<bool>(true));
                }
            }

            #endregion
        }
    }}
