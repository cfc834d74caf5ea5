/*
 * Holds the fixed values the measurement code shares: version strings, storage locations, hardware
 * register bit masks, receiver and S-parameter measurement masks, per-instrument limits for
 * points, power, frequency and IF bandwidth, and display defaults. Const members are fixed at
 * compile time. The static fields are assigned once, in textual order, when the type is
 * initialized, so each file path that appends a name to XMLfilePath or to a serialization root
 * sees that root already set. Static fields that are not readonly, such as Is100KSetup, the folder
 * paths and the shared arrays, are process-wide state: any caller can overwrite them, and every
 * later reader sees the new value.
 */
namespace VallaLio
{
	using System;
	using System.Drawing;
	using System.IO;
	using CenterSpace.NMath.Core;
    using VallaLio.Impl;
    using ObneTec;

	/// <summary>constants used for internal use in the mt project</summary>
	[Serializable]
	
	internal class IntMTConstants
	{
		/// <summary>
		/// Uses the same four-number "x.x.xxxf#" form as the firmware strings below, while
		/// LastBackwardCompatibleVersion keeps three numbers. Plain string order would put
		/// "1.10.0f0" before "1.2.0f0", so any ordering check has to split the numbers out and
		/// compare them field by field.
		/// </summary>
		public const string SoftwareVersion = "2.0.0f1";
		public const string LastBackwardCompatibleVersion = "1.0.0";		// Always a Series of 3 numbers "1.2.345"
		public const string LastFirmwareCompatibleVersion = "1.0.0f0";		// Always formatted as "x.x.xxxf#" to indicate a 4 piece version number.
		/// <summary>
		/// Together with LastFirmwareCompatibleVersion this gives a lower and an upper firmware
		/// string in the same format. The Krakatoa pair that follows is a separate range.
		/// </summary>
		public const string CurrentFirmwareCompatibleVersion = "1.1.0f0";
		public const string LastFirmwareKrakatoaCompatibleVersion = "1.0.0f1";		// Always formatted as "x.x.xxxf#" to indicate a 4 piece version number.
		public const string CurrentFirmwareKrakatoaCompatibleVersion = "1.0.0f0";

		/// <summary>
		/// Starts false and can be set at run time, but the path fields below are computed only
		/// once, during type initialization. Changing this flag later does not recompute any of
		/// them.
		/// </summary>
		public static bool Is100KSetup = false;
        /// <summary>
        /// Each folder comes from Utlities.getPath with a PATHCONSTANTS key. If one of these calls
        /// throws, the type fails to initialize, and every later access to a static field of
        /// IntMTConstants throws TypeInitializationException. Consts are inlined and keep working.
        /// </summary>
        public static string XMLfilePath = Utlities.getPath(Utlities.PATHCONSTANTS.SERIALIZATION); 
        public static string AutocalFolderPath = Utlities.getPath(Utlities.PATHCONSTANTS.AUTOCAL);
        public static string ManualCalFolderPath = Utlities.getPath(Utlities.PATHCONSTANTS.MANUALCAL);
        public static string TempFolderPath = Utlities.getPath(Utlities.PATHCONSTANTS.TEMP);
        public static string DependenciesFolderPath = Utlities.getPath(Utlities.PATHCONSTANTS.DEPENDENCIES);
        public static string DataFilePath = Utlities.getPath(Utlities.PATHCONSTANTS.DATAFILES);
        public static string FlatPowerCalPath = Utlities.getPath(Utlities.PATHCONSTANTS.FLATPOWERCAL);
        public static string LinearPowerCalPath = Utlities.getPath(Utlities.PATHCONSTANTS.LINEARPOWERCAL);
        /// <summary>
        /// Unlike its neighbours, this is built from the common application data folder plus a
        /// fixed backslash-separated subpath, and it has no trailing separator. Appending a file
        /// name therefore needs Path.Combine or an added backslash.
        /// </summary>
        public static string RendalorVNAPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Documents\\National Instruments\\RENROTIX";
        public static string HelpSystemPath = Utlities.getPath(Utlities.PATHCONSTANTS.HELPSYSTEM);
        public static string StartupPath = Utlities.getPath(Utlities.PATHCONSTANTS.STARTUP);
        /// <summary>
        /// These two roots do end in a backslash, so the factory cal paths below append file names
        /// directly. They are static readonly rather than const, so textual order matters. If they
        /// were declared after their users, those users would be built from null and end up as just
        /// "FactoryRFCal.xml".
        /// </summary>
        public static readonly string ONEHUNDREDK_SERIALIZATION_PATH = "C:\\Program Files\\Rendalor Company\\VectorStar_100k\\Dependencies\\Serialization\\";
        public static readonly string TWENTYFIVEK_SERIALIZATION_PATH = "C:\\Program Files\\Rendalor Company\\VectorStar\\Dependencies\\Serialization\\";

        // File paths
        public static string SerialNumFilePath = XMLfilePath + "SerialNumFile.xml";
        public static string ScrambleString = "<scramble-key>";
        /// <summary>
        /// Like SerialNumFilePath above, these are plain concatenations, so XMLfilePath must end in
        /// a separator to name a file inside that folder. A root of C:\Data\ gives
        /// C:\Data\InstrumentSettings.xml, while C:\Data would give C:\DataInstrumentSettings.xml.
        /// </summary>
        public static string InstrumentSettingFilePath = XMLfilePath + "InstrumentSettings.xml";
        public static string LastSetupFilePath = XMLfilePath + "LastSavedSetup.zip";
        public static string DefaultSetupFilePath = XMLfilePath + "DefaultSetup.zip";

        /// <summary>
        /// Setups are .zip files and settings are .xml files. The Preset and PowerOn setups each
        /// come as a plain and a User variant, side by side.
        /// </summary>
        public static string PresetSetupFilePath = XMLfilePath + "PresetSetup.zip";
        public static string PowerOnSetupFilePath = XMLfilePath + "PowerOnSetup.zip";
        public static string UserPresetSetupFilePath = XMLfilePath + "UserPresetSetup.zip";
        public static string UserPowerOnSetupFilePath = XMLfilePath + "UserPowerOnSetup.zip";

        public static string PowerUpSettingFilePath = XMLfilePath + "PowerUpSettings.xml";
        /// <summary>
        /// Has neither an extension nor a trailing separator, unlike the entries around it, so
        /// anything appended to it joins the last name directly.
        /// </summary>
        public static string TempZipFiles = XMLfilePath + "TempZip";
        public static string FactoryRFCalFilePath = XMLfilePath + "FactoryRFCal.xml";
        public static string FactoryRcvrCalFilePath = XMLfilePath + "FactoryRcvrCal.xml";
        /// <summary>
        /// These four point at fixed install roots rather than at XMLfilePath. They keep the same
        /// value whatever Utlities.getPath returns and whatever Is100KSetup holds.
        /// </summary>
        public static string FactoryRFCalFilePath25KPath = TWENTYFIVEK_SERIALIZATION_PATH + "FactoryRFCal.xml";
        public static string FactoryRFCalFilePath100KPath = ONEHUNDREDK_SERIALIZATION_PATH + "FactoryRFCal.xml";
        public static string FactoryRcvrCalFilePath25KPath = TWENTYFIVEK_SERIALIZATION_PATH + "FactoryRcvrCal.xml";
        public static string FactoryRcvrCalFilePath100KPath = ONEHUNDREDK_SERIALIZATION_PATH + "FactoryRcvrCal.xml";
        
        public static string DiagnosticPsswd = "<diagnostic-password>"; 

        //DSP Register Settings

        public const uint VNACR1_DIV1_DIS_A = 0x00000001;
        public const uint VNACR1_DIVA_EN_A = 0x00000002;
        public const uint VNACR1_DIVA_SW1_A = 0x00000004;
        public const uint VNACR1_DIVB_EN_A = 0x00000008;
        public const uint VNACR1_OUTGT4G_B = 0x00000010;
        public const uint VNACR1_OUTGT4G_A = 0x00000020;
        public const uint VNACR1_DIVB_SW1_A = 0x00000040;
        public const uint VNACR1_DIVC_EN_A = 0x00000080;
        public const uint VNACR1_OUTGT1pt5G_A = 0x00000100;
        public const uint VNACR1_VNA_ON = 0x00000200;
        public const uint VNACR1_RCV_ON = 0x00000400;
        public const uint VNACR1_PLLDAC_SH = 0x00000800;
        public const uint VNACR1_DBLR_EN_B = 0x00001000;
        public const uint VNACR1_OUTGT1pt5G_B = 0x00002000;
        public const uint VNACR1_HIPWR_EN_B = 0x00004000;
        public const uint VNACR1_MEDPWR_EN_B = 0x00008000;
        public const uint VNACR1_DIVA_EN_B = 0x00010000;
        public const uint VNACR1_DIVA_SW1_B = 0x00020000;
        public const uint VNACR1_DIVB_EN_B = 0x00040000;
        public const uint VNACR1_DIVB_SW1_B = 0x00080000;
        public const uint VNACR1_DIV1_DIS_B = 0x00100000;
        public const uint VNACR1_DIVC_EN_B = 0x00200000;
        public const uint VNACR1_HIPWR_EN_A = 0x00400000;
        public const uint VNACR1_DBLR_EN_A = 0x00800000;
        public const uint VNACR1_MEDPWR_EN_A = 0x01000000;
        public const uint VNACR1_BSRC_ON = 0x02000000;
        public const uint VNACR1_ASRC_ON = 0x04000000;
        public const uint VNACR1_REFPLL_LE = 0x08000000;
        public const uint VNACR1_REF_TUNE_SEL1 = 0x10000000;
        public const uint VNACR1_PLLDAC_SH_RFB = 0x20000000;

        /// <summary>
        /// VNACR2 leaves bits 7, 8, 19 and 20 (0x80, 0x100, 0x80000, 0x100000) unnamed, so a word
        /// built only from these constants keeps those bits zero. The highest named bit is 26.
        /// </summary>
        public const uint VNACR2_A1A2_B_10DB_L = 0x00000001;
        public const uint VNACR2_A1A2_B_20DB_L = 0x00000002;
        public const uint VNACR2_FORWARD_SEL = 0x00000004;
        public const uint VNACR2_B2_30DB_SEL = 0x00000008;
        public const uint VNACR2_HOLD = 0x00000010;
        public const uint VNACR2_B1_SEL_B = 0x00000020;
        public const uint VNACR2_B2_SEL_B = 0x00000040;
        public const uint VNACR2_B1A1_B_10DB_L = 0x00000200;
        public const uint VNACR2_B1A1_B_20DB_L = 0x00000400;
        public const uint VNACR2_B2A2_B_10DB_L = 0x00000800;
        public const uint VNACR2_B2A2_B_20DB_L = 0x00001000;
        public const uint VNACR2_A1A2_ENABLE = 0x00002000;
        public const uint VNACR2_B1A1_ENABLE = 0x00004000;
        public const uint VNACR2_B2A2_ENABLE = 0x00008000;
        public const uint VNACR2_B1_30DB_SEL = 0x00010000;
        public const uint VNACR2_B1_SEL_A = 0x00020000;
        public const uint VNACR2_B2_SEL_A = 0x00040000;
        public const uint VNACR2_A1A2_A_10DB_L = 0x00200000;
        public const uint VNACR2_A1A2_A_20DB_L = 0x00400000;
        public const uint VNACR2_B1A1_A_10DB_L = 0x00800000;
        public const uint VNACR2_B1A1_A_20DB_L = 0x01000000;
        public const uint VNACR2_B2A2_A_10DB_L = 0x02000000;
        public const uint VNACR2_B2A2_A_20DB_L = 0x04000000;

        /// <summary>
        /// Written with six hex digits but still uint single-bit masks. Bit 6 (0x40) is unnamed,
        /// and the highest bit is 18 (0x040000).
        /// </summary>
        public const uint VNACR3_REF_TUNE_SEL0 = 0x000001;
        public const uint VNACR3_LFEN = 0x000002;
        public const uint VNACR3_LFHP = 0x000004;
        public const uint VNACR3_LFMP = 0x000008;
        public const uint VNACR3_LFPWR = 0x000010;
        public const uint VNACR3_A1_30DB_SEL = 0x000020;
        public const uint VNACR3_A1_SELB = 0x000080;
        public const uint VNACR3_A2_30DB_SEL = 0x000100;
        public const uint VNACR3_L_FILTB_BYP = 0x000200;
        public const uint VNACR3_LF_B1_15DB_SEL = 0x000400;
        public const uint VNACR3_LF_B2_15DB_SEL = 0x000800;
        public const uint VNACR3_LF_FWD_15DB_L = 0x001000;
        public const uint VNACR3_LF_REV_15DB_L = 0x002000;
        public const uint VNACR3_LF_A12_15DB_SEL = 0x004000;
        public const uint VNACR3_GT750MHZ = 0x008000;
        public const uint VNACR3_EN_10_7 = 0x010000;
        public const uint VNACR3_PA_ON = 0x020000;
        public const uint VNACR3_REVERSE_SEL = 0x040000;

        #region Instrument Specific Parameters
        /// <summary>
        /// Both channel limits are 1, and TSChannel further down is fixed to CHAN_1.
        /// </summary>
        public const int MaxChannelsCreated = 1;
		public const int MaxChannels = 1;
		
		/// <summary>
		/// Point ceilings differ per instrument family, while MinNumPoint (2) is the shared floor.
		/// MaxNumPointMFGC (401) is a separate, lower ceiling.
		/// </summary>
		public const int MaxNumPointVesuvius = 3201;
		public const int MaxNumPointKrakatoa = 20001;
		public const int MaxNumPointVectorStar = 25000;
		/// <summary>
		/// Being const, the instrument type is compiled into every use and cannot change at run
		/// time the way Is100KSetup can.
		/// </summary>
		public const MTEnum.InstrumentType InstrumentType = MTEnum.InstrumentType.VESUVIUS;
		/// <summary>
		/// 4096 is 2^12.
		/// </summary>
		public const int MaxAvgFactor = 4096;
		
		//values for the USB id of the Vector Star
		public const string USBProduct = "FFD0";
		public const string USBVendor = "0B5B";

		// Dwg specification value. Actual limits determined in MSCAL.DLL
		public const int DfltExtSrc1Address = 4;
		public const int DfltExtSrc2Address = 5;
		public const int DfltExtSrc3Address = 2;
		public const int DfltExtSrc4Address = 3;
		#endregion Instrument Specific Parameters
		
		#region Vector Star specific
		// Boolean constants
		public const bool SUCCESS = true;
		public const bool FAIL = false;

		// for deleting array values
		public const short TERMINATOR = -1;
		/// <summary>
		/// The power sentinel is 9999 rather than -1 because -1 lies inside the valid power ranges
		/// below (for example -30..30), so it could not mark an empty slot. The short and index
		/// sentinels use -1.
		/// </summary>
		public const float PWRTERMINATOR = 9999;
		public const short INDEXTERMINATOR = -1;

		public const int MaxNumPointMFGC = 401;
		public const int MinCwPoint = 1;

		/// <summary>
		/// MinCwPoint (1) is lower than MinNumPoint (2), and a default segment starts at that
		/// minimum of 2.
		/// </summary>
		public const int MinNumPoint = 2;
		public const int DfltSegNumPoint = 2;
		
		/// <summary>
		/// Each family has its own power bounds. Vesuvius tops out at 5, while Krakatoa and
		/// VectorStar reach 30, and all three bottom out at -30.
		/// </summary>
		public const float DfltSrcPowerFor70GHz = -5;
		public const float MinSrcPowerKrakatoa = -30;
		public const float MaxSrcPowerKrakatoa = 30;

		public const float MinSrcPowerVesuvius = -30;
		public const float MaxSrcPowerVesuvius = 5;

		public const float MinSrcPowerVectorStar = -30;
		public const float MaxSrcPowerVectorStar = 30;

		/// <summary>
		/// The external source range of -110..20 is far wider than any internal source range, none
		/// of which goes below -30 or above 30.
		/// </summary>
		public const float MaxExtSrcPower = 20;	
		public const float MinExtSrcPower = -110;
		public const float MinPowerStep = 1;
		public const float DfltSrcPower = 0;
		public const float DfltAtten = 0;
		/// <summary>
		/// Attenuation runs 0..50 and defaults to the minimum, 0.
		/// </summary>
		public const float MaxAtten = 50;
		public const float MinAtten = 0;

		// Public constant for acknowledging only External Sources. Used when polling the VNA periodically
		public const short MaxExtSrcs = 4;
		public const short MaxIntSrcs = 2;
		public const float MinPowerOffset = -100;
		public const float MaxPowerOffset = 100;
		/// <summary>
		/// The (float) cast is required because 0.01 is a double literal, and a const float cannot
		/// be initialized from a double without it. MinPowerSpan (0.02) is exactly two of these
		/// steps.
		/// </summary>
		public const float MinPowerStepSize = (float)0.01;
		public const float MinPowerSpan = (float)0.02;
		// This is the max src power if the extender module is being used
		public const float MinDfltSrcPower = -20;
		/// <summary>
		/// The Krakatoa default range of -30..10 sits inside its source range of -30..30.
		/// </summary>
		public const float MinDfltSrcPowerKrakatoa = -30;
		public const float MaxDfltSrcPowerKrakatoa = 10;
		// Min and Max GPIB address
		public const short MinGpibAddress = 0;
		public const short MaxGpibAddress = 30;
		// Min and Max GPIB addresses for ext srcs. These are the restrictions returned from the V*S
		// We are forcing the use of an external controller
		public const short MinExtSrcGpibAddress = 1;
		/// <summary>
		/// The external-source range starts at 1, so it excludes address 0, which MinGpibAddress
		/// still allows for the bus in general.
		/// </summary>
		public const short MaxExtSrcGpibAddress = 30;

		//IF BW values
		public const float IFBW_P1HZ = 	(float)0.1;
		public const float IFBW_P3HZ = 	(float)0.3;
		public const float IFBW_P5HZ = 	(float)0.5;
		public const float IFBW_P7HZ = 	(float)0.7;
		public const int IFBW_1HZ = 	1;
		public const int IFBW_3HZ = 	3;
		public const int IFBW_5HZ = 	5;
		public const int IFBW_7HZ = 	7;
		public const int IFBW_10HZ = 	10;
		public const int IFBW_30HZ = 	30;
		public const int IFBW_50HZ = 	50;
		public const int IFBW_70HZ = 	70;
		public const int IFBW_100HZ = 	100;
		public const int IFBW_300HZ = 	300;
		public const int IFBW_500HZ = 	500;
		public const int IFBW_700HZ = 	700;
		public const int IFBW_1KHZ = 	1000;
		public const int IFBW_3KHZ = 	3000;
		public const int IFBW_5KHZ = 	5000;
		public const int IFBW_7KHZ = 	7000;
		public const int IFBW_10KHZ = 	10000;
		public const int IFBW_30KHZ = 	30000;
		public const int IFBW_50KHZ = 	50000;
		public const int IFBW_70KHZ = 	70000;
		public const int IFBW_100KHZ = 	100000;
		public const int IFBW_300KHZ = 	300000;
		public const int IFBW_500KHZ = 	500000;
		public const int IFBW_700KHZ = 	700000;
		public const int IFBW_1MHZ = 1000000;
		
		//specific values per instrument
		public const int IFBW_MinValKrakatoa = 10;
		public const int IFBW_MaxValKrakatoa = 500000;
		public const int IFBW_MinValVesuvius = 10;
		public const int IFBW_MaxValVesuvius = 30000;
		public const int IFBW_MinValVectorStar = 1;
		public const int IFBW_MaxValVectorStar = 1000000;
		
		//corresonding IF BW values in the DSP code
		public const int IFBW_1MHZ_DSP = 	1;
		public const int IFBW_700KHZ_DSP =	70;
		public const int IFBW_500KHZ_DSP = 	50;
		public const int IFBW_300KHZ_DSP = 	30;
		public const int IFBW_100KHZ_DSP = 	10;
		public const int IFBW_70KHZ_DSP = 	700;
		public const int IFBW_50KHZ_DSP = 	500;
		public const int IFBW_30KHZ_DSP = 	300;
		public const int IFBW_10KHZ_DSP = 	100;
		public const int IFBW_7KHZ_DSP = 	8500;
		public const int IFBW_5KHZ_DSP = 	6500;
		public const int IFBW_3KHZ_DSP = 	4500;
		public const int IFBW_1KHZ_DSP = 1500;
		public const int IFBW_700HZ_DSP = 85000;
		public const int IFBW_500HZ_DSP = 65000;
		public const int IFBW_300HZ_DSP = 45000;
		public const int IFBW_100HZ_DSP = 	15000;
		public const int IFBW_70HZ_DSP = 	850000;
		public const int IFBW_50HZ_DSP = 	650000;
		public const int IFBW_30HZ_DSP = 	450000;
		public const int IFBW_10HZ_DSP = 	150000;
		public const int IFBW_7HZ_DSP =	8500000;
		public const int IFBW_5HZ_DSP = 	6500000;
		public const int IFBW_3HZ_DSP = 	4500000;
		public const int IFBW_1HZ_DSP = 1500000;

		// Sweep Constants
		// Used for the workspace counter.
		// This allows us to guess at the number of points to collect
		// until an intial discovery is completed
		public const short PtsToCollectDivisor = 10;
		
		/// <summary>
		/// Both counts are short. MaxNumPtsToCollect (100) is the upper bound beside the
		/// early-processing count of 15.
		/// </summary>
		public const short PtsToCollectUntilProcessing = 15;
		public const short MaxNumPtsToCollect = 100;

		// Measurement definitions
		public const ushort NoMeas = 0;
		public const ushort MeasA1B1B2 =		0x0031;
		public const ushort MeasA2B1B2 =		0x0032;
        /// <summary>
        /// MeasA1A2B1B2 has the value 0x33, the same as MeasAllSparam and MeasAllSparamP12. Code
        /// branching on a mask cannot tell these apart, and a switch cannot list two of them as
        /// separate cases, because duplicate case values do not compile.
        /// </summary>
        public const ushort MeasA1A2B1B2 = 0x0033;
		public const ushort MeasA1B1 =			0x0011;
		public const ushort MeasA1A2 =			0x0003;
		public const ushort MeasA1B2 =			0x0021;
		public const ushort MeasB1B2 =			0x0030;
		public const ushort MeasA2B1 =			0x0012;
		public const ushort MeasA2B2 =			0x0022;
        public const ushort MeasA1A2B1 =        0x0013;
        public const ushort MeasA1A2B2 =        0x0023;
        public const ushort MeasA1B3 =			0x0041;
        public const ushort MeasA1B4 =			0x0081;
        public const ushort MeasA2B3 =			0x0042;
        public const ushort MeasA2B4 =			0x0082;
        public const ushort MeasA3B1 =			0x0014;
        public const ushort MeasA3B2 =			0x0024;
        public const ushort MeasA3B3 =			0x0044;
        public const ushort MeasA3B4 =			0x0084;
        public const ushort MeasA4B1 =			0x0018;
        public const ushort MeasA4B2 =			0x0028;
        public const ushort MeasA4B3 =			0x0048;
        public const ushort MeasA4B4 =			0x0088;
        public const ushort MeasA1A3 =			0x0005;
        public const ushort MeasA1A4 =			0x0009;
        public const ushort MeasA2A3 =			0x0006;
        public const ushort MeasA2A4 =			0x000A;
        public const ushort MeasA3A4 =			0x000C;
        public const ushort MeasB1B3 =			0x0050;
        public const ushort MeasB1B4 =			0x0090;
        public const ushort MeasB2B3 =			0x0060;
        public const ushort MeasB2B4 =			0x00A0;
        public const ushort MeasB3B4 =			0x00C0;

		//Measurement definitions for the multiport switches from MP
		public const ushort MeasA1B1B2_mp70 = 0x0031;
		public const ushort MeasA2B1B2_mp70 = 0x0032;
		public const ushort MeasA3B1B2_mp70 = 0x0034;
		public const ushort MeasA4B1B2_mp70 = 0x0038;
		public const ushort MeasA1B1B3_mp70 = 0x0051;
		public const ushort MeasA2B1B3_mp70 = 0x0052;
		public const ushort MeasA3B1B3_mp70 = 0x0054;
		public const ushort MeasA4B1B3_mp70 = 0x0058;
		public const ushort MeasA1B1B4_mp70 = 0x0091;
		public const ushort MeasA2B1B4_mp70 = 0x0092;
		public const ushort MeasA3B1B4_mp70 = 0x0094;
		public const ushort MeasA4B1B4_mp70 = 0x0098;
		public const ushort MeasA1B2B3_mp70 = 0x0061;
		public const ushort MeasA2B2B3_mp70 = 0x0062;
		public const ushort MeasA3B2B3_mp70 = 0x0064;
		public const ushort MeasA4B2B3_mp70 = 0x0068;
		public const ushort MeasA1B2B4_mp70 = 0x00A1;
		public const ushort MeasA2B2B4_mp70 = 0x00A2;
		public const ushort MeasA3B2B4_mp70 = 0x00A4;
		public const ushort MeasA4B2B4_mp70 = 0x00A8;
		public const ushort MeasA1B3B4_mp70 = 0x00C1;
		public const ushort MeasA2B3B4_mp70 = 0x00C2;
		public const ushort MeasA3B3B4_mp70 = 0x00C4;
		public const ushort MeasA4B3B4_mp70 = 0x00C8;

		/// <summary>
		/// Four-receiver forms set two A bits and two B bits; for example, MeasA2A4B1B3_mp70 = 0x02
		/// | 0x08 | 0x10 | 0x40 = 0x5A.
		/// </summary>
		public const ushort MeasA1A3B1B2_mp70 = 0x0035;
		public const ushort MeasA1A4B1B2_mp70 = 0x0039;
		public const ushort MeasA2A3B1B2_mp70 = 0x0036;
		public const ushort MeasA2A4B1B2_mp70 = 0x003A;
		public const ushort MeasA1A3B1B3_mp70 = 0x0055;
		public const ushort MeasA1A4B1B3_mp70 = 0x0059;
		public const ushort MeasA2A3B1B3_mp70 = 0x0056;
		public const ushort MeasA2A4B1B3_mp70 = 0x005A;
		public const ushort MeasA1A3B1B4_mp70 = 0x0095;
		public const ushort MeasA1A4B1B4_mp70 = 0x0099;
		public const ushort MeasA2A3B1B4_mp70 = 0x0096;
		public const ushort MeasA2A4B1B4_mp70 = 0x009A;
		public const ushort MeasA1A3B2B3_mp70 = 0x0065;
		public const ushort MeasA1A4B2B3_mp70 = 0x0069;
		public const ushort MeasA2A3B2B3_mp70 = 0x0066;
		public const ushort MeasA2A4B2B3_mp70 = 0x006A;
		public const ushort MeasA1A3B2B4_mp70 = 0x00A5;
		public const ushort MeasA1A4B2B4_mp70 = 0x00A9;
		public const ushort MeasA2A3B2B4_mp70 = 0x00A6;
		public const ushort MeasA2A4B2B4_mp70 = 0x00AA;
		public const ushort MeasA1A3B3B4_mp70 = 0x00C5;
		public const ushort MeasA1A4B3B4_mp70 = 0x00C9;
		public const ushort MeasA2A3B3B4_mp70 = 0x00C6;
		public const ushort MeasA2A4B3B4_mp70 = 0x00CA;
		/// <summary>
		/// These equal the plain MeasA1A2 (0x03) and MeasA3A4 (0x0C).
		/// </summary>
		public const ushort MeasA1A2_mp70 = 0x0003;
		public const ushort MeasA3A4_mp70 = 0x000C;

		// Multiport Measurement definitions
		public const ushort MeasS11 =	0x0011;
		public const ushort MeasS22 =	0x0022;
		public const ushort MeasS21 =	0x0021;
		public const ushort MeasS12 =	0x0012;
		public const ushort MeasS13 =	0x0014;
		public const ushort MeasS14 =	0x0018;
		public const ushort MeasS23 =	0x0024;
		public const ushort MeasS24 =	0x0028;
		public const ushort MeasS31 =	0x0041;
		public const ushort MeasS32 =	0x0042;
		public const ushort MeasS33 =	0x0044;
		public const ushort MeasS34 =	0x0048;
		public const ushort MeasS41 =	0x0081;
		public const ushort MeasS42 =	0x0082;
		public const ushort MeasS43 =	0x0084;
		public const ushort MeasS44 =	0x0088;

		/// <summary>
		/// These sets are ORs of single S-parameter masks: MeasAllSparamP12 = 0x11 | 0x12 | 0x21 |
		/// 0x22 = 0x33, and P13 = 0x55. MeasAllSparamMultiPort sets all eight bits, covering every
		/// pair among four ports.
		/// </summary>
		public const ushort MeasAllSparam =	0x0033;
		public const ushort MeasAllSparamMultiPort =	0x00FF;
		// measurements for 8 port test sets
		public const ushort MeasAllSparamP12 =	0x0033;	// 3 reflections 1 thru
		public const ushort MeasAllSparamP13 =	0x0055;
		public const ushort MeasAllSparamP14 =	0x0099;
		public const ushort MeasAllSparamP23 =	0x0066;
		public const ushort MeasAllSparamP24 =	0x00AA;
		public const ushort MeasAllSparamP34 =	0x00CC;

		// Update the 3 thru measurments for 3 port S11
		public const ushort MeasAllSparamP123 =	0x0077;	// 6 reflections 3 thrus
		public const ushort MeasAllSparamP124 =	0x00BB;
		public const ushort MeasAllSparamP134 =	0x00DD;
		public const ushort MeasAllSparamP234 =	0x00EE;

		// Small floating point offset to avoid round off errors in doubles
		public const double FudgeDouble = 5.0E-16;
		public const double FudgeFreq = 1.0E-1;
		public const double FudgePower = 1.0E-5;
		/// <summary>
		/// Smoothing may take the full 0..100 percent, while aperture is capped at 20 percent.
		/// </summary>
		public const float MaxSmoothingPercentage = 100;
		public const float MinSmoothingPercentage = 0;
		public const float MaxAperturePercentage = 20;
		public const float MinAperturePercentage = 0;

		// Common channel related constants

		public const float MaxResolution = 1000000;
		/// <summary>
		/// Each trace format has its own resolution bounds: log runs 0.001..1000 and group delay
		/// 1e-13..1e9.
		/// </summary>
		public const float MaxLogResolution = 1000;
		public const float MinLogResolution = (float) 0.001;
		public const float MinPhaseResolution = (float) 0.01;
		public const float MinResolution = (float) 0.00001;
		public const float MaxGrpDelayResolution = 1.0E9f;
		public const float MinGrpDelayResolution = 1.0E-13f;
		/// <summary>
		/// The reference line range 0..30 reaches MaxNumberOfDivision (30). Divisions run 4..30 and
		/// default to 10.
		/// </summary>
		public const int MaxRefLine = 30;
		public const int MinRefLine = 0;

		/// <summary>
		/// The float nearest 999.99 is about 999.98999, slightly below 999.99. A double 999.99
		/// compared with MaxRefValue therefore counts as above the limit, while the same value held
		/// as a float compares equal.
		/// </summary>
		public const float MaxRefValue = (float) 999.99;
		public const float MinRefValue = - (float) 999.99;
		public const int MinNumberOfDivision = 4;
		public const int MaxNumberOfDivision = 30;
		public const int DfltNumberOfDivision = 10;

		public const float MinLinPolarRefValue = 1E-8f;
		public const float MinLinPolarResolution= 2E-9f;

		// Min and Max SW Exprs. The max represents a lower bound.
		public const float DfltImpedance = 50;
		public const double MaxResistive = 1E6;
		public const double MinResistive = 1E-3;
		public const double MaxReactive = 1E6;
		public const double MinReactive = -1E6;

		public const string DfltSerialString = "XXXXXX";

		// Constant frequencies supported by Vector Star Systems
		public const double LowFreqOptionStartFreqFudge = 40E3;
		public const double LowFreqOptionStartFreq = 70E3;

        public const double MS4642ALowFreq = 10E6;
		public const double MS4642AHighFreq = 20E9;
        public const double MS4642AHighFreqFudge = 20.2E9;
		public const float MS4642AMaxSrcPower = 30;
		public const float MS4642AMinSrcPower = -30;
		public const float MS4642ADfltSrcPower = 5;
		
		// We assume a heterodyne configuration for these systems
		public const double MS4644ALowFreq = 10E6;
		public const double MS4644AHighFreq = 40E9;
		public const double MS4644AHighFreqFudge = 40.5E9;
		public const float MS4644AMaxSrcPower = 30;
		public const float MS4644AMinSrcPower = -30;
		public const float MS4644ADfltSrcPower = 5;

		// We only deal with the heterodyne implementation
		public const double MS4645ALowFreq = 10E6;
		public const double MS4645AHighFreq = 50E9;
		public const double MS4645AHighFreqFudge = 50.5E9;
		public const float MS4645AMaxSrcPower = 30;
		public const float MS4645AMinSrcPower = -30;
		/// <summary>
		/// Both the 50E9 and the 70E9 entries carry a default of -3 and an Alt default of -10.
		/// </summary>
		public const float MS4645ADfltSrcPower = -3;
    	public const float MS4645ADfltSrcPowerAlt = -10;

		// We only deal with the heterodyne implementation
		public const double MS4647ALowFreq = 10E6;
		public const double MS4647AHighFreq = 70E9;
		public const double MS4647AHighFreqFudge = 70E9;
		public const float MS4647AMaxSrcPower = 30;
		public const float MS4647AMinSrcPower = -30;
		public const float MS4647ADfltSrcPower = -3;
    	public const float MS4647ADfltSrcPowerAlt = -10;

		public const double VesuviusLowFreq = 10E6;
		public const double VesuviusHighFreq = 6E9;
		/// <summary>
		/// 05 is a plain decimal 5, because C# has no octal literals, so this matches
		/// MaxSrcPowerVesuvius above.
		/// </summary>
		public const float VesuviusMaxSrcPower = 05;
		public const float VesuviusMinSrcPower = -30;
		public const float VesuviusDfltSrcPower = 5;

		public const double KrakatoaLowFreq = 50E3;
		/// <summary>
		/// The preset start of 300E3 sits above the lowest allowed frequency of 50E3.
		/// </summary>
		public const double KrakatoaPresetLowFreq = 300E3;
		public const double KrakatoaHighFreq = 8.5E9;
		public const float KrakatoaMaxSrcPower = 30;
		public const float KrakatoaMinSrcPower = -30;
		public const float KrakatoaDfltSrcPower = 5;

		// min src set after changing the IntMTConstants.IntMTConstants.MinSrcPowerKrakatoa to -60
		public const float CondorMinSrcPower	= -60;

		/// <summary>
		/// Intervals are in milliseconds: 60 s × 1000 = 60000, and OneDayInterval is 24 × 3600 ×
		/// 1000 = 86400000.
		/// </summary>
		public const double OneMinuteInterval	= 60000;
		public const double FiveMinuteInterval	= 300000;
		public const double OneHourInterval		= 3600000;
		public const double TwoHourInterval		= 7200000;
		public const double FifteenMinuteInterval = 900000;
		public const double ThirtyMinuteInterval = 1800000;
		public const double OneDayInterval     = 86400000;

		// Ascii codes for PLL lock status
		public const string Src1OffstLck = "D";			// used for offset of source1
		public const string Src1MainLck = "F";
		public const string Lo1OffstLck = "C";
		public const string Lo1MainLck = "E";
		public const string Lo1HetLck = "B";
		public const string DDSRefLck = "A";
		public const string Src1AlcStatus = "G";		// this is for using power loss cal
		public const string Src1AlcStatusString = "Src1 ALC Unleveled";
		public const string Src1HetLck = "H";

        #endregion Vector Star specific

		//added for TimeSweep
		public const double MaxTSFreqRange = 1E11;
        //changed for MS46524B
		public const uint MaxDacNumber = 65535;	// max number for DDS source on RCVR board # = 2^16 - 1
		public const MTEnum.ChannelEnum TSChannel = MTEnum.ChannelEnum.CHAN_1;
		/// <summary>
		/// For the time-sweep mode, the Vesuvius default of 20 equals its maximum, and the range
		/// -50..20 reaches lower than the swept limit of -30.
		/// </summary>
		public const float VesuviusTSMinSrcPower = -50;	
		public const float VesuviusTSMaxSrcPower = 20;
		public const float VesuviusTSDfltSrcPower = 20;
        //these are in db's; due to minimum step size of 0.01
        public const float MinTSSrcPower = -50;		// no dfltSrcPwr db read 
		public const float MaxTSSrcPower = 30;
 
        /// <summary>
        /// Krakatoa time-sweep power matches the generic MinTSSrcPower..MaxTSSrcPower range of
        /// -50..30.
        /// </summary>
        public const float KrakatoaTSMinSrcPower = -50;		
        public const float KrakatoaTSMaxSrcPower = 30;
        //Segment
		public const int  MinSegment = 1;
		public const int  MaxSegment = 50;
		public const uint DFLTSegmentNumPoints = 15;

		public const float MinRcvrVal = (float)1.0E-6;
		public const double  RcvrFreqForMMBB = 12.35E6;
		public const double BBBreakFreq = 67E9;	// breakpoint for BB harmonic measrement corrections
		public const double MinTimeDomainSpan = 1E-13;

		/// <summary>
		/// The Kaiser-Bessel beta has only a lower bound here, while the Dolph-Chebyshev gamma is
		/// bounded to 0..200. Both defaults (0.5 and 40) lie inside their ranges.
		/// </summary>
		public const double MinKaiserBesselBeta = 0;
		public const double MinDolphChebyshevGamma = 0;
		public const double MaxDolphChebyshevGamma = 200;
		public const double DfltKaiserBesselBeta = 0.5;
		public const double DfltDolphChebyshevGamma = 40;

        /// <summary>
        /// Number of points contained in each of the calibration tableX values.
        /// </summary>
        public const int FactoryRcvrCalNumPoints = 1601; //Number of points contained in each of the calibration tableX values.

		/// <summary>
		/// Loss is bounded at ±1000, and the phase offset at ±360, one full turn either way.
		/// </summary>
		public const double MaxRefPlaneLoss = 1000;
		public const double MinRefPlaneLoss = -1000;
		public const float MaxRefPlanePhaseOffset = 360;
		public const float MinRefPlanePhaseOffset = -360;

		/// <summary>
		/// Four is also the number of ports the measurement masks can name, with one bit per port
		/// in each nibble.
		/// </summary>
		public const int MaxPortWithExtTestSet = 4;

        /// <summary>
        /// If caldata is more than this value, autocal the data because it was taken with 45/50
        /// instead of the condor.
        /// </summary>
        public const double HighCondorFreq = 120E9;
        
        /// <summary>
        /// These are static fields rather than const because const accepts only built-in numeric,
        /// bool, char and string types and enums. Since they are not readonly, assigning to one
        /// changes the value every later reader sees.
        /// </summary>
        public static CenterSpace.NMath.Core.FloatComplex OneComplex = new FloatComplex(1.0f,0.0f);
		public static CenterSpace.NMath.Core.FloatComplex ZeroComplex = new FloatComplex(0.0f,0.0f);
		/// <summary>
		/// Holds 15 entries at the 1 and 3 steps of each decade, from 0.1 to 1e6; the 5 and 7
		/// bandwidths among the IFBW_ constants are absent. The array is shared and its elements
		/// are writable by any caller.
		/// </summary>
		public static double [] IFBWList = new double [] {0.1, 0.3, 1.0, 3.0, 10.0, 30.0, 100.0, 300.0, 1.0E3, 3.0E3, 10.0E3, 30.0E3, 100.0E3, 300.0E3, 1.0E6};

		/// <summary>
		/// Holds 16 entries: four named colors followed by twelve RGB values. Index 16 or above
		/// throws IndexOutOfRangeException.
		/// </summary>
		public static Color [] TraceColor = new Color[]{Color.Yellow,
																Color.LightGreen,
																Color.Cyan,
																Color.Magenta,
																Color.FromArgb(255, 127, 0),
																Color.FromArgb(127, 191, 0),
																Color.FromArgb(0, 191, 127),
																Color.FromArgb(0, 127, 255),
																Color.FromArgb(127, 0, 255),
																Color.FromArgb(255, 63, 127),
																Color.FromArgb(191, 159, 0),
																Color.FromArgb(191, 191, 63),
																Color.FromArgb(0, 159, 191),
																Color.FromArgb(63, 63, 255),
																Color.FromArgb(191, 31, 191),
																Color.FromArgb(127, 0, 255)};

		// ActionTypes
		public enum ActionType : int {
										   /// <summary>
										   /// Explicit values keep System at 0 and Channel at 1
										   /// whatever the member order. An ActionType left at its
										   /// default, 0, reads as System.
										   /// </summary>
										   System = 0,
										   Channel = 1,
									   };
	}
}
