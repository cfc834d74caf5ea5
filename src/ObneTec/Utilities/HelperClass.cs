/*
 * Translates mixed-mode port-pair and single-ended port enum values into physical port enum
 * values. Two switch tables first turn each value into plain port numbers from 1 to 4, and ToPort
 * then turns those numbers into PortNumberEnum values. The public methods differ only in how they
 * fail: the ref-based setters leave their targets untouched when the input is not in a table,
 * while GetPortEnumFromSingleton throws instead. Every table hit goes through ToPort, so a new
 * pair or port needs a case in the matching Try method, and a port number above 4 would also need
 * a case in ToPort.
 */
using System;

namespace ObneTec.Utilities
{
    /// <summary>
    /// Maps mixed-mode port pairs and single-ended ports to physical ports.
    /// </summary>
    public static class HelperClass
    {
        /// <summary>
        /// Sets the two physical ports of a pair; ports of an unmapped pair are left unchanged.
        /// </summary>
        public static void GetIndividualPortPair(ref MTEnum.PortNumberEnum portA, ref MTEnum.PortNumberEnum portB, MTEnum.MixedModePortPairEnum pair)
        {
            // The locals receive the table's port numbers. For example, Cross_Port3_2 yields first
            // 3 and second 2, so portA becomes Port3 and portB becomes Port2.
            int first;
            int second;
            if (TryGetPairPorts(pair, out first, out second))
            {
                portA = ToPort(first);
                portB = ToPort(second);
            }
        }

        /// <summary>
        /// Sets the physical port of a single-ended port; an unmapped value leaves it unchanged.
        /// </summary>
        public static void GetSingletonPortPair(ref MTEnum.PortNumberEnum port, MTEnum.MixedModeSingleEndedPortEnum singleton)
        {
            int number;
            if (TryGetSingletonPort(singleton, out number))
            {
                port = ToPort(number);
            }
        }

        /// <summary>
        /// Physical port of a single-ended port.
        /// </summary>
        public static MTEnum.PortNumberEnum GetPortEnumFromSingleton(MTEnum.MixedModeSingleEndedPortEnum singleton)
        {
            int number;
            if (!TryGetSingletonPort(singleton, out number))
            {
                // Unlike GetSingletonPortPair, this method has no caller value it could keep, so
                // an unmapped port raises an exception instead of returning a default.
                throw new ArgumentOutOfRangeException("singleton", singleton, "Not a single-ended test port");
            }
            return ToPort(number);
        }

        private static bool TryGetPairPorts(MTEnum.MixedModePortPairEnum pair, out int first, out int second)
        {
            // Several names map to the same pair; PORT12, PAIR1, PortPair1 and Cross_Port1_2 all
            // give 1 and then 2. The order of the two numbers matters, because Cross_Port2_1 and
            // PORT21 give the reverse.
            switch (pair)
            {
                case MTEnum.MixedModePortPairEnum.PORT12:
                case MTEnum.MixedModePortPairEnum.PAIR1:
                case MTEnum.MixedModePortPairEnum.PortPair1:
                case MTEnum.MixedModePortPairEnum.Cross_Port1_2:
                    first = 1; second = 2; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port1_3: first = 1; second = 3; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port1_4: first = 1; second = 4; return true;
                case MTEnum.MixedModePortPairEnum.PORT21:
                case MTEnum.MixedModePortPairEnum.Cross_Port2_1:
                    first = 2; second = 1; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port2_3: first = 2; second = 3; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port2_4: first = 2; second = 4; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port3_2: first = 3; second = 2; return true;
                case MTEnum.MixedModePortPairEnum.PORT34:
                case MTEnum.MixedModePortPairEnum.PAIR3:
                case MTEnum.MixedModePortPairEnum.Cross_Port3_4:
                    first = 3; second = 4; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port4_1: first = 4; second = 1; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port4_2: first = 4; second = 2; return true;
                case MTEnum.MixedModePortPairEnum.Cross_Port4_3: first = 4; second = 3; return true;
                // The zeros only satisfy the out parameters. Every caller checks the false result
                // and never passes them to ToPort.
                default:
                    first = 0; second = 0; return false;
            }
        }

        private static bool TryGetSingletonPort(MTEnum.MixedModeSingleEndedPortEnum singleton, out int number)
        {
            // Ports 3 and 4 each accept three spellings, but ports 1 and 2 accept only the
            // SingleEndedPort_ forms.
            switch (singleton)
            {
                case MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port1: number = 1; return true;
                case MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port2: number = 2; return true;
                case MTEnum.MixedModeSingleEndedPortEnum.Port3:
                case MTEnum.MixedModeSingleEndedPortEnum.PORT3:
                case MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port3:
                    number = 3; return true;
                case MTEnum.MixedModeSingleEndedPortEnum.Port4:
                case MTEnum.MixedModeSingleEndedPortEnum.PORT4:
                case MTEnum.MixedModeSingleEndedPortEnum.SingleEndedPort_Port4:
                    number = 4; return true;
                default:
                    number = 0; return false;
            }
        }

        private static MTEnum.PortNumberEnum ToPort(int number)
        {
            // Any number other than 1, 2 or 3 becomes Port4. The Try methods only ever pass 1 to
            // 4, so the default serves as the case for 4.
            switch (number)
            {
                case 1: return MTEnum.PortNumberEnum.Port1;
                case 2: return MTEnum.PortNumberEnum.Port2;
                case 3: return MTEnum.PortNumberEnum.Port3;
                default: return MTEnum.PortNumberEnum.Port4;
            }
        }
    }
}
