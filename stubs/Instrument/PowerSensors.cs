// Stand-in for the instrument's power sensor and AutoCal module access (Mobius_USB_Interface, AC_SerialIO): one simulated USB power
// sensor is attached, at the simulated instrument's port, and one GPIB power meter reads the same port; the AutoCal port has a plain
// simulated AutoCal module (a 40 GHz top shelf module, side A at port 1 and side B at port 2) whose switch commands connect its standards
// on the simulated bench.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using AC_Ham;
using ObneTec;

namespace Mobius_USB_Interface
{
    /// <summary>Finds the USB power sensors attached to the PC.</summary>
    public class USBPowerSensorManager
    {
        private readonly List<IPowerMeterControl> meters = new List<IPowerMeterControl> { new SimulatedPowerSensor() };
        /// <summary>The first attached meter is in use from the start.</summary>
        private int current = 0;

        /// <summary>Raised when the power meter in use changes.</summary>
        public event EventHandler<OneParamEventArg<IPowerMeterControl>> PowerMeterChangedEvent;

        /// <summary>The power meter in use, or null when none is attached.</summary>
        public IPowerMeterControl GetPowerMeterForCalibration()
        {
            return current >= 0 && current < meters.Count ? meters[current] : null;
        }

        /// <summary>The power meter with the given sensor ID, or null when it is not attached.</summary>
        public IPowerMeterControl GetPowerMeterForCalibration(int sensorID)
        {
            return SetPowerMeterUsingMeterID(sensorID) ? meters[sensorID] : null;
        }

        /// <summary>Display names of the attached meters.</summary>
        public List<string> GetListOfAvailaleMeters()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < meters.Count; i++)
            {
                names.Add(DisplayString(i));
            }
            return names;
        }

        /// <summary>Number of attached meters.</summary>
        public void GetEnumeratedPowerMeters(out int numPowerMeters)
        {
            numPowerMeters = meters.Count;
        }

        /// <summary>Display name of a meter; empty when it is not attached.</summary>
        public void GetPowerMeterDisplayString(int sensorNumber, out string powerMeterString)
        {
            powerMeterString = sensorNumber >= 0 && sensorNumber < meters.Count ? DisplayString(sensorNumber) : string.Empty;
        }

        /// <summary>Display name of the meter in use; empty when none.</summary>
        public void GetPowerMeterDisplayString(out string powerMeterString)
        {
            GetPowerMeterDisplayString(current, out powerMeterString);
        }

        /// <summary>ID and COM port of the meter in use; -1 when none.</summary>
        public void GetCurrentPowerMeterIDandComPort(out int powerMeterId, out int comPort)
        {
            powerMeterId = current;
            GetPowerMeterComPort(current, out comPort);
        }

        /// <summary>COM port of a meter; -1 when it is not attached.</summary>
        public void GetPowerMeterComPort(int sensorID, out int comPort)
        {
            comPort = sensorID >= 0 && sensorID < meters.Count ? sensorID + 1 : -1;
        }

        /// <summary>Selects the meter with the given ID; false when it is not attached.</summary>
        public bool SetPowerMeterUsingMeterID(int sensorID)
        {
            if (sensorID < 0 || sensorID >= meters.Count)
            {
                return false;
            }
            if (sensorID != current)
            {
                current = sensorID;
                EventHandler<OneParamEventArg<IPowerMeterControl>> handler = PowerMeterChangedEvent;
                if (handler != null)
                {
                    handler(this, new OneParamEventArg<IPowerMeterControl>(meters[current]));
                }
            }
            return true;
        }

        /// <summary>Selects the meter on the given COM port; false when none is there.</summary>
        public bool SetPowerMeterUsingComPort(int comPort)
        {
            return SetPowerMeterUsingMeterID(comPort - 1);
        }

        private static string DisplayString(int index)
        {
            return "USB Power Sensor " + (index + 1).ToString();
        }
    }

    /// <summary>
    /// A USB power sensor connected to the simulated instrument's test port: it reads the source's uncorrected output less the loss
    /// of the test port cable, which grows with the square root of frequency.
    /// </summary>
    internal class SimulatedPowerSensor : IPowerMeterControl
    {
        /// <summary>Uncorrected output of the simulated source in dBm.</summary>
        private const double SourceLevel = 0.0;
        /// <summary>Loss of the test port cable in dB at 1 GHz.</summary>
        private const double CableLossAt1GHz = 0.5;
        private double frequency = 1e9;

        /// <summary>Reads the power in dBm at the given frequency in Hz (0 keeps the last frequency).</summary>
        public float ReadPower(double frequency)
        {
            if (frequency > 0)
            {
                this.frequency = frequency;
            }
            return (float)(SourceLevel - CableLossAt1GHz * Math.Sqrt(this.frequency / 1e9));
        }
    }

    /// <summary>Finds the GPIB power meters on the bus: one meter is connected, at the simulated instrument's port.</summary>
    public class GPIBPowerSensorManager
    {
        /// <summary>The power meter found on the bus.</summary>
        public IPowerMeterControl GetPowerMeterForCalibration()
        {
            return new SimulatedPowerSensor();
        }
    }
}

namespace AC_SerialIO
{
    /// <summary>Serial link to the AutoCal module.</summary>
    public class AutoCalSerialPort
    {
        /// <summary>Replies of the module not read yet.</summary>
        private readonly Queue<char> replies = new Queue<char>();

        /// <summary>Link on the port the module enumerates on.</summary>
        public AutoCalSerialPort() : this(null)
        {
        }

        /// <summary>Link on the given port.</summary>
        public AutoCalSerialPort(string portName)
        {
        }

        /// <summary>True while the link is open.</summary>
        public bool IsOpen { get; private set; }

        /// <summary>Opens the link to the module.</summary>
        public void Open()
        {
            IsOpen = true;
        }

        /// <summary>Closes the link.</summary>
        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>Writes characters to the module, which answers each of them.</summary>
        public void Write(char[] buffer, int offset, int count)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The AutoCal port is not open.");
            }
            for (int i = offset; i < offset + count; i++)
            {
                foreach (char c in SimulatedAutoCalModule.Receive(buffer[i]))
                {
                    replies.Enqueue(c);
                }
            }
        }

        /// <summary>Reads one character from the module.</summary>
        public int ReadChar()
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The AutoCal port is not open.");
            }
            if (replies.Count == 0)
            {
                throw new TimeoutException("The AutoCal module sent nothing.");
            }
            return replies.Dequeue();
        }
    }

    /// <summary>
    /// The simulated AutoCal module: it answers every character with its handshake ('(', a 40 GHz top shelf module), the type query 't'
    /// also with its switch type and '#' also with its serial number; a switch command ('s', then 'o' and a relay number per relay
    /// operated) connects the standards of the relay state at its sides on the simulated bench.
    /// </summary>
    public static class SimulatedAutoCalModule
    {
        /// <summary>Handshake of a 40 GHz top shelf module.</summary>
        private const char Handshake = '(';
        /// <summary>Serial number the module reports.</summary>
        public const string SerialNumber = "SIM00001";
        /// <summary>The standards each relay state connects at side A (port 1) and side B (port 2); the thru states join the sides.</summary>
        private static readonly Dictionary<string, PortTermination[]> States = new Dictionary<string, PortTermination[]>
        {
            { "so1o2o3o4", new[] { PortTermination.Short, PortTermination.Short } },
            { "so2o3o4", new[] { PortTermination.Open, PortTermination.Short } },
            { "so1o2o4", new[] { PortTermination.Short, PortTermination.Open } },
            { "so3o4", new[] { PortTermination.Load, PortTermination.Short } },
            { "so1o4", new[] { PortTermination.Short, PortTermination.Load } },
            { "so2o3", new[] { PortTermination.Load, PortTermination.Short } },
            { "so1o2", new[] { PortTermination.Short, PortTermination.Load } },
            { "so3", new[] { PortTermination.Load, PortTermination.Short } },
            { "so1", new[] { PortTermination.Short, PortTermination.Load } },
            { "so2o4", new[] { PortTermination.Thru, PortTermination.Thru } },
            { "so4", new[] { PortTermination.Thru, PortTermination.Thru } },
            { "so2", new[] { PortTermination.Thru, PortTermination.Thru } },
            { "s", new[] { PortTermination.Thru, PortTermination.Thru } }
        };
        private static readonly StringBuilder command = new StringBuilder();

        /// <summary>Takes one character and returns the module's reply.</summary>
        internal static string Receive(char c)
        {
            if (c == 's')
            {
                command.Length = 0;
            }
            if (c == 's' || (command.Length > 0 && (c == 'o' || char.IsDigit(c))))
            {
                command.Append(c);
                PortTermination[] state;
                if (States.TryGetValue(command.ToString(), out state))
                {
                    SimulatedBench.Port1 = state[0];
                    SimulatedBench.Port2 = state[1];
                }
            }
            else
            {
                command.Length = 0;
            }
            return Handshake + (c == 't' ? "0" : c == '#' ? SerialNumber : string.Empty);
        }

        /// <summary>
        /// Writes the module's characterization file (the XML elements the characterization reader reads) for the given frequencies: the
        /// reflections of its open, short and loads at both sides and the S-parameters of its thrus, from the standards it connects.
        /// </summary>
        public static void WriteCharacterization(string path, double start, double stop, int points)
        {
            StringBuilder freq = new StringBuilder();
            for (int i = 0; i < points; i++)
            {
                freq.Append((i > 0 ? "\n" : string.Empty) + (start + (points > 1 ? i * (stop - start) / (points - 1) : 0)).ToString("R", CultureInfo.InvariantCulture));
            }
            StringBuilder xml = new StringBuilder("<AutoCal><Version>1</Version><Serial>" + SerialNumber + "</Serial><Module.Type>TopShelf40</Module.Type>");
            xml.Append("<Assurance.True>False</Assurance.True><Start>" + start.ToString("R", CultureInfo.InvariantCulture) + "</Start><Stop>");
            xml.Append(stop.ToString("R", CultureInfo.InvariantCulture) + "</Stop><Deltaf>" + (points > 1 ? (stop - start) / (points - 1) : 0).ToString("R", CultureInfo.InvariantCulture));
            xml.Append("</Deltaf><NumberPts>" + points + "</NumberPts><FreqList>" + freq + "</FreqList>");
            string[] loads = { "so3o4", "so2o3", "so3" };
            for (int k = 0; k < 3; k++)
            {
                Element(xml, "Load" + (k + 1) + ".L", States[loads[k]][0], start, stop, points);
                Element(xml, "Load" + (k + 1) + ".R", States[loads[k]][0], start, stop, points);
                if (k == 0)
                {
                    foreach (string name in new[] { "Open", "Short" })
                    {
                        PortTermination standard = name == "Open" ? States["so2o3o4"][0] : States["so2o3o4"][1];
                        Element(xml, name + ".L", standard, start, stop, points);
                        Element(xml, name + ".R", standard, start, stop, points);
                    }
                }
            }
            string[] thrus = { "so2o4", "so4", "so2", "s" };
            for (int k = 0; k < 4; k++)
            {
                // A thru reflects what both sides see and passes all.
                Element(xml, "Thru" + (k + 1) + ".11", States[thrus[k]][0], start, stop, points);
                Element(xml, "Thru" + (k + 1) + ".12", null, start, stop, points);
                Element(xml, "Thru" + (k + 1) + ".21", null, start, stop, points);
                Element(xml, "Thru" + (k + 1) + ".22", States[thrus[k]][0], start, stop, points);
            }
            File.WriteAllText(path, xml.Append("</AutoCal>").ToString());
        }

        /// <summary>Writes the reflection of a standard at each frequency (null: the transmission 1 of a thru).</summary>
        private static void Element(StringBuilder xml, string name, PortTermination? standard, double start, double stop, int points)
        {
            xml.Append("<" + name + ">");
            for (int i = 0; i < points; i++)
            {
                double f = start + (points > 1 ? i * (stop - start) / (points - 1) : 0);
                System.Numerics.Complex value = standard.HasValue ? SimulatedDevice.Termination(standard.Value, 0, f) : 1;
                xml.Append((i > 0 ? "\n" : string.Empty) + value.Real.ToString("R", CultureInfo.InvariantCulture) + ", " + value.Imaginary.ToString("R", CultureInfo.InvariantCulture));
            }
            xml.Append("</" + name + ">");
        }
    }
}
