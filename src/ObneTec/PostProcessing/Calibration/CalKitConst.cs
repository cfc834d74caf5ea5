// Calibration kit identifiers of ObneTec.PostProcessing.Calibration and the kit labels indexed by them.
using System;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Identifiers of the calibration kits and their display labels.</summary>
    public static class CalKitConst
    {
        #region SOLX

        /// <summary>SOLX kit ids: coax kits from K1 to K11, microstrip kits from Thru351 to Flush351.</summary>
        public enum SOLXConnectorId
        {
            K1, SMA, GPC3POINT5, TWOPOINTFOUR, TNC, SEVEN_OVER_SIXTEEN, N75, GPC7, K, N, V, W1,
            LIGHTNING, LIGHTNING2, LIGHTNING3, LIGHTNING4, LIGHTNING5, LIGHTNING6, LIGHTNING7, LIGHTNING8,
            TypeN, TypeNCompression, APC7, TYPEN, ThruAdapter, K50_Female, K11 = K50_Female,
            X1000F, Thru351 = X1000F, ConnectorTypeMicroN50 = X1000F,
            X1000P, X200P, X25, MIL292F, MIL344F, PC275, PC35, DBSEXED, Microstrip_FWM, Flush351,
            ConnectorTypeCoaxN50 = N
        }

        /// <summary>Key of the SOLX coax kits: a SOLXConnectorId of the coax range.</summary>
        [Serializable]
        public struct SOLXCoaxialConnectorId
        {
            private readonly SOLXConnectorId id;

            private SOLXCoaxialConnectorId(SOLXConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The SMA kit.</summary>
            public static readonly SOLXCoaxialConnectorId SMA = SOLXConnectorId.SMA;
            /// <summary>The SMA kit.</summary>
            public static readonly SOLXCoaxialConnectorId SMA50 = SOLXConnectorId.SMA;
            /// <summary>The GPC3POINT5 kit.</summary>
            public static readonly SOLXCoaxialConnectorId GPC3POINT5 = SOLXConnectorId.GPC3POINT5;
            /// <summary>The GPC3POINT5 kit.</summary>
            public static readonly SOLXCoaxialConnectorId FmGpc3p5 = SOLXConnectorId.GPC3POINT5;
            /// <summary>The K kit.</summary>
            public static readonly SOLXCoaxialConnectorId K = SOLXConnectorId.K;
            /// <summary>The W1 kit.</summary>
            public static readonly SOLXCoaxialConnectorId K2_4mm = SOLXConnectorId.W1;
            /// <summary>The K kit.</summary>
            public static readonly SOLXCoaxialConnectorId KConn2p92 = SOLXConnectorId.K;
            /// <summary>The TWOPOINTFOUR kit.</summary>
            public static readonly SOLXCoaxialConnectorId FmF2p4 = SOLXConnectorId.TWOPOINTFOUR;
            /// <summary>The V kit.</summary>
            public static readonly SOLXCoaxialConnectorId VConn2p4 = SOLXConnectorId.V;
            /// <summary>The N kit.</summary>
            public static readonly SOLXCoaxialConnectorId N = SOLXConnectorId.N;
            /// <summary>The N kit.</summary>
            public static readonly SOLXCoaxialConnectorId Nconn50 = SOLXConnectorId.N;
            /// <summary>The N75 kit.</summary>
            public static readonly SOLXCoaxialConnectorId Nconn75 = SOLXConnectorId.N75;
            /// <summary>The TNC kit.</summary>
            public static readonly SOLXCoaxialConnectorId TNC50 = SOLXConnectorId.TNC;
            /// <summary>The SEVEN_OVER_SIXTEEN kit.</summary>
            public static readonly SOLXCoaxialConnectorId SevenSixteen = SOLXConnectorId.SEVEN_OVER_SIXTEEN;
            /// <summary>The GPC7 kit.</summary>
            public static readonly SOLXCoaxialConnectorId MGpc7 = SOLXConnectorId.GPC7;
            /// <summary>The W1 kit.</summary>
            public static readonly SOLXCoaxialConnectorId W1 = SOLXConnectorId.W1;
            /// <summary>The LIGHTNING kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING = SOLXConnectorId.LIGHTNING;
            /// <summary>The LIGHTNING2 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING2 = SOLXConnectorId.LIGHTNING2;
            /// <summary>The LIGHTNING3 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING3 = SOLXConnectorId.LIGHTNING3;
            /// <summary>The LIGHTNING4 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING4 = SOLXConnectorId.LIGHTNING4;
            /// <summary>The LIGHTNING5 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING5 = SOLXConnectorId.LIGHTNING5;
            /// <summary>The LIGHTNING6 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING6 = SOLXConnectorId.LIGHTNING6;
            /// <summary>The LIGHTNING7 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING7 = SOLXConnectorId.LIGHTNING7;
            /// <summary>The LIGHTNING8 kit.</summary>
            public static readonly SOLXCoaxialConnectorId LIGHTNING8 = SOLXConnectorId.LIGHTNING8;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SOLXConnectorId(SOLXCoaxialConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SOLXCoaxialConnectorId(SOLXConnectorId id)
            {
                return new SOLXCoaxialConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SOLXCoaxialConnectorId(int value)
            {
                return new SOLXCoaxialConnectorId((SOLXConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SOLXCoaxialConnectorId operator ++(SOLXCoaxialConnectorId key)
            {
                return new SOLXCoaxialConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SOLXCoaxialConnectorId a, SOLXCoaxialConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SOLXCoaxialConnectorId a, SOLXCoaxialConnectorId b)
            {
                return a.id >= b.id;
            }
        }

        /// <summary>Key of the SOLX microstrip kits: a SOLXConnectorId of the microstrip range.</summary>
        [Serializable]
        public struct SOLXMicrostripConnectorId
        {
            private readonly SOLXConnectorId id;

            private SOLXMicrostripConnectorId(SOLXConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The Thru351 kit.</summary>
            public static readonly SOLXMicrostripConnectorId Thru351 = SOLXConnectorId.Thru351;
            /// <summary>The Flush351 kit.</summary>
            public static readonly SOLXMicrostripConnectorId Flush351 = SOLXConnectorId.Flush351;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SOLXConnectorId(SOLXMicrostripConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SOLXMicrostripConnectorId(SOLXConnectorId id)
            {
                return new SOLXMicrostripConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SOLXMicrostripConnectorId(int value)
            {
                return new SOLXMicrostripConnectorId((SOLXConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SOLXMicrostripConnectorId operator ++(SOLXMicrostripConnectorId key)
            {
                return new SOLXMicrostripConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SOLXMicrostripConnectorId a, SOLXMicrostripConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SOLXMicrostripConnectorId a, SOLXMicrostripConnectorId b)
            {
                return a.id >= b.id;
            }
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

        /// <summary>SSST kit ids: coax kits from W1 to D800, microstrip kits from T1 to T3.</summary>
        public enum SSSTConnectorId
        {
            W1, LIGHTNING_M, LIGHTNING_2, LIGHTNING_3, LIGHTNING_4, LIGHTNING_5, LIGHTNING_6, LIGHTNING_7, LIGHTNING_8,
            CoaxW1, N_FEMALE_LOAD, D800,
            T1, MICROSTRIP_CONNECTOR = T1, Microstrip12mm = T1, T3
        }

        /// <summary>Key of the SSST coax kits: a SSSTConnectorId of the coax range.</summary>
        [Serializable]
        public struct SSSTCoaxialConnectorId
        {
            private readonly SSSTConnectorId id;

            private SSSTCoaxialConnectorId(SSSTConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The W1 kit.</summary>
            public static readonly SSSTCoaxialConnectorId W1 = SSSTConnectorId.W1;
            /// <summary>The LIGHTNING_M kit.</summary>
            public static readonly SSSTCoaxialConnectorId LIGHTNING_M = SSSTConnectorId.LIGHTNING_M;
            /// <summary>The LIGHTNING_2 kit.</summary>
            public static readonly SSSTCoaxialConnectorId LIGHTNING_2 = SSSTConnectorId.LIGHTNING_2;
            /// <summary>The LIGHTNING_3 kit.</summary>
            public static readonly SSSTCoaxialConnectorId LIGHTNING_3 = SSSTConnectorId.LIGHTNING_3;
            /// <summary>The W1 kit.</summary>
            public static readonly SSSTCoaxialConnectorId ThruAdapter = SSSTConnectorId.W1;
            /// <summary>The D800 kit.</summary>
            public static readonly SSSTCoaxialConnectorId D800 = SSSTConnectorId.D800;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SSSTConnectorId(SSSTCoaxialConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SSSTCoaxialConnectorId(SSSTConnectorId id)
            {
                return new SSSTCoaxialConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SSSTCoaxialConnectorId(int value)
            {
                return new SSSTCoaxialConnectorId((SSSTConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SSSTCoaxialConnectorId operator ++(SSSTCoaxialConnectorId key)
            {
                return new SSSTCoaxialConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SSSTCoaxialConnectorId a, SSSTCoaxialConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SSSTCoaxialConnectorId a, SSSTCoaxialConnectorId b)
            {
                return a.id >= b.id;
            }
        }

        /// <summary>Key of the SSST microstrip kits: a SSSTConnectorId of the microstrip range.</summary>
        [Serializable]
        public struct SSSTMicrostripConnectorId
        {
            private readonly SSSTConnectorId id;

            private SSSTMicrostripConnectorId(SSSTConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The T1 kit.</summary>
            public static readonly SSSTMicrostripConnectorId T1 = SSSTConnectorId.T1;
            /// <summary>The T3 kit.</summary>
            public static readonly SSSTMicrostripConnectorId T3 = SSSTConnectorId.T3;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SSSTConnectorId(SSSTMicrostripConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SSSTMicrostripConnectorId(SSSTConnectorId id)
            {
                return new SSSTMicrostripConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SSSTMicrostripConnectorId(int value)
            {
                return new SSSTMicrostripConnectorId((SSSTConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SSSTMicrostripConnectorId operator ++(SSSTMicrostripConnectorId key)
            {
                return new SSSTMicrostripConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SSSTMicrostripConnectorId a, SSSTMicrostripConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SSSTMicrostripConnectorId a, SSSTMicrostripConnectorId b)
            {
                return a.id >= b.id;
            }
        }

        /// <summary>SSST wave guide kits; the collection holds AT_A09003 to AT_Z09001.</summary>
        public enum SSSTWaveGuideKitId
        {
            AT_A09003 = WaveGuideIndex.AT_A09003,
            WR90_8_12_GHz = WaveGuideIndex.WR90_8_12_GHz,
            AT_Z09001 = WaveGuideIndex.AT_Z09001,
            AN = WaveGuideIndex.AN
        }

        /// <summary>SSLT kit ids, sharing the label table of the SSST ids: coax kits below SMA, microstrip from SMA.</summary>
        public enum SSLTConnectorId
        {
            W1, LIGHTNING_M, LIGHTNING_2, LIGHTNING_3, LIGHTNING_4, LIGHTNING_5, LIGHTNING_6, LIGHTNING_7, LIGHTNING_8,
            N50, _2pt4_mm, X30_PF, SMA, MICROSTRIP = SMA
        }

        /// <summary>Key of the SSLT coax kits: a SSLTConnectorId of the coax range.</summary>
        [Serializable]
        public struct SSLTCoaxialConnectorId
        {
            private readonly SSLTConnectorId id;

            private SSLTCoaxialConnectorId(SSLTConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The W1 kit.</summary>
            public static readonly SSLTCoaxialConnectorId Coax_APC7_50OHM = SSLTConnectorId.W1;
            /// <summary>The _2pt4_mm kit.</summary>
            public static readonly SSLTCoaxialConnectorId _2pt4_mm = SSLTConnectorId._2pt4_mm;
            /// <summary>The _2pt4_mm kit.</summary>
            public static readonly SSLTCoaxialConnectorId ThruAdapter = SSLTConnectorId._2pt4_mm;
            /// <summary>The X30_PF kit.</summary>
            public static readonly SSLTCoaxialConnectorId Coax_TypeSMA_2_4 = SSLTConnectorId.X30_PF;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SSLTConnectorId(SSLTCoaxialConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SSLTCoaxialConnectorId(SSLTConnectorId id)
            {
                return new SSLTCoaxialConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SSLTCoaxialConnectorId(int value)
            {
                return new SSLTCoaxialConnectorId((SSLTConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SSLTCoaxialConnectorId operator ++(SSLTCoaxialConnectorId key)
            {
                return new SSLTCoaxialConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SSLTCoaxialConnectorId a, SSLTCoaxialConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SSLTCoaxialConnectorId a, SSLTCoaxialConnectorId b)
            {
                return a.id >= b.id;
            }
        }

        /// <summary>Key of the SSLT microstrip kits: a SSLTConnectorId of the microstrip range.</summary>
        [Serializable]
        public struct SSLTMicrostripConnectorId
        {
            private readonly SSLTConnectorId id;

            private SSLTMicrostripConnectorId(SSLTConnectorId id)
            {
                this.id = id;
            }

            /// <summary>The SMA kit.</summary>
            public static readonly SSLTMicrostripConnectorId Microstrip_FullD_10X10_50OHM = SSLTConnectorId.SMA;
            /// <summary>The MICROSTRIP kit.</summary>
            public static readonly SSLTMicrostripConnectorId Microstrip_ForwardNoCal_40X40_50OHM = SSLTConnectorId.MICROSTRIP;

            /// <summary>The kit id this key stands for.</summary>
            public static implicit operator SSLTConnectorId(SSLTMicrostripConnectorId key)
            {
                return key.id;
            }

            /// <summary>The key of a kit id.</summary>
            public static implicit operator SSLTMicrostripConnectorId(SSLTConnectorId id)
            {
                return new SSLTMicrostripConnectorId(id);
            }

            /// <summary>The key of a numeric kit id.</summary>
            public static explicit operator SSLTMicrostripConnectorId(int value)
            {
                return new SSLTMicrostripConnectorId((SSLTConnectorId)value);
            }

            /// <summary>The key of the next kit id.</summary>
            public static SSLTMicrostripConnectorId operator ++(SSLTMicrostripConnectorId key)
            {
                return new SSLTMicrostripConnectorId(key.id + 1);
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator <=(SSLTMicrostripConnectorId a, SSLTMicrostripConnectorId b)
            {
                return a.id <= b.id;
            }

            /// <summary>Compares the kit ids.</summary>
            public static bool operator >=(SSLTMicrostripConnectorId a, SSLTMicrostripConnectorId b)
            {
                return a.id >= b.id;
            }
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
