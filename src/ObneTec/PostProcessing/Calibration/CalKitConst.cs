// Calibration kit identifiers of ObneTec.PostProcessing.Calibration and the kit labels indexed by them.
using System;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Identifiers of the calibration kits and their display labels.</summary>
    public static class CalKitConst
    {
        #region SOLX

        /// <summary>SOLX kit ids; coax kits run from K1 to K11, microstrip kits from Thru351 to Flush351.</summary>
        public enum SOLXConnectorId
        {
            K1, SMA, GPC3POINT5, TWOPOINTFOUR, TNC, SEVEN_OVER_SIXTEEN, N75, GPC7, K, N, V, W1,
            LIGHTNING, LIGHTNING2, LIGHTNING3, LIGHTNING4, LIGHTNING5, LIGHTNING6, LIGHTNING7, LIGHTNING8,
            TypeN, TypeNCompression, K50_Female, APC7, TYPEN, ThruAdapter, K11,
            Thru351, X1000F, X1000P, X200P, X25, MIL292F, MIL344F, PC275, PC35, DBSEXED, Microstrip_FWM, Flush351,
            ConnectorTypeCoaxN50, ConnectorTypeMicroN50
        }

        /// <summary>SOLX coaxial reference models, matched by position.</summary>
        public enum SOLXCoaxialConnectorId
        {
            SMA, SMA50, GPC3POINT5, FmGpc3p5, K, K2_4mm, KConn2p92, FmF2p4, VConn2p4, N, Nconn50, Nconn75,
            TNC50, SevenSixteen, MGpc7, W1,
            LIGHTNING, LIGHTNING2, LIGHTNING3, LIGHTNING4, LIGHTNING5, LIGHTNING6, LIGHTNING7, LIGHTNING8
        }

        /// <summary>SOLX microstrip reference models.</summary>
        public enum SOLXMicrostripConnectorId
        {
            Thru351 = SOLXConnectorId.Thru351,
            Flush351 = SOLXConnectorId.Flush351
        }

        /// <summary>SOLX wave guide kits; the collection holds WM137 to WR90.</summary>
        public enum SOLXWaveGuideKitId
        {
            WM137 = WaveGuideIndex.WM137,
            WR90 = WaveGuideIndex.WR90,
            P260 = WaveGuideIndex.P260
        }

        #endregion

        #region SSST and SSLT

        /// <summary>SSST kit ids; coax kits run from W1 to D800, microstrip kits from T1 to T3.</summary>
        public enum SSSTConnectorId
        {
            W1, LIGHTNING_M, LIGHTNING_2, LIGHTNING_3, LIGHTNING_4, LIGHTNING_5, LIGHTNING_6, LIGHTNING_7, LIGHTNING_8,
            CoaxW1, N_FEMALE_LOAD, ThruAdapter, D800,
            T1, MICROSTRIP_CONNECTOR, Microstrip12mm, T3
        }

        /// <summary>SSST coaxial kits, with the values of the matching SSSTConnectorId.</summary>
        public enum SSSTCoaxialConnectorId
        {
            W1 = SSSTConnectorId.W1,
            LIGHTNING_M = SSSTConnectorId.LIGHTNING_M,
            LIGHTNING_2 = SSSTConnectorId.LIGHTNING_2,
            LIGHTNING_3 = SSSTConnectorId.LIGHTNING_3,
            ThruAdapter = SSSTConnectorId.ThruAdapter,
            D800 = SSSTConnectorId.D800
        }

        /// <summary>SSST microstrip kits, with the values of the matching SSSTConnectorId.</summary>
        public enum SSSTMicrostripConnectorId
        {
            T1 = SSSTConnectorId.T1,
            T3 = SSSTConnectorId.T3
        }

        /// <summary>SSST wave guide kits; the collection holds AT_A09003 to AT_Z09001.</summary>
        public enum SSSTWaveGuideKitId
        {
            AT_A09003 = WaveGuideIndex.AT_A09003,
            WR90_8_12_GHz = WaveGuideIndex.WR90_8_12_GHz,
            AT_Z09001 = WaveGuideIndex.AT_Z09001,
            AN = WaveGuideIndex.AN
        }

        /// <summary>SSLT kit ids, sharing the label table of the SSST ids.</summary>
        public enum SSLTConnectorId
        {
            W1, LIGHTNING_M, LIGHTNING_2, LIGHTNING_3, LIGHTNING_4, LIGHTNING_5, LIGHTNING_6, LIGHTNING_7, LIGHTNING_8,
            SMA, N50, _2pt4_mm, X30_PF, MICROSTRIP
        }

        /// <summary>SSLT coaxial kits; the collection holds Coax_APC7_50OHM to Coax_TypeSMA_2_4.</summary>
        public enum SSLTCoaxialConnectorId
        {
            Coax_APC7_50OHM, _2pt4_mm, ThruAdapter, Coax_TypeSMA_2_4
        }

        /// <summary>SSLT microstrip kits; the collection holds both.</summary>
        public enum SSLTMicrostripConnectorId
        {
            Microstrip_FullD_10X10_50OHM, Microstrip_ForwardNoCal_40X40_50OHM
        }

        /// <summary>SSLT wave guide kits; the collection holds AT_A09001 to AT_Z09001.</summary>
        public enum SSLTWaveGuideKitId
        {
            AT_A09001 = WaveGuideIndex.AT_A09001,
            WR90 = WaveGuideIndex.WR90,
            WR112 = WaveGuideIndex.WR112,
            WR137 = WaveGuideIndex.WR137,
            WM137 = WaveGuideIndex.WM137,
            WM137_8_2 = WaveGuideIndex.WM137_8_2,
            WM137_12_4 = WaveGuideIndex.WM137_12_4,
            LIGHTNING = WaveGuideIndex.LIGHTNING,
            LIGHTNING2 = WaveGuideIndex.LIGHTNING2,
            LIGHTNING3 = WaveGuideIndex.LIGHTNING3,
            LIGHTNING4 = WaveGuideIndex.LIGHTNING4,
            LIGHTNING5 = WaveGuideIndex.LIGHTNING5,
            LIGHTNING6 = WaveGuideIndex.LIGHTNING6,
            LIGHTNING7 = WaveGuideIndex.LIGHTNING7,
            LIGHTNING8 = WaveGuideIndex.LIGHTNING8,
            AT_Z09001 = WaveGuideIndex.AT_Z09001
        }

        #endregion

        #region LRX and AC

        /// <summary>LRX wave guide kits; the collection holds AT_A08003 only.</summary>
        public enum LRXWaveGuideKitId
        {
            AT_A08003 = WaveGuideIndex.AT_A08003,
            AN = WaveGuideIndex.AN,
            UserDefinedWave = WaveGuideIndex.UserDefinedWave
        }

        /// <summary>AC connector ids.</summary>
        public enum ACConnectorId
        {
            ConnectorTypeCoaxN50, ConnectorTypeMicroN50, K2_4mm, ACU9G1
        }

        /// <summary>AC wave guide kits.</summary>
        public enum ACWaveGuideKitId
        {
            WR62
        }

        #endregion

        #region Microstrip kits and kit files

        /// <summary>Microstrip kits; the collection creates eleven ids from 0.</summary>
        public enum MicrostripKitId
        {
            NON_CALIBRATED, MicrostripKit10, MicrostripKit15, MicrostripKit25,
            RogersSubstrateRt5880_005, RogersSubstrateRt5880_0066, RogersSubstrateRt5880_025, AutoDetect
        }

        /// <summary>Connector read from a calibration kit file.</summary>
        public enum ConnetorId
        {
            UNKNOWN, SMA, GPC3POINT5, TWOPOINTFOUR, TNC, SEVEN_OVER_SIXTEEN, N75, GPC7, K, N, V, WR90, WR112, WR137, W1,
            LIGHTNING, LIGHTNING2, LIGHTNING3, LIGHTNING4, LIGHTNING5, LIGHTNING6, LIGHTNING7, LIGHTNING8
        }

        /// <summary>Standard model read from a calibration kit file.</summary>
        public enum ModelEnum
        {
            SHORT, OPEN, HPOFFSETSHORT1, HPOFFSETSHORT2, HPOFFSETSHORT3, WAVEGUIDE
        }

        #endregion

        #region Labels

        /// <summary>Positions of the wave guide kits in WaveGuideKitName, shared by all wave guide ids.</summary>
        private enum WaveGuideIndex
        {
            AT_A09001, AT_A09003, AT_A08003, WR90, WR90_8_12_GHz, WR112, WR137, WM137, WM137_8_2, WM137_12_4, P260,
            LIGHTNING, LIGHTNING2, LIGHTNING3, LIGHTNING4, LIGHTNING5, LIGHTNING6, LIGHTNING7, LIGHTNING8,
            AT_Z09001, AN, UserDefinedWave
        }

        /// <summary>Labels of the SOLX kits, indexed by SOLXConnectorId.</summary>
        public static readonly string[] SOLXKitName = Labels(0, typeof(SOLXConnectorId));

        /// <summary>Labels of the SSST and SSLT kits, indexed by SSSTConnectorId or SSLTConnectorId.</summary>
        public static readonly string[] SSSLTKitName = Labels(0, typeof(SSSTConnectorId), typeof(SSLTConnectorId));

        /// <summary>Labels of the wave guide kits, indexed by any wave guide kit id.</summary>
        public static readonly string[] WaveGuideKitName = Labels(0, typeof(WaveGuideIndex));

        /// <summary>Labels of the microstrip kits, indexed by MicrostripKitId.</summary>
        public static readonly string[] MicrostripKitName = Labels(11, typeof(MicrostripKitId));

        /// <summary>Builds a label per value from the member names, the first enum naming a value winning.</summary>
        private static string[] Labels(int minCount, params Type[] enums)
        {
            int count = minCount;
            foreach (Type t in enums)
            {
                foreach (object v in Enum.GetValues(t))
                {
                    count = Math.Max(count, Convert.ToInt32(v) + 1);
                }
            }
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                foreach (Type t in enums)
                {
                    if (names[i] == null && Enum.IsDefined(t, i))
                    {
                        names[i] = Enum.GetName(t, i).TrimStart('_').Replace('_', ' ');
                    }
                }
                if (names[i] == null)
                {
                    names[i] = i.ToString();
                }
            }
            return names;
        }

        #endregion
    }
}
