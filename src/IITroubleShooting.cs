/*
 * Declares troubleshooting support over the action object and channel. It has a generic start
 * typed by start function and TBS mode, hold controls, trace and ALC setup, and two calls that
 * take the troubleshooting mode.
 */
namespace VallaLio.Impl
{
    internal interface IITroubleShooting
        : ObneTec.ITroubleShooting
    {
        ActionClass.IIActionClass ActionClass { get; }

        ObneTec.IChannel Channel { get; }

        ActionClass.GenericStart< AC_ManagedDspTypes.DspConst.START_FUNCTION,
                                  AC_ManagedDspTypes.DspConst.TBS_MODE> GenericStart { get; }

        void SetDefaultTraceConfigurations();
        void SetInstrumentOnHold();
        void PutSystemOnHold(bool val);
        void SetAlcVerifySetup();

        void SendStartTroubleshooting(ObneTec.MTEnum.TroubleShootingMode mode);

        void SetProperGenericStartTroubleshooting(ObneTec.MTEnum.TroubleShootingMode mode);

        /// <summary>
        /// The new modifier hides the inherited SysCtrl, so a reference of this type returns the
        /// concrete SystemControl.
        /// </summary>
        new VallaLio.Impl.SystemControl SysCtrl { get; }
    }
}
