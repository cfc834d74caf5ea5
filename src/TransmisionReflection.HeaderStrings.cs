#region NameSpaces
using System;
using System.Collections.Generic;                               // for List<> collections
using System.Runtime.Serialization;                             // for deserialization and serialization
using System.Runtime.Serialization.Formatters.Soap;             // for SOAP serialization and deserialization
using System.Windows.Forms;
using CenterSpace.NMath.Core;
using ObneTec;
#endregion
namespace VallaLio.Impl
{ //vallalio.impl
    #region ITransmissionReflection Class
    /// <summary>
    /// Transmission/reflection measurement application: builds the strings used
    /// when writing out measurement data and keeps the display buffers up to date.
    /// </summary>
    internal partial class TransmisionReflection : ApplicationBase, ITransmissionReflection
    {
        /// <summary>Local member for naming Mixed Mode params</summary>
        private string GetMixModeParam(MTEnum.MixedModeEnum responseType)
        {
            // This default is returned for any enum value not matched below, so callers can get
            // this two-word label instead of a token.
            string retString = "Mixed Mode";

            switch (responseType)
            {
                // Each listed member maps to a five-character token built from its name without
                // the leading "M_". The SD1/SD2/SC1/SC2 groups cover every pairing with C1, C2, D1
                // and D2.
                case MTEnum.MixedModeEnum.M_SD1C1: // SDiC1
                    retString = "SD1C1";
                    break;
                case MTEnum.MixedModeEnum.M_SD1C2: // SDiC2
                    retString = "SD1C2";
                    break;
                case MTEnum.MixedModeEnum.M_SD1D1: // SDiD1
                    retString = "SD1D1";
                    break;
                case MTEnum.MixedModeEnum.M_SD1D2: // SDiD2
                    retString = "SD1D2";
                    break;
                case MTEnum.MixedModeEnum.M_SD2C1: // SD2C1
                    retString = "SD2C1";
                    break;
                case MTEnum.MixedModeEnum.M_SD2C2:  // SD2C2
                    retString = "SD2C2";
                    break;
                case MTEnum.MixedModeEnum.M_SD2D1: // SD2D1
                    retString = "SD2D1";
                    break;
                case MTEnum.MixedModeEnum.M_SD2D2:  // SD2D2
                    retString = "SD2D2";
                    break;
                case MTEnum.MixedModeEnum.M_SC1C1: // SCiC1
                    retString = "SC1C1";
                    break;
                case MTEnum.MixedModeEnum.M_SC1C2: // SCiC2
                    retString = "SC1C2";
                    break;
                case MTEnum.MixedModeEnum.M_SC1D1: // SCiD1
                    retString = "SC1D1";
                    break;
                case MTEnum.MixedModeEnum.M_SC1D2: // SCiD2
                    retString = "SC1D2";
                    break;
                case MTEnum.MixedModeEnum.M_SC2C1: // SC2C1
                    retString = "SC2C1";
                    break;
                case MTEnum.MixedModeEnum.M_SC2C2:  // SC2C2
                    retString = "SC2C2";
                    break;
                case MTEnum.MixedModeEnum.M_SC2D1: // SC2D1
                    retString = "SC2D1";
                    break;
                case MTEnum.MixedModeEnum.M_SC2D2:  // SC2D2
                    retString = "SC2D2";
                    break;
                // Members that differ only by a trailing "2" fall through to one shared token.
                // Later, M_SCCM also yields "SCC", so the written token alone does not show which
                // of these members produced it.
                case MTEnum.MixedModeEnum.M_SCC: // S21/R
                case MTEnum.MixedModeEnum.M_SCC2:
                    retString = "SCC";
                    break;
                case MTEnum.MixedModeEnum.M_SCD: // S21/B
                case MTEnum.MixedModeEnum.M_SCD2:
                    retString = "SCD";
                    break;
                case MTEnum.MixedModeEnum.M_SCX: // S21/Rc
                    retString = "SCX";
                    break;
                case MTEnum.MixedModeEnum.M_SDC: // S12/R
                case MTEnum.MixedModeEnum.M_SDC2:
                    retString = "SDC";
                    break;
                case MTEnum.MixedModeEnum.M_SDD: // S12/B
                case MTEnum.MixedModeEnum.M_SDD2:
                    retString = "SDD";
                    break;
                case MTEnum.MixedModeEnum.M_SDX: // S12/Rd
                    retString = "SDX";
                    break;
                case MTEnum.MixedModeEnum.M_SXC: // S11/R         
                    retString = "SXC";
                    break;
                case MTEnum.MixedModeEnum.M_SXD: // S11/B         
                    retString = "SXD";
                    break;
                case MTEnum.MixedModeEnum.M_SXX: // S11/Ra        
                    retString = "SXX";
                    break;
                // The members ending in "M" reuse the same three-letter tokens as their
                // counterparts above, for example M_SCDM and M_SCD both give "SCD". The "Y" forms
                // appear only in this group.
                case MTEnum.MixedModeEnum.M_SCCM:// A1/R1 
                    retString = "SCC";
                    break;
                case MTEnum.MixedModeEnum.M_SCDM:// A1/B1
                    retString = "SCD";
                    break;
                case MTEnum.MixedModeEnum.M_SCXM: // A1/Ra1
                    retString = "SCX";
                    break;
                case MTEnum.MixedModeEnum.M_SCYM: // A1/Rb1
                    retString = "SCY";
                    break;
                case MTEnum.MixedModeEnum.M_SDCM: // A2/R2
                    retString = "SDC";
                    break;
                case MTEnum.MixedModeEnum.M_SDDM: // A2/B2
                    retString = "SDD";
                    break;
                case MTEnum.MixedModeEnum.M_SDXM: // A2/Ra2
                    retString = "SDX";
                    break;
                case MTEnum.MixedModeEnum.M_SDYM: // A2/Rb2
                    retString = "SDY";
                    break;
                // These X and Y members have no trailing notes, but their tokens follow the same
                // pattern: drop the "M_" prefix and the final "M".
                case MTEnum.MixedModeEnum.M_SXDM:
                    retString = "SXD";
                    break;
                case MTEnum.MixedModeEnum.M_SXXM:
                    retString = "SXX";
                    break;
                case MTEnum.MixedModeEnum.M_SXCM:
                    retString = "SXC";
                    break;
                case MTEnum.MixedModeEnum.M_SXYM:
                    retString = "SXY";
                    break;
                case MTEnum.MixedModeEnum.M_SYCM:
                    retString = "SYC";
                    break;
                case MTEnum.MixedModeEnum.M_SYDM:
                    retString = "SYD";
                    break;
                case MTEnum.MixedModeEnum.M_SYXM:
                    retString = "SYX";
                    break;
                case MTEnum.MixedModeEnum.M_SYYM:
                    retString = "SYY";
                    break;
            } // switch
            // Each matched case overwrites the default exactly once, so the result is either one
            // token or "Mixed Mode".
            return retString;
        } // GetMixModeParam

        #region AutoDriver Methods for WriteSdata
        /// <summary>
        /// Build parameter string for Root S Data
        /// </summary>
        /// <param name="irp">irp type IResponse</param>
        /// <returns></returns>
        /// <example>S11</example>
        public string buildparameter(IResponse irp)
        {//S-data
            // Any ParamName not handled below, other than RATIO and USER_DEFINED, leaves this
            // empty string as the result.
            string partype = "";

            // S11 to S44 map directly to their names. RATIO is built as "numerator/denominator"
            // from two more switches. USER_DEFINED returns the response's own label.
            switch (irp.ParamName)
            {
                case MTEnum.ResponseEnum.S11:
                    partype = "S11";
                    break;
                case MTEnum.ResponseEnum.S12:
                    partype = "S12";
                    break;
                case MTEnum.ResponseEnum.S21:
                    partype = "S21";
                    break;
                case MTEnum.ResponseEnum.S22:
                    partype = "S22";
                    break;
                case MTEnum.ResponseEnum.S13:
                    partype = "S13";
                    break;
                case MTEnum.ResponseEnum.S23:
                    partype = "S23";
                    break;
                case MTEnum.ResponseEnum.S31:
                    partype = "S31";
                    break;
                case MTEnum.ResponseEnum.S32:
                    partype = "S32";
                    break;
                case MTEnum.ResponseEnum.S33:
                    partype = "S33";
                    break;
                case MTEnum.ResponseEnum.S14:
                    partype = "S14";
                    break;
                case MTEnum.ResponseEnum.S24:
                    partype = "S24";
                    break;
                case MTEnum.ResponseEnum.S34:
                    partype = "S34";
                    break;
                case MTEnum.ResponseEnum.S41:
                    partype = "S41";
                    break;
                case MTEnum.ResponseEnum.S42:
                    partype = "S42";
                    break;
                case MTEnum.ResponseEnum.S43:
                    partype = "S43";
                    break;
                case MTEnum.ResponseEnum.S44:
                    partype = "S44";
                    break;
                case MTEnum.ResponseEnum.RATIO:
                    {
                        // The numerator's token is S_1 → "1" or A1..B4 → the same text. If the
                        // numerator is not one of these, partype stays empty and the result begins
                        // with the slash.
                        MTEnum.ParamDefEnum num = irp.Numerator;
                        switch (num)
                        {
                            case MTEnum.ParamDefEnum.A1:
                                partype = "A1";
                                break;
                            case MTEnum.ParamDefEnum.A2:
                                partype = "A2";
                                break;
                            case MTEnum.ParamDefEnum.A3:
                                partype = "A3";
                                break;
                            case MTEnum.ParamDefEnum.A4:
                                partype = "A4";
                                break;
                            case MTEnum.ParamDefEnum.B1:
                                partype = "B1";
                                break;
                            case MTEnum.ParamDefEnum.B2:
                                partype = "B2";
                                break;
                            case MTEnum.ParamDefEnum.B3:
                                partype = "B3";
                                break;
                            case MTEnum.ParamDefEnum.B4:
                                partype = "B4";
                                break;
                            case MTEnum.ParamDefEnum.S_1:
                                partype = "1";
                                break;
                        }
                        // The slash is always appended, so a RATIO result always contains "/". For
                        // example, numerator A1 and denominator B2 give "A1/B2", and S_1 over A1
                        // gives "1/A1". If neither value is recognized, the result is the lone
                        // "/".
                        partype = partype + "/";
                        switch (irp.Denominator)
                        {
                            case MTEnum.ParamDefEnum.A1:
                                partype = partype + "A1";
                                break;
                            case MTEnum.ParamDefEnum.A2:
                                partype = partype + "A2";
                                break;
                            case MTEnum.ParamDefEnum.A3:
                                partype = partype + "A3";
                                break;
                            case MTEnum.ParamDefEnum.A4:
                                partype = partype + "A4";
                                break;
                            case MTEnum.ParamDefEnum.B1:
                                partype = partype + "B1";
                                break;
                            case MTEnum.ParamDefEnum.B2:
                                partype = partype + "B2";
                                break;
                            case MTEnum.ParamDefEnum.B3:
                                partype = partype + "B3";
                                break;
                            case MTEnum.ParamDefEnum.B4:
                                partype = partype + "B4";
                                break;
                            case MTEnum.ParamDefEnum.S_1:
                                partype = partype + "1";
                                break;
                        }
                    }
                    break;
                case MTEnum.ResponseEnum.USER_DEFINED:
                    // The label is returned as it stands, with no formatting or check, so the
                    // caller gets whatever text Label holds.
                    partype = irp.Label;
                    break;
            } // switch (irp.ParamName)

            return partype;
        } // buildparameter

        /// <summary>
        /// Build port string.
        /// </summary>
        /// <param name="irp">irp type IResponse</param>
        /// <example> PORT1 </example>
        public string buildport(IResponse irp)
        {//S-data
            // The prefix is always kept. A DrivingPort outside E_1..E_4 returns the bare "PORT"
            // with no number.
            string port = "PORT";

            switch (irp.DrivingPort)
            {
                case MTEnum.PortNumberEnum.E_1:
                    port = port + "1";
                    break;
                case MTEnum.PortNumberEnum.E_2:
                    port = port + "2";
                    break;
                case MTEnum.PortNumberEnum.E_3:
                    port = port + "3";
                    break;
                case MTEnum.PortNumberEnum.E_4:
                    port = port + "4";
                    break;
            } // switch (irp.DrivingPort)

            return port;
        } // buildport
        

        /// <summary>
        /// Build Graph Type string for S-Data.
        /// </summary>
        /// <example> LOG MAG	  S11	        dB	S11(DB) </example>
        /// <example> LOG MAG, PHASE	  S21	        dB/ DEG	2(S21(DB), PHASE(S21), 2) </example>
        /// <param name="countstring">countstring</param>
        /// <param name="current">current</param>
        /// <param name="fill">fill</param>
        /// <param name="fstring">fstring</param>
        /// <param name="gtype">gtype</param>
        /// <param name="tracenum">tracenum</param>
        /// <param name="tabflag">tabflag</param>
        /// <param name="tabchar">tabchar</param>
        /// <returns>string</returns> 
        public string buildelementnames(string countstring, string current,
            string fill, //blank string
            string fstring,
            MTEnum.GraphTypeEnum gtype, //graph type    
            int tracenum,
            bool tabflag,
            string tabchar)
        {
            // graphdetails supplies the column names, pad widths and dither for this graph type.
            // Here it receives the trace number plus one, while buildtracedata passes 0 and reads
            // only formats, pads and dither.
            graphdetails gd = new graphdetails(gtype, (tracenum + 1));
            string firstName = gd.firstname;
            string secondName = gd.secondname;
            int firstpad = gd.firstpad;
            int secondpad = gd.secondpad;
            string localCount = countstring;

            // Fixed-width padding is applied only when tabs are not used. With tabflag true, the
            // names, count and stimulus go out raw and tabchar alone separates the columns.
            if (tabflag == false)
            {
                // Three leading spaces are added before padding. padright only appends spaces and
                // never truncates, so a name longer than firstpad widens its column instead of
                // being cut.
                firstName = this.padright(firstpad, "   " + firstName);
                secondName = this.padright(secondpad, "   " + secondName);

                // The count column is padded to 4 characters. An empty count becomes two spaces so
                // the stimulus column still has a lead-in.
                if (countstring != "")
                {
                    localCount = this.padright(4, countstring);
                }
                else
                {
                    localCount = "  ";
                }

                // The stimulus text is sized by padsize to 14 and then prefixed with the caller's
                // fill. In this method only the header adds fill, because buildtracedata sizes
                // fstring without it.
                fstring = fill + padsize(14, fstring);
            }

            // INPHASE and QUAD first rewrite firstName and then jump with goto into DUAL_TRACE's
            // return, so all three share one line layout. SINGLE_TRACE and any unlisted dither
            // return current with nothing appended.
            switch (gd.dither)
            {
                case MTEnum.GraphDither.INPHASE:
                    // An in-phase header shows only the second name. This matches buildtracedata,
                    // which formats an in-phase value with the second format and pad.
                    firstName = secondName;
                    goto case MTEnum.GraphDither.DUAL_TRACE;

                case MTEnum.GraphDither.QUAD:
                    // A quad header gets two name columns separated by tabchar, matching the two
                    // value columns that buildtracedata writes for QUAD.
                    firstName = firstName + tabchar + secondName;
                    goto case MTEnum.GraphDither.DUAL_TRACE;


                case MTEnum.GraphDither.SINGLE_TRACE:
                default:
                    return current;

                case MTEnum.GraphDither.DUAL_TRACE:
                    // Columns are appended in this order: count, tab, stimulus, tab, names. For
                    // example, with tabflag true, tabchar "\t", current "", count "1", fstring
                    // "FREQ" and a first name N, the result is "1\tFREQ\tN".
                    return (current + localCount + tabchar + fstring + tabchar + firstName);
            } // switch
        } // buildelementnames
        #endregion

        #region building strings
        /// <summary>
        /// Build Trace data string.
        /// </summary>
        /// <param name="countstring">countstring</param>
        /// <param name="current">current</param>
        /// <param name="fstring">fstring</param>
        /// <param name="gt">gt</param>param
        /// <param name="real">real</param>param
        /// <param name="imag">imag</param>param
        /// <param name="tabflag">tabflag</param>
        /// <param name="tabchar">tabchar</param>
        /// <returns>string</returns>        
        public string buildtracedata(string countstring, //current point count
            string current, //current string
            string fstring, //frequency, stimulus, or power string
            MTEnum.GraphTypeEnum gt, //graph type
            float real,
            float imag,
            bool tabflag,
            string tabchar)
        {//current (dB,Smith, Lin, or other)
            // The second argument is 0 here because only the formats, pad widths and dither are
            // read, not the column names.
            graphdetails gd = new graphdetails(gt, 0);
            string firstformat = gd.firstformat;
            string secondformat = gd.secondformat;
            int firstpad = gd.firstpad;
            int secondpad = gd.secondpad;
            string sFirst = "";
            string sSecond = "";
            string localCount = countstring;

            // Without tabs, the data line pads the count to 6 characters, while the header pads it
            // to 4. The stimulus is sized by padsize to 14 with no fill prefix.
            if (tabflag == false)
            {
                if (countstring != "")
                {
                    localCount = this.padright(6, countstring);
                }
                else
                {
                    localCount = "  ";
                }

                fstring = padsize(14, fstring);
            }

            switch (gd.dither)
            {
                case MTEnum.GraphDither.DUAL_TRACE:
                    // A dual-trace line writes only the real part, using the first format, and
                    // imag is ignored.
                    sFirst = string.Format(firstformat, real);
                    if (!tabflag) { sFirst = padsize(firstpad, sFirst); }
                    break;
                case MTEnum.GraphDither.INPHASE:
                    // In-phase output writes the one value of a second-column format (phase, group
                    // delay, imaginary), which the readout gives as its upper (real-list) value,
                    // with the second format, matching the header, which shows only the second name.
                    sFirst = string.Format(secondformat, real);
                    if (!tabflag)
                    {
                        // The value is padded to the second column's width because it was
                        // formatted with the second format.
                        sFirst = padsize(secondpad, sFirst);
                    }
                    break;
                case MTEnum.GraphDither.QUAD:
                    // A quad line writes real with the first format and imag with the second. Each
                    // is padded to its own width when tabs are off, then joined with tabchar, so
                    // the line holds two value columns after the stimulus.
                    sFirst = string.Format(firstformat, real);
                    sSecond = string.Format(secondformat, imag);
                    if (!tabflag)
                    {
                        sFirst = padsize(firstpad, sFirst);
                        sSecond = padsize(secondpad, sSecond);
                    }
                    sFirst = sFirst + tabchar + sSecond;
                    break;

                default:
                    // SINGLE_TRACE and unknown dithers return current unchanged. A caller that
                    // builds its output point by point therefore gets no data for such a trace,
                    // which mirrors the header method.
                    return current;
            } // switch (gd.dither)

            // The layout matches buildelementnames: count, tab, stimulus, tab, value column(s).
            // This keeps header and data columns aligned when tabs are used.
            return current + localCount + tabchar + fstring + tabchar + sFirst;
        } // buildtracedata

        /// <summary>
        /// Filter Trace Number.   
        /// </summary>
        /// <param name="tracenumber">int</param>        
        /// <returns> int</returns>
        public int FilterTraceNumber(int tracenumber)
        {
            ITraceCollection titr = TraceCollection;
            // A result of -1 means nothing should be written: either the requested trace is not
            // displayed, or, for 17, none of the first four traces is.
            int localTrace = -1;

            // 0 selects the active trace. Its index is returned as ActiveTraceNum's integer value,
            // with no display check.
            if (tracenumber == 0)
            {
                localTrace = (int)titr.ActiveTraceNum;
            }
            else if (tracenumber == 17)
            {
                // 17 stands for all traces, but only indices 0 to 3 are scanned. done is cleared
                // at the first displayed trace, which ends the loop. The post-increment reads
                // index ictrace and then advances it.
                int ictrace = 0;
                bool done = true;

                while ((ictrace < 4) && done != false)
                {
                    if (titr[(MTEnum.TraceEnum)ictrace++].IsDisplay == true)
                    {
                        done = false;
                    }
                }

                // The method returns 17 itself rather than an index, so callers must resolve it to
                // a real trace. GetGraphDither does this by taking the first displayed trace of
                // the first four.
                if (done)
                {
                    localTrace = -1;
                }
                else
                {
                    localTrace = 17;
                }
            }
            else
            {
                // Other numbers are treated as 1-based, so 1 becomes index 0 and 4 becomes index
                // 3. A trace that is not displayed returns -1 instead of its index.
                localTrace = tracenumber - 1;
                if (titr[(MTEnum.TraceEnum)localTrace].IsDisplay == false)
                {
                    localTrace = -1;
                }
            }

            return localTrace;

        } // FilterTraceNumber

        /// <summary>
        /// Get graph dither using trace number.
        /// </summary>
        /// <param name="tracenum">int</param>        
        /// <returns>MTEnum.GraphDither</returns>
        public override MTEnum.GraphDither GetGraphDither(int tracenum)
        {
            ITraceCollection titr = TraceCollection;
            MTEnum.GraphDither ginflag = MTEnum.GraphDither.SINGLE_TRACE;

            // The caller's number is resolved first, so 0 (active), 17 (all) and 1-based numbers
            // all reach the graph-type lookup as an index, 17 or -1.
            int localTrace = FilterTraceNumber(tracenum);

            if (localTrace < 0)// don't write out if not defined or turned off
            {
                // SINGLE_TRACE makes buildelementnames and buildtracedata return their input
                // unchanged, so an undefined or hidden trace adds no columns.
                ginflag = MTEnum.GraphDither.SINGLE_TRACE;
            }
            else
            {
                if (localTrace == 17)
                {
                    // "All traces": use the first displayed trace of the first four.
                    localTrace = 0;
                    // This loop always ends inside the first four traces, because
                    // FilterTraceNumber returns 17 only after finding a displayed trace among
                    // indices 0 to 3.
                    while (titr[(MTEnum.TraceEnum)localTrace].IsDisplay == false)
                    {
                        localTrace++;
                    }
                }
                // The graph type comes from the resolved index, but graphdetails gets the caller's
                // original number plus one, not localTrace. This keeps the same argument
                // convention as buildelementnames.
                graphdetails gd = new graphdetails(titr[localTrace].GraphType, tracenum + 1);
                ginflag = gd.dither;
            }

            return (ginflag);

        } // GetGraphDither
        #endregion

        #region build string methods


        /// <summary>
        /// Builds out the channel string.
        /// </summary>
        /// <param name="channel"> channel </param>
        /// <returns> string </returns>
        public string buildchannel(MTEnum.ChannelEnum channel)
        {
            string channelstring;

            // C_1 to C_16 map to "CHANNEL.1" to "CHANNEL.16". Any other value, including channels
            // beyond 16, gives "NO.CHANNEL".
            switch (channel)
            {
                case MTEnum.ChannelEnum.C_1:
                    channelstring = "CHANNEL.1";
                    break;

                case MTEnum.ChannelEnum.C_2:
                    channelstring = "CHANNEL.2";
                    break;

                case MTEnum.ChannelEnum.C_3:
                    channelstring = "CHANNEL.3";
                    break;

                case MTEnum.ChannelEnum.C_4:
                    channelstring = "CHANNEL.4";
                    break;

                case MTEnum.ChannelEnum.C_5:
                    channelstring = "CHANNEL.5";
                    break;

                case MTEnum.ChannelEnum.C_6:
                    channelstring = "CHANNEL.6";
                    break;

                case MTEnum.ChannelEnum.C_7:
                    channelstring = "CHANNEL.7";
                    break;

                case MTEnum.ChannelEnum.C_8:
                    channelstring = "CHANNEL.8";
                    break;

                case MTEnum.ChannelEnum.C_9:
                    channelstring = "CHANNEL.9";
                    break;

                case MTEnum.ChannelEnum.C_10:
                    channelstring = "CHANNEL.10";
                    break;

                case MTEnum.ChannelEnum.C_11:
                    channelstring = "CHANNEL.11";
                    break;

                case MTEnum.ChannelEnum.C_12:
                    channelstring = "CHANNEL.12";
                    break;

                case MTEnum.ChannelEnum.C_13:
                    channelstring = "CHANNEL.13";
                    break;

                case MTEnum.ChannelEnum.C_14:
                    channelstring = "CHANNEL.14";
                    break;

                case MTEnum.ChannelEnum.C_15:
                    channelstring = "CHANNEL.15";
                    break;

                case MTEnum.ChannelEnum.C_16:
                    channelstring = "CHANNEL.16";
                    break;

                default:
                    channelstring = "NO.CHANNEL";
                    break;
            } // switch
            return channelstring;
        } // buildchannel


        /// <summary>
        /// Builds out the Application String.
        /// </summary>
        /// <param name="appl">  application</param>
        /// <returns> string.</returns>
        public string buildapp(MTEnum.ApplicationEnum appl)
        {
            string ap;

            // Each of the four listed applications gets a dotted token, and any other value gives
            // "NO.APPLICATION".
            switch (appl)
            {
                case MTEnum.ApplicationEnum.TRANSMISSION_REFLECTION:
                    ap = "TR.MEASUREMENT";
                    break;

                case MTEnum.ApplicationEnum.HARMONIC:
                    ap = "HARMONIC.MEASUREMENT";
                    break;

                case MTEnum.ApplicationEnum.IMD:
                    // This token ends with a space, so any exact match on the written text must
                    // include it.
                    ap = "IMD.MEASUREMENT ";
                    break;

                case MTEnum.ApplicationEnum.GROUP_DELAY:
                    ap = "GROUP.DELAY.MEASUREMENT";
                    break;

                default:
                    ap = "NO.APPLICATION";
                    break;
            } // switch
            return ap;
        } // buildapp


        /// <summary>
        /// Builds out Averaging Type string.
        /// </summary>
        /// <param name="iavtype">IAveragingType</param>
        /// <returns>string</returns>
        public string buildaveragingtype(MTEnum.AveragingTypeEnum iavtype)
        {
            string av;

            // Only the two averaging types are named. Any other value, such as no averaging, gives
            // "NO.AVERAGING.TYPE".
            switch (iavtype)
            {
                case MTEnum.AveragingTypeEnum.POINT_BY_POINT:  //Point by point
                    av = "AVERAGING.TYPE.POINT-BY-POINT";
                    break;

                case MTEnum.AveragingTypeEnum.SWEEP_BY_SWEEP:  //Sweep by sweep
                    av = "AVERAGING.TYPE.SWEEP-BY-SWEEP";
                    break;

                default:
                    av = "NO.AVERAGING.TYPE";
                    break;
            } // switch
            return av;
        } // buildaveragingtype

        /// <summary>
        /// Builds out the calibration string.
        /// </summary>
        /// <param name="ct">MTEnum.CalType</param>
        /// <returns>string</returns>
        public string buildcaltype(MTEnum.CalType ct)
        {
            string ca;

            switch (ct)
            {
                // Both reflection members share one token, so the output does not tell them apart.
                case MTEnum.CalType.REFLECTION:	//Reflection.
                case MTEnum.CalType.REFLECTION_ONLY:
                    ca = "REFLECTION.ONLY";
                    break;
                case MTEnum.CalType.RESPONSE:	//Response
                    // The two response tokens use spaces between words, while every other
                    // calibration token uses dots.
                    ca = "RESPONSE ONE PORT";
                    break;
                case MTEnum.CalType.RESPONSE2P:	//Response two port
                    ca = "RESPONSE TWO PORT";
                    break;
                case MTEnum.CalType.REFLECTION_SHORT_OPEN_LOAD: //Reflection/short/open/load.
                    ca = "REFLECTION.BOTH.PORTS";
                    break;
                case MTEnum.CalType.ONE_PATH_2_PORT_FORWARD:	//One path two port (forward)
                    ca = "ONE.PATH.TWO.PORT.FORWARD";
                    break;
                case MTEnum.CalType.ONE_PATH_2_PORT_REVERSE:	//One path two port (reverse)
                    ca = "ONE.PATH.TWO.PORT.REVERSE";
                    break;
                case MTEnum.CalType.TRANSMISSION_FREQUENCY_RESPONSE_FORWARD:	//Transmission frequency response (forward)
                    ca = "TRANSMISSION.FREQUENCY.RESPONSE.FORWARD";
                    break;
                case MTEnum.CalType.TRANSMISSION_FREQUENCY_RESPONSE_REVERSE:	//Transmission frequency response (reverse)
                    ca = "TRANSMISSION.FREQUENCY.RESPONSE.REVERSE";
                    break;
                case MTEnum.CalType.TRANSMISSION_FREQUENCY_RESPONSE_BOTH:	//Transmission frequency response (both directions)
                    ca = "TRANSMISSION.FREQUENCY.RESPONSE.BOTH.PATHS";
                    break;
                case MTEnum.CalType.FULL12: //Full12
                    ca = "12.TERM.CAL";
                    break;
                case MTEnum.CalType.FULL24: //Full24
                    ca = "24.TERM.CAL";
                    break;
                case MTEnum.CalType.TWO_PATH_3_PORT:
                    ca = "TWO.PATH.THREE.PORT";
                    break;
                case MTEnum.CalType.FULL40: //Full40
                    ca = "40.TERM.CAL";
                    break;
                // A calibration type not listed, including any not named above, gives "NO.CAL".
                default:
                    ca = "NO.CAL";
                    break;
            } // switch
            return ca;
        } // buildcaltype

        /// <summary>
        /// Builds out the IFBW string.
        /// </summary>
        /// <param name="IFBW">MTEnum.IFBWEnum</param>
        /// <returns>string</returns>		
        public string buildifbw(MTEnum.IFBWEnum IFBW)
        {
            string i;

            // Bandwidths from 1 Hz to 700 kHz go in 1-3-5-7 steps per decade, plus 1 MHz. The
            // token is the value followed by HZ, KHZ or MHZ, and any other value gives "NO.IFBW".
            switch (IFBW)
            {
                case MTEnum.IFBWEnum.E_1HZ:
                    i = "1HZ";
                    break;

                case MTEnum.IFBWEnum.E_3HZ:
                    i = "3HZ";
                    break;

                case MTEnum.IFBWEnum.E_5HZ:
                    i = "5HZ";
                    break;

                case MTEnum.IFBWEnum.E_7HZ:
                    i = "7HZ";
                    break;

                case MTEnum.IFBWEnum.E_10HZ:
                    i = "10HZ";
                    break;

                case MTEnum.IFBWEnum.E_30HZ:
                    i = "30HZ";
                    break;

                case MTEnum.IFBWEnum.E_50HZ:
                    i = "50HZ";
                    break;

                case MTEnum.IFBWEnum.E_70HZ:
                    i = "70HZ";
                    break;

                case MTEnum.IFBWEnum.E_100HZ:
                    i = "100HZ";
                    break;

                case MTEnum.IFBWEnum.E_300HZ:
                    i = "300HZ";
                    break;

                case MTEnum.IFBWEnum.E_500HZ:
                    i = "500HZ";
                    break;

                case MTEnum.IFBWEnum.E_700HZ:
                    i = "700HZ";
                    break;

                case MTEnum.IFBWEnum.E_1KHZ:
                    i = "1KHZ";
                    break;

                case MTEnum.IFBWEnum.E_3KHZ:
                    i = "3KHZ";
                    break;

                case MTEnum.IFBWEnum.E_5KHZ:
                    i = "5KHZ";
                    break;

                case MTEnum.IFBWEnum.E_7KHZ:
                    i = "7KHZ";
                    break;

                case MTEnum.IFBWEnum.E_10KHZ:
                    i = "10KHZ";
                    break;

                case MTEnum.IFBWEnum.E_30KHZ:
                    i = "30KHZ";
                    break;

                case MTEnum.IFBWEnum.E_50KHZ:
                    i = "50KHZ";
                    break;

                case MTEnum.IFBWEnum.E_70KHZ:
                    i = "70KHZ";
                    break;

                case MTEnum.IFBWEnum.E_100KHZ:
                    i = "100KHZ";
                    break;

                case MTEnum.IFBWEnum.E_300KHZ:
                    i = "300KHZ";
                    break;

                case MTEnum.IFBWEnum.E_500KHZ:
                    i = "500KHZ";
                    break;

                case MTEnum.IFBWEnum.E_700KHZ:
                    i = "700KHZ";
                    break;

                case MTEnum.IFBWEnum.E_1MHZ:
                    i = "1MHZ";
                    break;

                default:
                    i = "NO.IFBW";
                    break;
            } // switch
            return i;
        } // buildifbw

        /// <summary>
        /// Builds out the trace string.
        /// </summary>
        /// <param name="trcnum">MTEnum.TraceEnum</param>
        /// <returns>string</returns>
        public string buildtrace(MTEnum.TraceEnum trcnum)
        {
            string tr;

            // T_1 to T_16 map to "TRACE.1" to "TRACE.16", and any other value gives "NO.TRACE".
            switch (trcnum)
            {
                case MTEnum.TraceEnum.T_1:
                    tr = "TRACE.1";
                    break;

                case MTEnum.TraceEnum.T_2:
                    tr = "TRACE.2";
                    break;

                case MTEnum.TraceEnum.T_3:
                    tr = "TRACE.3";
                    break;

                case MTEnum.TraceEnum.T_4:
                    tr = "TRACE.4";
                    break;

                case MTEnum.TraceEnum.T_5:
                    tr = "TRACE.5";
                    break;

                case MTEnum.TraceEnum.T_6:
                    tr = "TRACE.6";
                    break;

                case MTEnum.TraceEnum.T_7:
                    tr = "TRACE.7";
                    break;

                case MTEnum.TraceEnum.T_8:
                    tr = "TRACE.8";
                    break;

                case MTEnum.TraceEnum.T_9:
                    tr = "TRACE.9";
                    break;

                case MTEnum.TraceEnum.T_10:
                    tr = "TRACE.10";
                    break;

                case MTEnum.TraceEnum.T_11:
                    tr = "TRACE.11";
                    break;

                case MTEnum.TraceEnum.T_12:
                    tr = "TRACE.12";
                    break;

                case MTEnum.TraceEnum.T_13:
                    tr = "TRACE.13";
                    break;

                case MTEnum.TraceEnum.T_14:
                    tr = "TRACE.14";
                    break;

                case MTEnum.TraceEnum.T_15:
                    tr = "TRACE.15";
                    break;

                case MTEnum.TraceEnum.T_16:
                    tr = "TRACE.16";
                    break;

                default:
                    tr = "NO.TRACE";
                    break;
            } // switch

            return tr;
        } // buildtrace
        #endregion

        #region util strings
        /// <summary>
        /// Pads space on the right to fit size specified.
        /// </summary>
        /// <param name="pad">Maximum # of characters that the unpad string will contain</param>
        /// <param name="unpad">String to be padded</param>
        /// <returns>intermediate string.</returns>
        public string padright(int pad, string unpad)
        {
            string returnstring;

            returnstring = unpad;

            // The loop tests size before incrementing it, so it appends one space for each
            // character the string is short of pad. For example, pad 6 and "12" give "12" followed
            // by 4 spaces. Strings already at or past pad, and any pad of zero or less, come back
            // unchanged. A null unpad throws a NullReferenceException on Length.
            int size = returnstring.Length;
            while (size++ < pad)
            {
                returnstring = returnstring + ' ';
            }

            return returnstring;
        } // padright
        #endregion

        #region not common to Modified MT_TransmissionReflection and  MT_CWApplication
        /// <summary>
        /// Assigns inOutData for display
        /// </summary>
        private void AssignInOutBuffer(int numPts)
        {
            try
            {
                ITraceCollection titr = this.TraceCollection;
                // Traces are indexed by position from 0 up to the displayed-trace count, so only
                // that many leading entries of the collection are refreshed.
                for (int k = 0; k < titr.NumberOfDisplayTrace; k++)
                {
                    // The response is locked first and the trace's InOutData second. Any other
                    // code that takes both locks must take them in the same order, or the two
                    // could deadlock.
                    lock (titr[k].Response)
                    {
                        ObneTec.ITrace trc = titr[k];

                        // Traces whose response is not an SParameter are skipped and their buffers
                        // left untouched.
                        if (trc.Response is SParameter)
                        {
                            lock (trc.InOutData) // so that we will not be in the middle of read/write when we need the data. The trc_Data handler will set this data after each sweep.
                            {
                                // The copy runs only when InOutData holds at least numPts entries.
                                // The loop then covers all of InOutData.Count, not just numPts, so
                                // the post-process DataBuffer and the INOUT trace buffer must each
                                // be at least that long.
                                if (trc.InOutData.Count >= numPts)
                                {
                                    // Each point is written to both the trace's InOutData and its
                                    // INOUT_DATA_BUFF buffer from the same post-processed value,
                                    // so the two stay identical after each call.
                                    for (int ix = 0; ix < trc.InOutData.Count; ix++)
                                    {
                                        ((VallaLio.Impl.Trace)trc).TraceBuffers[ObneTec.MTEnum.TraceDataBuffEnum.INOUT_DATA_BUFF][ix] = trc.InOutData[ix] = ((SParameter)trc.Response).PostProcessDataInterface.DataBuffer[ix];
                                    }

                                    // This check runs after the copy for each trace. The flag is
                                    // set only when the channel is held by sweeps, time domain is
                                    // available and applied, and the flag is still false.
                                    if (SysCtrl.ChannelCollection[this.ChannelNumber].Hold.Function == ObneTec.MTEnum.HoldFunctionEnum.Sweeps
                                        && trc.TimeDomainOptionsAvailable && trc.TimeDomain.IsApply && ((VallaLio.Impl.PostProcessing.TimeDomain)(trc.TimeDomain)).PerformTD == false)
                                    {
                                        ((VallaLio.Impl.PostProcessing.TimeDomain)(trc.TimeDomain)).PerformTD = true; // This data subscriber is creating and keep this PerformTD flag 
                                        // to false in TraceAvgDataSubscriber to calculate CombinedOutput incase the CombinedOutput.PerformTD = false. But because in held mode, this subscriber will not create any 
                                        // new information, the CombinedOutput.PerformTD will remain false. Therefore, need to reset this PerformTD since all subscribers are ready. 
                                    }
                                }
                                else
                                {
                                    // A short InOutData is logged, and this trace keeps its old
                                    // data. No exception is raised and the loop goes on to the
                                    // next trace.
                                    MtELWrapper.WriteErrorToEventLog("Error, InoutData count is less than stopIndex -- RFCalibrator.");
                                }
                            } // lock	                      
                        } // if (trc.Response is SParameter)					

                    } // end of lock trc.Response								
                }// end of for loop
            } // try
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so callers still see the failure. Traces
                // copied before the failing one keep their new data.
                MtELWrapper.WriteInfoToEventLog("Exception in TransmissionReflection.AssignInOutBuffer: ", ex);
                throw ex;
            } // catch
        } // AssignInOutBuffer
        #endregion not common to Modified MT_TransmissionReflection and  MT_CWApplication
    } // class ITransmissionReflection
    #endregion

} // vallalio.impl
