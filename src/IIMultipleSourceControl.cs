/*
 * Extends the multiple-source control with its action object, event forwarding, an edit-mode
 * switch, band validation and frequency limits that take an ignoreMS flag.
 */
namespace VallaLio.Impl
{
    internal interface IIMultipleSourceControl
        : ObneTec.IMultipleSourceControl
    {
        ActionClass.IIActionClass ActionClass { get; }
        void SendEventToListener(ObneTec.MultipleSrcEventArgs args);
        void SetEditMode(bool mode);

        bool ValidateBand(ObneTec.MultipleSrcEventArgs args);
        double GetMaxfreqAllowed(bool ignoreMS);
        double GetMinFreqAllowed(bool ignoreMS);
    }
}
