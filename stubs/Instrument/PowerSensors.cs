// Stand-in for the instrument's power sensor and AutoCal module access (Mobius_USB_Interface, AC_SerialIO): one simulated USB power
// sensor is attached, at the simulated instrument's port, and one GPIB power meter reads the same port; no AutoCal module is attached.
using System;
using System.Collections.Generic;
using System.IO;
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
    /// <summary>Serial link to an AutoCal module.</summary>
    public class AutoCalSerialPort
    {
        private readonly string portName;

        /// <summary>Link on the port the module enumerates on.</summary>
        public AutoCalSerialPort() : this(null)
        {
        }

        /// <summary>Link on the given port.</summary>
        public AutoCalSerialPort(string portName)
        {
            this.portName = portName;
        }

        /// <summary>True while the link is open.</summary>
        public bool IsOpen { get; private set; }

        /// <summary>Opens the link; throws when no module is attached.</summary>
        public void Open()
        {
            throw new IOException("No AutoCal module is attached" + (string.IsNullOrEmpty(portName) ? "." : " on " + portName + "."));
        }

        /// <summary>Closes the link.</summary>
        public void Close()
        {
            IsOpen = false;
        }

        /// <summary>Writes characters to the module.</summary>
        public void Write(char[] buffer, int offset, int count)
        {
            throw new InvalidOperationException("The AutoCal port is not open.");
        }

        /// <summary>Reads one character from the module.</summary>
        public int ReadChar()
        {
            throw new InvalidOperationException("The AutoCal port is not open.");
        }
    }
}
