/*
 * Keeps a 16-bit set of calibration action requests with set, clear, toggle and test operations on
 * it, plus decimal, hex and binary text forms. Every access to the mask goes through the Mask
 * property, which takes a private lock for each read and for each write. A compound update such as
 * SetOn is therefore a read and then a write, each locked on its own. Many ActionFlag names share
 * a bit, so a set bit stands for all of its names at once.
 */
using System;



namespace VallaLio.Impl.PostProcessing.Calibration
{	
    /// <summary>
    /// Object to hold a collection of ActionFlags
    /// </summary>
	[Serializable]
	class CalActionBitField
	{	
        private ushort mask;

		public ushort Mask
		{
            get 
            { 
                lock (lockObj)
                {
                    return mask;
                }                
            }
            set
            {
                lock (lockObj)
                {
                     mask = value;
                }
            }
		}
        //Used for multithreading support
        private object lockObj = new object();

        [Flags]
        [Serializable]
        public enum ActionFlag : ushort
        {
            Clear                          = 0x0000,
            ClearBitCompletedFlags         = 0x0001,
            ClearBitNeededFlags            = 0x0002,     
            ConfigureBitsNeeded            = 0x0004,       
            InformCalFreqChange            = 0x0008, 
            ClearCalInitiated              = 0x0010,
            ClearCalMeasurementTable       = 0x0020,
            ClearTransmissionPorts         = 0x0040,
            ValidateCompleteNeededBits     = 0x0080,
            /// <summary>
            /// Combines 0x0001, 0x0002, 0x0010 and 0x0020 into 0x0033.
            /// </summary>
            RestartAction                  = ClearBitCompletedFlags | ClearBitNeededFlags | ClearCalInitiated | ClearCalMeasurementTable,
            /// <summary>
            /// Action N is bit N-1, as DecimalToFlag numbers them.
            /// </summary>
            None                           = Clear,
            /// <summary>
            /// These reuse existing bits: Action1 is ClearBitCompletedFlags, Action5 is
            /// ClearCalInitiated and Action6 is ClearCalMeasurementTable, so DecimalToFlag(5)
            /// returns the same value as ClearCalInitiated.
            /// </summary>
            Action1                        = 0x0001,
            Action5                        = 0x0010,
            Action6                        = 0x0020,
            /// <summary>
            /// Requests with no step in CheckNeededAction; the eight spare bits are shared by kind.
            /// </summary>
            IsRFCalParameter               = 0x0100,
            Cal_CalExist                   = 0x0200,
            Cal_NeedNewPerformCalWithNoGeneration = 0x0200,
            /// <summary>
            /// A new cal type, method or line type changes the needed measurements.
            /// </summary>
            Cal_CalType                    = ConfigureBitsNeeded,
            Cal_CalMethod                  = ConfigureBitsNeeded,
            Cal_LineType                   = ConfigureBitsNeeded,
            Cal_ErrCorrectionAttn          = 0x0800,
            /// <summary>
            /// Once a shared bit is set, the names that share it can't be told apart, and ToString
            /// on such a value may print any one of them.
            /// </summary>
            SendThruConfig                 = 0x1000,
            SendIncl                       = 0x1000,
            StopSweep                      = 0x2000,
            StartSweep                     = 0x2000,
            ClearData                      = 0x2000,
            CalConfigChanged               = 0x4000,
            CalOnManualParams              = 0x4000,
            NeedCalActionSet               = 0x4000,
            InterpolateMeasureMath         = 0x8000,
            NeedInterpolateCal             = 0x8000
        }

        public CalActionBitField(ActionFlag flg) 
        {
            // Writes the field directly rather than through Mask, so no lock is taken.
            mask = (ushort)flg;
        }
        public CalActionBitField(ushort flg) 
        {
            mask = (ushort)flg;
        }

        #region Methods

        public void ClearField()            {  SetField(ActionFlag.Clear); }
        /// <summary>
        /// Casting 0xFFFF sets all sixteen bits.
        /// </summary>
        public void FillField()             {  SetField((ActionFlag)0xFFFF);        }

        private void SetField(ActionFlag flg)  { Mask = (ushort)flg;            }
        private void SetField(ushort flg)   { Mask = flg;           }

		public void SetOn(ActionFlag flg)   { Mask |= (ushort)flg;      }  
		public void SetOn(ushort flg)   { Mask |= flg;      }    
		/// <summary>
		/// The complement is computed as an int and cut back to ushort. Example: with Mask 0x0033,
		/// SetOff(ClearCalInitiated) leaves 0x0023.
		/// </summary>
		public void SetOff(ActionFlag flg)  { Mask &= (ushort)~((ushort)flg);      }
		/// <summary>
		/// Example: toggling RestartAction on 0x0001 gives 0x0032.
		/// </summary>
		public void SetToggle(ActionFlag flg) { Mask ^= (ushort)flg;    }

        public bool AnyOn()                 { return (Mask != 0); }      //any bit on?
        public bool AnyOn(ActionFlag flg)             { return ((Mask & ((ushort)flg)) != 0); }   //any bit in mask?        
        /// <summary>
        /// Mask is widened to ulong, so bits above the sixteenth in the argument never match:
        /// AnyOn(0x10000) is false, and AllOn with any such bit is false too.
        /// </summary>
        public bool AnyOn(ulong flg)            { return ((Mask & flg) != 0); }   //any bit in mask?          
        /// <summary>
        /// AllOn(Clear) is always true, because no bits are required.
        /// </summary>
        public bool AllOn(ActionFlag flg)             { return ((Mask & ((ushort)flg)) == (ushort)flg); }  //All bits in mask?
        public bool AllOn(ulong flg)            { return ((Mask & flg) == flg); }  //All bits in mask?

        public bool IsEqual(ActionFlag flg)           { return (Mask == (ushort)flg); }   //bits are equal
        public bool IsEqual(ulong flg)          { return (Mask == flg);}         //bits are equal        

        public static ActionFlag DecimalToFlag(decimal dec)
        {
            ActionFlag eFlag = ActionFlag.Clear;
            ulong ulValue = 0;

            try
            {
                // Converting decimal to byte drops the fraction and throws OverflowException
                // outside 0 to 255, which the catch logs before Clear is returned. Example: 5.7
                // becomes 5, giving 1 << 4 = 0x0010.
                byte idxDiv = (byte)dec;

                // Zero and values above 64 leave ulValue at 0, so the result is Clear. Values from
                // 17 to 64 shift past the sixteen bits that ActionFlag holds and also end up as
                // Clear.
                if ((idxDiv > 0) && (idxDiv <= 64))
                {
                    ulValue = (ulong)1 << (idxDiv - 1); 
                }
                eFlag = (ActionFlag)ulValue;

            }
            catch (OverflowException ex)
            {                
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            } 
            
            return eFlag;
        }



        #endregion

        #region String Output Methods

        public string ToStringDec()
        {
            // Each string method logs any caught exception and returns the empty string it starts
            // with.
            string sRetVal = "";

            try
            {
                // Example: 0x0033 gives "51".
                sRetVal = String.Format("{0}", Mask);                
            }
            catch (ArgumentNullException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + ex.ToString());
            }
            catch (FormatException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + ex.ToString());
            }
            return sRetVal;
        }

        public string ToStringHex()
        {
            string sRetVal = "";

            try
            {
                // x8 pads to eight lower-case hex digits although the mask has only four, so
                // 0x0033 gives "00000033".
                sRetVal = String.Format("{0:x8}", Mask);
            }
            catch (ArgumentNullException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + ex.ToString());
            }
            catch (FormatException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + ex.ToString());
            }
            return sRetVal;
        }

        public string ToStringBin()
        {
            string sRetVal = "";

            try
            {
                // The mask is widened to long for the base-2 overload, with no leading zeros, so
                // 0x0033 gives "110011".
                sRetVal = System.Convert.ToString((long)(Mask), 2);                
            }
            catch (InvalidCastException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            }
            catch (OverflowException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            }
            catch (ArgumentNullException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            }
            catch (FormatException ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + ex.ToString());
            }
            return sRetVal;
        }

        #endregion
    }
}
