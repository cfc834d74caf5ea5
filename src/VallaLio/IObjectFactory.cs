/*
 * Factory contract that returns a system control by string key, by device id, or by both. It also
 * deserializes a setup into an existing system control, shuts down by key, and carries the
 * instrument model plus two boolean switches: one for fake measurement data and one for bypassing
 * the phase lock check.
 */
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using ObneTec;

namespace VallaLio
{
    public interface IObjectFactory
    {
        ISystemControl GetSystemControl(string key);
        ISystemControl GetSystemControl(uint deviceId);
        ISystemControl GetSystemControl(uint deviceId, string key);
        void DeserializeSetup(ISystemControl sysCtrl);
        void Shutdown(string key);
        /// <summary>
        /// Write-only here; read the value back with GetRENROTIXModel.
        /// </summary>
        MTEnum.RENROTIXModel RENROTIXModel { set; }
        bool UseFakeMeasData { get; set; }
        bool BypassPhaseLckCheck { get; set; }
        MTEnum.RENROTIXModel GetRENROTIXModel();
    }
}
