/*
 * Holds a set of override values: 27 enable bits, eight source PLL register words, eight LO PLL
 * register words and nine 16-bit values. Each value sits behind a property whose setter stores it
 * and then calls InformParentUpdateNeeded, which asks the parent freq table control to update. No
 * value is range-checked, compared with its old value or derived from another, so the behavior is
 * only to store and notify. Parent is null until someone assigns it, and until then setters only
 * store.
 */
using ObneTec;

namespace VallaLio.Impl
{
    //This class contains the registers to store DAC, PLL, ATT, DDS configuration
    //values that will override JanOS on restart for freq table.
    internal class TSFreqTable : ITSFreqTable
    {
        #region Private Variables
        /// <summary>
        /// Enable bits, all false until set. The fields are ordered differently from the
        /// properties, and each property maps to the field with the same name.
        /// </summary>
        bool enableOUTGT4G;
        bool enableA1_SEL;
        bool enableA1_30DB_SEL;
        bool enableREF_TUNE_SEL0;
        bool enableB1_30DB_SEL;
        bool enableB2_B_20DB_L;
        bool enableB2_B_10DB_L;
        bool enableB1_B_20DB_L;
        bool enableB1_B_10DB_L;
        bool enableB2_SEL;
        bool enableB1_SEL;
        bool enableB2_30DB_SEL;
        bool enableA1B_20DB_L;
        bool enableA1B_10DB_L;
        bool enablePLLDAC_SH_RF;
        bool enablePLLDAC_SH_LO;
        bool enableREF_TUNE_SEL1;
        bool enableDIVA_SW1;
        bool enableDIV1_DIS;
        bool enableDIVC_EN;
        bool enableDIVB_SW1;
        bool enableDIVB_EN;
        bool enableDIVA_EN;
        bool enableMEDPWR_EN;
        bool enableHIPWR_EN;
        bool enableDBLR_EN;
        bool enableOUTGT1pt5G;

        /// <summary>
        /// Eight source PLL register words, each 0 until set. Any 32-bit value is accepted.
        /// </summary>
        uint srcPLLReg0;
        uint srcPLLReg1;
        uint srcPLLReg2;
        uint srcPLLReg3;
        uint srcPLLReg4;
        uint srcPLLReg5;
        uint srcPLLReg6;
        uint srcPLLReg7;

        /// <summary>
        /// Eight LO PLL register words, with the same rules as the source set.
        /// </summary>
        uint loPLLReg0;
        uint loPLLReg1;
        uint loPLLReg2;
        uint loPLLReg3;
        uint loPLLReg4;
        uint loPLLReg5;
        uint loPLLReg6;
        uint loPLLReg7;

        /// <summary>
        /// The 16-bit values accept 0 to 65535, so a caller holding a wider number has to narrow it
        /// before assigning.
        /// </summary>
        ushort srcOuputAttenVal;
        ushort srcPreesterDACVal;
        ushort loPreesterDACVal;
        ushort a1IFDACVal;
        ushort b1IFDACVal;
        ushort b2IFDACVal;
        ushort refPretuneDACVal;
        ushort srcPLDDivVal;
        ushort loPLDDivVal;
        /// <summary>
        /// The control that receives update requests. It is null until the Parent property is set.
        /// </summary>
        IITSFreqTableControl parent;
        #endregion
        #region Internal Properties

        internal IITSFreqTableControl Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        #endregion

        /// <summary>
        /// The null check lets values be filled in before a parent is attached, without notifying.
        /// </summary>
        private void InformParentUpdateNeeded()
        {
            if (Parent != null)
                Parent.InformToUpdate();
        }
        #region ITSFreqTable Members

        /// <summary>
        /// Stores the bit, then notifies even if the value has not changed, because no comparison
        /// is made.
        /// </summary>
        public bool EnableOUTGT4G
        {
            get { return enableOUTGT4G; }
            set { enableOUTGT4G = value;  InformParentUpdateNeeded(); }
        }

        public bool EnablePLLDAC_SH_LO
        {
            get { return enablePLLDAC_SH_LO; }
            set { enablePLLDAC_SH_LO = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// Store and notify, like every other enable bit. Setting several bits causes one
        /// InformToUpdate call for each setter.
        /// </summary>
        public bool EnableDBLR_EN
        {
            get { return enableDBLR_EN; }
            set { enableDBLR_EN = value; InformParentUpdateNeeded(); }
        }

        public bool EnableOUTGT1pt5G
        {
            get { return enableOUTGT1pt5G; }
            set { enableOUTGT1pt5G = value; InformParentUpdateNeeded(); }
        }

        public bool EnableHIPWR_EN
        {
            get { return enableHIPWR_EN; }
            set { enableHIPWR_EN = value; InformParentUpdateNeeded(); }
        }

        public bool EnableMEDPWR_EN
        {
            get { return enableMEDPWR_EN; }
            set { enableMEDPWR_EN = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// Each divider enable is independent. No code here keeps two bits consistent with each
        /// other.
        /// </summary>
        public bool EnableDIVA_EN
        {
            get { return enableDIVA_EN; }
            set { enableDIVA_EN = value; InformParentUpdateNeeded(); }
        }

        public bool EnableDIVB_EN
        {
            get { return enableDIVB_EN; }
            set { enableDIVB_EN = value; InformParentUpdateNeeded(); }
        }

        public bool EnableDIVB_SW1
        {
            get { return enableDIVB_SW1; }
            set { enableDIVB_SW1 = value; InformParentUpdateNeeded(); }
        }

        public bool EnableDIV1_DIS
        {
            get { return enableDIV1_DIS; }
            set { enableDIV1_DIS = value; InformParentUpdateNeeded(); }
        }

        public bool EnableDIVC_EN
        {
            get { return enableDIVC_EN; }
            set { enableDIVC_EN = value; InformParentUpdateNeeded(); }
        }

        public bool EnableDIVA_SW1
        {
            get { return enableDIVA_SW1; }
            set { enableDIVA_SW1 = value; InformParentUpdateNeeded(); }
        }

        public bool EnableREF_TUNE_SEL1
        {
            get { return enableREF_TUNE_SEL1; }
            set { enableREF_TUNE_SEL1 = value; InformParentUpdateNeeded(); }
        }

        public bool EnablePLLDAC_SH_RF
        {
            get { return enablePLLDAC_SH_RF; }
            set { enablePLLDAC_SH_RF = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// The 10 dB and 20 dB bits for the same path are stored separately, and nothing here
        /// prevents both from being on.
        /// </summary>
        public bool EnableA1B_10DB_L
        {
            get { return enableA1B_10DB_L; }
            set { enableA1B_10DB_L = value; InformParentUpdateNeeded(); }
        }

        public bool EnableA1B_20DB_L
        {
            get { return enableA1B_20DB_L; }
            set { enableA1B_20DB_L = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// Store and notify. A write from the parent's own update code would call InformToUpdate
        /// again.
        /// </summary>
        public bool EnableB2_30DB_SEL
        {
            get { return enableB2_30DB_SEL; }
            set { enableB2_30DB_SEL = value; InformParentUpdateNeeded(); }
        }

        public bool EnableB1_SEL
        {
            get { return enableB1_SEL; }
            set { enableB1_SEL = value; InformParentUpdateNeeded(); }
        }

        public bool EnableB2_SEL
        {
            get { return enableB2_SEL; }
            set { enableB2_SEL = value;  InformParentUpdateNeeded(); }
        }

        public bool EnableB1_B_10DB_L
        {
            get { return enableB1_B_10DB_L; }
            set { enableB1_B_10DB_L = value; InformParentUpdateNeeded(); }
        }

        public bool EnableB1_B_20DB_L
        {
            get { return enableB1_B_20DB_L; }
            set { enableB1_B_20DB_L = value; InformParentUpdateNeeded(); }
        }

        public bool EnableB2_B_10DB_L
        {
            get { return enableB2_B_10DB_L; }
            set { enableB2_B_10DB_L = value; InformParentUpdateNeeded(); }
        }

        public bool EnableB2_B_20DB_L
        {
            get { return enableB2_B_20DB_L; }
            set { enableB2_B_20DB_L = value;  InformParentUpdateNeeded(); }
        }

        public bool EnableB1_30DB_SEL
        {
            get { return enableB1_30DB_SEL; }
            set { enableB1_30DB_SEL = value;  InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// This bit and EnableREF_TUNE_SEL1 are separate fields with no combined rule.
        /// </summary>
        public bool EnableREF_TUNE_SEL0
        {
            get { return enableREF_TUNE_SEL0; }
            set { enableREF_TUNE_SEL0 = value; InformParentUpdateNeeded(); }
        }

        public bool EnableA1_30DB_SEL
        {
            get { return enableA1_30DB_SEL; }
            set { enableA1_30DB_SEL = value; InformParentUpdateNeeded(); }
        }

        public bool EnableA1_SEL
        {
            get { return enableA1_SEL; }
            set { enableA1_SEL = value;  InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// Writes the word unchanged and notifies. The eight source registers are never grouped
        /// into one call, so a full reload makes eight notifications.
        /// </summary>
        public uint SrcPLLReg0
        {
            get { return srcPLLReg0; }
            set { srcPLLReg0 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg1
        {
            get { return srcPLLReg1; }
            set { srcPLLReg1 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg2
        {
            get { return srcPLLReg2; }
            set { srcPLLReg2 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg3
        {
            get { return srcPLLReg3; }
            set { srcPLLReg3 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg4
        {
            get { return srcPLLReg4; }
            set { srcPLLReg4 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg5
        {
            get { return srcPLLReg5; }
            set { srcPLLReg5 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg6
        {
            get { return srcPLLReg6; }
            set { srcPLLReg6 = value; InformParentUpdateNeeded(); }
        }

        public uint SrcPLLReg7
        {
            get { return srcPLLReg7; }
            set { srcPLLReg7 = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// The LO registers mirror the source registers one to one and use separate fields.
        /// </summary>
        public uint LOPLLReg0
        {
            get { return loPLLReg0; }
            set { loPLLReg0 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg1
        {
            get { return loPLLReg1; }
            set { loPLLReg1 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg2
        {
            get { return loPLLReg2; }
            set { loPLLReg2 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg3
        {
            get { return loPLLReg3; }
            set { loPLLReg3 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg4
        {
            get { return loPLLReg4; }
            set { loPLLReg4 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg5
        {
            get { return loPLLReg5; }
            set { loPLLReg5 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg6
        {
            get { return loPLLReg6; }
            set { loPLLReg6 = value; InformParentUpdateNeeded(); }
        }

        public uint LOPLLReg7
        {
            get { return loPLLReg7; }
            set { loPLLReg7 = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// A 16-bit value stored as given, with notification.
        /// </summary>
        public ushort SrcOuputAttenVal
        {
            get { return srcOuputAttenVal; }
            set { srcOuputAttenVal = value; InformParentUpdateNeeded(); }
        }

        public ushort SrcPreesterDACVal
        {
            get { return srcPreesterDACVal; }
            set { srcPreesterDACVal = value; InformParentUpdateNeeded(); }
        }

        public ushort LOPreesterDACVal
        {
            get { return loPreesterDACVal; }
            set { loPreesterDACVal = value; InformParentUpdateNeeded(); }
        }

        public ushort A1IFDACVal
        {
            get { return a1IFDACVal; }
            set { a1IFDACVal = value;  InformParentUpdateNeeded(); }
        }

        public ushort B1IFDACVal
        {
            get { return b1IFDACVal; }
            set { b1IFDACVal = value; InformParentUpdateNeeded(); }
        }

        public ushort B2IFDACVal
        {
            get { return b2IFDACVal; }
            set { b2IFDACVal = value; InformParentUpdateNeeded(); }
        }

        public ushort RefPretuneDACVal
        {
            get { return refPretuneDACVal; }
            set { refPretuneDACVal = value; InformParentUpdateNeeded(); }
        }

        /// <summary>
        /// The source and LO divider values are stored independently, and neither changes the
        /// other.
        /// </summary>
        public ushort SrcPLDDivVal
        {
            get { return srcPLDDivVal; }
            set { srcPLDDivVal = value; InformParentUpdateNeeded(); }
        }

        public ushort LOPLDDivVal
        {
            get { return loPLDDivVal; }
            set { loPLDDivVal = value; InformParentUpdateNeeded(); }
        }

        #endregion
    }
}
