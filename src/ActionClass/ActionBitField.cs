/*
 * Keeps a 64-bit mask of pending actions, one bit for each single-bit value of the nested Flag
 * enum. Callers raise, drop, toggle and test bits, read and reset the whole mask, and print it in
 * decimal, hex or binary. SetOn, SetMask and SetOff lock on the instance like GetAndClearField
 * does, so each of their changes lands wholly before its read or wholly after its reset. Composite
 * Flag values combine several bits, so one call raises or tests a whole group. DecimalToFlag turns
 * a one-based bit number into a single-bit flag.
 */
using System;

namespace VallaLio.Impl.ActionClass
{
    /// <summary>
    /// Marked serializable so the mask survives binary serialization; the one field is the whole
    /// state, and zero means nothing is pending.
    /// </summary>
    [Serializable]
    class ActionBitField
    {
        /// <summary>
        /// Bit n set means the Flag member worth 1UL &lt;&lt; n is pending; e.g. 96 holds
        /// SendStopSweep (32) and SendStartSweep (64).
        /// </summary>
        private UInt64 mask;

        /// <summary>
        /// Plain get and set with no lock; the setter replaces every bit at once, and SetField and
        /// the bit helpers other than SetMask go through it.
        /// </summary>
        public UInt64 Mask
        {
            get { return mask; }
            set { mask = value; }
        }

        /// <summary>
        /// Starts from a flag or combination; e.g. Flag.RestartSweep gives 67108960, with three
        /// bits set.
        /// </summary>
        public ActionBitField(Flag flg)
        {
            mask = (UInt64)flg;
        }

        public ActionBitField(UInt64 flg)
        {
            mask = flg;
        }

        /// <summary>
        /// Resets to zero without the lock, so a caller needing an atomic read-and-reset uses
        /// GetAndClearField.
        /// </summary>
        public void ClearField()
        {
            SetField(Flag.Clear);
        }

        /// <summary>
        /// The read and the reset share one lock on this, so a concurrent SetOn, SetMask or SetOff
        /// lands either before the read, and is returned, or after the reset, and stays pending.
        /// Example: a mask of 1040 (SendFreqTable | SendMeasConfig) returns 1040 and leaves 0.
        /// </summary>
        public UInt64 GetAndClearField()
        {
            UInt64 field;
            lock (this)
            {
                field = Mask;
                ClearField();
            }
            return field;
        }

        /// <summary>
        /// ORs a raw mask in under the lock and keeps the bits already set; e.g. 96 then 8 gives
        /// 104.
        /// </summary>
        public void SetMask(UInt64 flag)
        {
            lock (this)
            {
                mask |= flag;
            }
        }

        /// <summary>
        /// The list names a single-bit flag for each of bits 0 through 63, so the mask becomes
        /// 0xFFFFFFFFFFFFFFFF and every AnyOn or AllOn test passes. SendTBSInitSrcVCOTunning and
        /// the composites need no entry because their bits are already covered. The mask is
        /// replaced without the lock.
        /// </summary>
        public void FillField()
        {
            SetField(Flag.UpdateFreqList | Flag.UpdatePowerList | Flag.UpdateTimeList | Flag.SendFreqList |
                     Flag.SendFreqTable | Flag.SendStopSweep | Flag.SendStartSweep | Flag.SendHoldSweep |
                     Flag.SendUnHoldSweep | Flag.SendTriggerSweep | Flag.SendMeasConfig | Flag.SendSystemConfig |
                     Flag.SendHardwareConfig | Flag.SendALCFreqList | Flag.SendActiveChanConfig | Flag.SendSegSweepConfig |
                     Flag.SendPowerList | Flag.SendPowerIndex | Flag.SendPassThrougMode | Flag.SendAuxIOConfig |
                     Flag.SendALCCoefficient | Flag.SendFlatnessCalCoefficient | Flag.SendLinearCalCoefficient |
                     Flag.SendStartFunction | Flag.SendStopFunction | Flag.SendFreqIndex | Flag.ClearDataBuffer |
                     Flag.ReconfigureDataBuffer | Flag.RegeneratePCFromZero | Flag.SendPwrDutAut |
                     Flag.SendDataPointAttributes | Flag.SendIFGainRangingConfig | Flag.SendTBSWriteLatchInfoConfig |
                     Flag.SendTBSFreqTableConfig | Flag.SendTBSDacNumberList | Flag.SendTBSInitFreqTableConfig |
                     Flag.SendTBSALCConfig | Flag.SendLimitResult | Flag.SendTBSAllFreqTableConfig | Flag.LocalPassThru |
                     Flag.ResetAvgCount | Flag.SendAlcOffsetCoefficient | Flag.SendApplyHwCalConfig |
                     Flag.SendExtAnalogOutConfig | Flag.SendAllFlatnessCalCoefficient | Flag.SendInstrumentSetting |
                     Flag.SendLoadedHardwareCalConfig | Flag.UpdateRcvrFreqList | Flag.SendAllLinearCalCoefficient |
                     Flag.UpdatePwrSlopeList | Flag.SendMeasTranslationConfig | Flag.SendGenChannelConfig |
                     Flag.PerformIFNormalization | Flag.CollectQData | Flag.SendSerialNumber | Flag.UpdateFirmware |
                     Flag.GetNIOSQuery | Flag.SendTenMhzReference | Flag.SendHundredMhzReference |
                     Flag.SetGetFirstUseTimeStamp | Flag.SendTBSInitLOVCOTunning | Flag.SendTBSInitRefVCOTunning |
                     Flag.SendTBSInitDefault | Flag.SendMeasurementConfig);
        }

        /// <summary>
        /// Overwrites rather than ORs, so earlier bits are dropped.
        /// </summary>
        private void SetField(Flag flg)
        {
            Mask = (UInt64)flg;
        }

        private void SetField(UInt64 flg)
        {
            Mask = flg;
        }

        /// <summary>
        /// ORs the flag's bits in under the lock; a composite such as DSPSegSweepConfig raises
        /// SendSegSweepConfig, SendStopSweep and SendStartSweep together.
        /// </summary>
        public void SetOn(Flag flg)
        {
            lock (this)
            {
                Mask |= (UInt64)flg;
            }
        }

        /// <summary>
        /// ANDs with the complement under the lock, clearing exactly the flag's bits; e.g. 104 with
        /// SendStopStartSweep off leaves 8.
        /// </summary>
        public void SetOff(Flag flg)
        {
            lock (this)
            {
                Mask &= ~(UInt64)flg;
            }
        }

        /// <summary>
        /// XOR flips each bit on its own, so a composite that is only partly on swaps which bits
        /// are on; e.g. 32 toggled with SendStopStartSweep (96) becomes 64.
        /// </summary>
        public void SetToggle(Flag flg)
        {
            Mask ^= (UInt64)flg;
        }

        public Boolean AnyOn()
        {
            return Mask != 0;
        }

        /// <summary>
        /// True if at least one of the flag's bits is set, so a composite matches when any of its
        /// members is pending; Flag.Clear always gives false.
        /// </summary>
        public Boolean AnyOn(Flag flg)
        {
            return (Mask & (UInt64)flg) != 0;
        }

        public Boolean AnyOn(UInt64 flg)
        {
            return (Mask & flg) != 0;
        }

        /// <summary>
        /// True only if every bit of the flag is set; e.g. a mask of 32 fails
        /// AllOn(SendStopStartSweep) but passes AnyOn. Flag.Clear always gives true, because
        /// masking with zero yields zero.
        /// </summary>
        public Boolean AllOn(Flag flg)
        {
            return (Mask & (UInt64)flg) == (UInt64)flg;
        }

        public Boolean AllOn(UInt64 flg)
        {
            return (Mask & flg) == flg;
        }

        /// <summary>
        /// The whole mask must match, so extra pending bits make this false even where AllOn
        /// passes.
        /// </summary>
        public Boolean IsEqual(Flag flg)
        {
            return Mask == (UInt64)flg;
        }

        public Boolean IsEqual(UInt64 flg)
        {
            return Mask == flg;
        }

        /// <summary>
        /// Maps a one-based bit number to its single-bit flag. The byte conversion truncates toward
        /// zero, and 1 to 64 select bits 0 to 63; e.g. 5 gives 1UL &lt;&lt; 4 = 16 (SendFreqTable)
        /// and 64 gives SendMeasurementConfig. Both 0 and 65 to 255 give Flag.Clear.
        /// </summary>
        public static Flag DecimalToFlag(Decimal dec)
        {
            Flag flag = Flag.Clear;
            UInt64 bits = 0;
            try
            {
                // An explicit Decimal-to-Byte conversion throws OverflowException when the
                // truncated value falls outside 0 to 255, such as 256 or -1; the catch below logs
                // it and the method returns Flag.Clear.
                Byte bitNumber = (Byte)dec;
                if (bitNumber > 0 && bitNumber <= 64)
                {
                    // Subtracting one maps bit number 1 to bit 0, and the upper limit of 64 keeps
                    // the shift count within 0 to 63.
                    bits = 1UL << (bitNumber - 1);
                }
                flag = (Flag)bits;
            }
            catch (OverflowException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString(), e);
            }
            return flag;
        }

        /// <summary>
        /// Formats the mask as unsigned decimal digits, e.g. 96 gives "96"; if formatting throws,
        /// the exception is logged and the text stays empty.
        /// </summary>
        public String ToStringDec()
        {
            String text = "";
            try
            {
                text = String.Format("{0}", Mask);
            }
            catch (ArgumentNullException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
            }
            catch (FormatException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringDec: {0}" + e.ToString());
            }
            return text;
        }

        public String ToStringHex()
        {
            String text = "";
            try
            {
                // x8 gives lowercase hex padded to at least eight digits, e.g. 96 gives
                // "00000060"; masks with bits above 31 print up to sixteen digits.
                text = String.Format("{0:x8}", Mask);
            }
            catch (ArgumentNullException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
            }
            catch (FormatException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringHex: {0}" + e.ToString());
            }
            return text;
        }

        public String ToStringBin()
        {
            String text = "";
            try
            {
                // Convert.ToString has no base-2 overload for UInt64, so the mask is cast to
                // Int64. In the default unchecked context the bit pattern is kept, so a mask with
                // bit 63 set prints 64 digits. Smaller masks print without leading zeros, e.g. 96
                // gives "1100000".
                text = Convert.ToString((Int64)Mask, 2);
            }
            catch (InvalidCastException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
            }
            catch (OverflowException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
            }
            catch (ArgumentNullException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
            }
            catch (FormatException e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in ToStringBin: {0}" + e.ToString());
            }
            return text;
        }

        /// <summary>
        /// Each value is one bit or a union of bits, and the ulong base allows literals up to 2^63.
        /// Several names share a value, such as the DSP aliases of single flags and
        /// SegSweepFreqAction with SweepTypeChangeAction, so turning a value back into a name may
        /// yield any of them.
        /// </summary>
        [Serializable]
        [Flags]
        public enum Flag : ulong
        {
            Clear = 0,                              //   0
            UpdateFreqList = 1,                     // + 1
            UpdatePowerList = 2,                    // + 2
            UpdateTimeList = 4,                     // + 4
            SendFreqList = 8,                       // + 8
            SendFreqTable = 16,                     // +16             
            SendStopSweep = 32,                     // +32
            SendStartSweep = 64,                    // +64
            /// <summary>
            /// Here + sums distinct powers of two, which equals OR; this holds only while the
            /// operands share no bit, since an overlap would carry into another bit.
            /// </summary>
            SendStopStartSweep = SendStopSweep + SendStartSweep,    // +96
            SendHoldSweep = 128,                    // +128
            SendUnHoldSweep = 256,                  // +256
            SendTriggerSweep = 512,                 // +512
            SendMeasConfig = 1024,                  // +1024
            SendSystemConfig = 2048,                // +2048
            SendHardwareConfig = 4096,              // +4096
            SendALCFreqList = 8192,                 // +8192
            SendActiveChanConfig = 16384,           //+16384
            SendSegSweepConfig = 32768,             //+32768
            SendPowerList = 65536,                  //+65536
            SendPowerIndex = 131072,                //+131072
            SendPassThrougMode = 262144,            //+262144
            SendAuxIOConfig = 524288,               // +524288
            SendALCCoefficient = 1048576,           //+1 048 576
            SendFlatnessCalCoefficient = 2097152,   //+2 097 152
            SendLinearCalCoefficient = 4194304,     //+4 194 304
            SendStartFunction = 8388608,            //+8 388 608
            SendStopFunction = 16777216,            //+16 777 216
            SendFreqIndex = 33554432,               //+33 554 432
            ClearDataBuffer = 67108864,             //+67 108 864 
            ReconfigureDataBuffer = 134217728,      //+134 217 728 
            /// <summary>
            /// 67108864 + 32 + 64 = 67108960, so a single SetOn clears the data buffer and stops
            /// and restarts the sweep.
            /// </summary>
            RestartSweep = ClearDataBuffer + SendStopStartSweep,// 67108864 + 96
            RegeneratePCFromZero = 268435456,       // + 268 435 456
            SendPwrDutAut = 536870912,              //+536 870 912
            SendDataPointAttributes = 1073741824,   //+1 073 741 824
            SendIFGainRangingConfig = 2147483648,       // +2 147 483 648 
            SendTBSWriteLatchInfoConfig = 4294967296,   // +4 294 967 296
            SendTBSFreqTableConfig = 8589934592,        // +8 589 934 592
            SendTBSDacNumberList = 17179869184,         // +17 179 869 184
            SendTBSInitFreqTableConfig = 34359738368,   // +34 359 738 368  
            SendTBSALCConfig = 68719476736,             // +68 719 476 736
            SendLimitResult = 137438953472,             // +137 438 953 472  
            SendTBSAllFreqTableConfig = 274877906944,    // +274 877 906 944
            LocalPassThru = 549755813888,                // +549 755 813 888
            ResetAvgCount = 1099511627776,                // +1 099 511 627 776             
            SendAlcOffsetCoefficient = 2199023255552,     //+2 199 023 255 552
            SendApplyHwCalConfig = 4398046511104,         //+4 398 046 511 104
            SendExtAnalogOutConfig = 8796093022208,       //+8 796 093 022 208
            SendAllFlatnessCalCoefficient = 17592186044416,// +17 592 186 044 416
            SendInstrumentSetting = 35184372088832,       //+35 184 372 088 832
            SendLoadedHardwareCalConfig = 70368744177664, //+70 368 744 177 664 
            UpdateRcvrFreqList = 140737488355328,         //+140 737 488 355 328
            SendAllLinearCalCoefficient = 281474976710656,// +281 474 976 710 656 
            UpdatePwrSlopeList = 562949953421312,         //+562 949 953 421 312
            SendMeasTranslationConfig = 1125899906842624, //+1 125 899 906 842 624 
            SendGenChannelConfig = 2251799813685248,       //+2 251 799 813 685 248
            PerformIFNormalization = 4503599627370496,    //+4 503 599 627 370 496
            CollectQData = 9007199254740992,              //+9 007 199 254 740 992 
            SendSerialNumber = 18014398509481984,           //+18 014 398 509 481 984
            UpdateFirmware = 36028797018963968,             //+36 028 797 018 963 968
            GetNIOSQuery = 72057594037927936,                //+72 057 594 037 927 936
            SendTenMhzReference = 144115188075855872,        //+144 115 188 075 855 872
            SendHundredMhzReference = 576460752303423488,    //+576 460 752 303 423 488
            SetGetFirstUseTimeStamp = 288230376151711744,    // +288 230 376 151 711 744

            /// <summary>
            /// All 64 bits are taken and bit 59 is the hundred MHz reference's, so this shares
            /// the bit of SendTBSDacNumberList, which nothing sends or reads.
            /// </summary>
            SendTBSInitSrcVCOTunning = SendTBSDacNumberList,  // +17 179 869 184
            SendTBSInitLOVCOTunning = 1152921504606846976,  // +1 152 921 504 606 846 976
            SendTBSInitRefVCOTunning = 2305843009213693952,  // +2 305 843 009 213 693 952
            SendTBSInitDefault = 4611686018427387904,        // +4 611 686 018 427 387 904
            /// <summary>
            /// Bit 63, the top of the ulong; this value and the composites built on it do not fit a
            /// signed 64-bit integer.
            /// </summary>
            SendMeasurementConfig = 9223372036854775808,     // +9 223 372 036 854 775 808



            /// <summary>
            /// From here on the values are groups; SetOn, SetOff and AllOn treat each as the union
            /// of its bits.
            /// </summary>
            DSPHardwareConfig = SendHardwareConfig,
            DSPInstrumentSetting = SendInstrumentSetting + SendStopStartSweep,

            DSPFreqIndexConfig = 234881128,// + 234 881 128


            DSPFreqIndexConfigK = 234881120,// +234 881 120

            DSPSegSweepConfig = SendSegSweepConfig + SendStopStartSweep, // +32 864
            DSPFreqListConfig = 201326696,// + 201 326 696

            DSPPowerListConfig = 201392224,// + 201 392 224
            
            DSPPowerIndexConfig = 201523296,// + 201 523 296
            DSPPassThroughMode = SendPassThrougMode,
            DSPAuxIOConfig = SendAuxIOConfig,
            DSPStartFunction = SendStartFunction + SendStopSweep,// + 8 388 640
            DSPStopFunction = SendStopFunction + SendStartSweep,// + 16 777 280

            DSPHoldSweep = SendHoldSweep,
            DSPUnHoldSweep = SendUnHoldSweep,
            DSPTriggerSweep = SendTriggerSweep,        // +512
            DSPActiveChannelConfig = SendActiveChanConfig + SendStopStartSweep,// + 16 480
            DSPChannelMeasConfigMS = 67109984, // +67 109 984
            DSPChannelMeasConfig = 9223372036921884768,// +9 223 372 036 921 884 768
            DSPSystemMeasConfig = SendSystemConfig + SendStopStartSweep, // +2 144

            DSPPwrDutAut = SendPwrDutAut,  // +536 870 912
            DSPSendIFGainRangingConfig = SendIFGainRangingConfig + SendStopStartSweep,// + 2 147 483 744
            DSPSendTBSWriteLatchInfoConfig = SendTBSWriteLatchInfoConfig + SendStopStartSweep,// + 4 294 967 392
            DSPSendTBSFreqTableConfig = SendTBSFreqTableConfig,//+8 589 934 592
            DSPSendTBSInitFreqTableConfig = SendTBSInitFreqTableConfig + SendStopStartSweep,// + 34 359 738 464
            DSPSendTBSALCConfig = 68727865376,// 68 727 865 376
            DSPSendTBSAllFreqTableConfig = SendTBSAllFreqTableConfig,//+274 877 906 944

            /// <summary>
            /// Built on the bit SendTBSInitSrcVCOTunning shares with SendTBSDacNumberList, so it
            /// sets bit 34 plus SendStopSweep.
            /// </summary>
            DSPSendTBSSrcVCOTunning = SendTBSInitSrcVCOTunning + SendStopSweep,// + 17 179 869 216
            DSPSendTBSLOVCOTunning = SendTBSInitLOVCOTunning + SendStopSweep,// +1 152 921 504 606 847 008
            DSPSendTBSRefVCOTunning = SendTBSInitRefVCOTunning + SendStopSweep,// +2 305 843 009 213 693 984
            DSPSendTBSDefault = SendTBSInitDefault + SendStopSweep,// + 4 611 686 018 427 387 936

            DSPSendALCOffsetCalCoefConfig = SendAlcOffsetCoefficient + SendStopStartSweep,  // + 2 199 023 255 648
            DSPSendApplyHwCalConfig = SendApplyHwCalConfig + SendStopStartSweep,  // +4 398 046 511 200

            SystemInitializationAction = 4398583404640,//+ 4 398 583 404 640

            ChannelInitializationAction = 9370864927033524328,//+9 370 864 927 033 524 328
            ChannelInitializationActionKrakatoa = 9803210491261091944,//+ 9 803 210 491 261 091 944

            SegSweepFreqAction = 141837234864233, //+141 837 234 864 233

            DSPSendExtAnalogOutConfig = SendExtAnalogOutConfig + SendStopStartSweep,    // +8 796 093 022 304 
            DSPSendFlatnessCalCoefficient = SendFlatnessCalCoefficient + SendStopSweep,
            /// <summary>
            /// 17592186044416 + 1024 + 96 = 17592186045536, so flatness coefficients, measurement
            /// config and stop-start are raised together.
            /// </summary>
            DSPSendAllFlatnessCalCoefficient = SendAllFlatnessCalCoefficient + SendMeasConfig + SendStopStartSweep,//+17 592 186 045 536 
            DSPSendLoadedHardwareCalConfig = SendLoadedHardwareCalConfig + SendStopSweep, //+70 368 744 177 696 

            SweepTypeChangeAction = 141837234864233,// +141 837 234 864 233
            DSPSendLinearCalCoefficient = SendLinearCalCoefficient + SendStopSweep,       //+4 194 336 
            DSPSendAllLinearCalCoefficient = SendAllLinearCalCoefficient + SendMeasConfig + SendStopStartSweep, //+281 474 976 711 776 
            DSPChannelMeasTranslationConfig = 1125899973951584,  //+1 125 899 973 951 584
            DSPGenChannelConfig = SendGenChannelConfig + SendStopStartSweep,    // +2 251 799 813 685 344 
            DSPTriggerIfNormalization = 4503599828697193,           // +4 503 599 828 697 193 
            DSPSendSerialNumber = SendSerialNumber + SendStopStartSweep,    // + 18 014 398 509 482 080
            DSPUpdateFirmware = UpdateFirmware + SendStopStartSweep,        // + 36 028 797 018 964 064
            DSPGetNIOSQuery = GetNIOSQuery + SendStopStartSweep,            // + 72 057 594 037 928 032
            DSPSetTenMHzReference = SendTenMhzReference + SendStopStartSweep,       // + 144 115 188 075 855 968 
            DSPSetHundredMHzReference = SendHundredMhzReference + SendStopStartSweep,   // +576 460 752 303 423 584 
            DspSetGetFirstUseTimeStamp = SetGetFirstUseTimeStamp + SendStopStartSweep,  // +288 230 376 151 711 840
            SendRepeatSweep = 67109088, // + 67 109 088
            DSPSendMeasurementConfigAction = SendMeasurementConfig + SendStopStartSweep, // + 9 223 372 036 854 775 904
        }
    }
}
