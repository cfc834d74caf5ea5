// Stand-in for the instrument's board drivers (DriverWrapper_Vesuvius, DriverWrapper_Krakatoa, Rendalor.Devices.Driver): device info of the simulated boards.
using System.Collections.Generic;
using Rendalor.Devices.Driver;

namespace DriverWrapper_Vesuvius
{
    /// <summary>Result of a Vesuvius driver call.</summary>
    public enum WD_Vesuvius_RetType
    {
        /// <summary>The call succeeded.</summary>
        WD_VESUVIUS_RET_SUCCESS,
        /// <summary>No registered device has the given ID.</summary>
        WD_VESUVIUS_RET_DEVICE_NOT_FOUND
    }

    /// <summary>Driver of the Vesuvius board.</summary>
    public static class VesuviusDriverWrapper
    {
        /// <summary>Firmware 1.1.0f0, packed as major.depth.minor, phase and release.</summary>
        private const uint FirmwareRev = 0x0110C000;
        /// <summary>Oldest host version the firmware works with: 1.0.1f0.</summary>
        private const uint OldestCompatibleFwRev = 0x0101C000;
        private static readonly HashSet<uint> unregistered = new HashSet<uint>();

        /// <summary>Device information of a board.</summary>
        public struct WD_Vesuvius_Device_Info
        {
            /// <summary>Packed firmware version.</summary>
            public uint dwFirmwareRev;
            /// <summary>Packed oldest compatible version.</summary>
            public uint dwOldestCompatibleFwRev;
        }

        /// <summary>Reads the device information of a registered board.</summary>
        public static WD_Vesuvius_RetType WD_Vesuvius_GetDeviceInfo(uint deviceId, out WD_Vesuvius_Device_Info info)
        {
            info = new WD_Vesuvius_Device_Info();
            lock (unregistered)
            {
                if (unregistered.Contains(deviceId))
                {
                    return WD_Vesuvius_RetType.WD_VESUVIUS_RET_DEVICE_NOT_FOUND;
                }
            }
            info.dwFirmwareRev = FirmwareRev;
            info.dwOldestCompatibleFwRev = OldestCompatibleFwRev;
            return WD_Vesuvius_RetType.WD_VESUVIUS_RET_SUCCESS;
        }

        /// <summary>Releases a board.</summary>
        public static WD_Vesuvius_RetType WD_Vesuvius_UnRegisterDevice(uint deviceId)
        {
            lock (unregistered)
            {
                return unregistered.Add(deviceId) ? WD_Vesuvius_RetType.WD_VESUVIUS_RET_SUCCESS : WD_Vesuvius_RetType.WD_VESUVIUS_RET_DEVICE_NOT_FOUND;
            }
        }
    }
}

namespace DriverWrapper_Krakatoa
{
    /// <summary>Driver of the Krakatoa board.</summary>
    public static class KrakatoaDriverWrapper
    {
        /// <summary>Firmware 1.0.0f3, packed as major.depth.minor, phase and release.</summary>
        private const uint FirmwareRev = 0x0100C003;
        /// <summary>Oldest host version the firmware works with: 1.0.0f1.</summary>
        private const uint OldestCompatibleFwRev = 0x0100C001;
        private static readonly HashSet<uint> unregistered = new HashSet<uint>();

        /// <summary>Reads the device information of a registered board.</summary>
        public static DriverConstants.WD_Driver_RetType WD_Driver_GetDeviceInfo(uint deviceId, out DriverConstants.WD_Driver_Device_Info info)
        {
            info = new DriverConstants.WD_Driver_Device_Info();
            lock (unregistered)
            {
                if (unregistered.Contains(deviceId))
                {
                    return DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_DEVICE_NOT_FOUND;
                }
            }
            info.dwFirmwareRev = FirmwareRev;
            info.dwOldestCompatibleFwRev = OldestCompatibleFwRev;
            return DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_SUCCESS;
        }

        /// <summary>Releases a board.</summary>
        public static DriverConstants.WD_Driver_RetType WD_Driver_UnRegisterDevice(uint deviceId)
        {
            lock (unregistered)
            {
                return unregistered.Add(deviceId) ? DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_SUCCESS : DriverConstants.WD_Driver_RetType.WD_DRIVER_RET_DEVICE_NOT_FOUND;
            }
        }
    }
}

namespace Rendalor.Devices.Driver
{
    /// <summary>Types shared by the board drivers.</summary>
    public static class DriverConstants
    {
        /// <summary>Result of a driver call.</summary>
        public enum WD_Driver_RetType
        {
            /// <summary>The call succeeded.</summary>
            WD_DRIVER_RET_SUCCESS,
            /// <summary>No registered device has the given ID.</summary>
            WD_DRIVER_RET_DEVICE_NOT_FOUND
        }

        /// <summary>Device information of a board.</summary>
        public struct WD_Driver_Device_Info
        {
            /// <summary>Packed firmware version.</summary>
            public uint dwFirmwareRev;
            /// <summary>Packed oldest compatible version.</summary>
            public uint dwOldestCompatibleFwRev;
        }
    }
}
