/*
 * Declares a settable checksum and a read-only time stamp for a loaded calibration.
 */
namespace VallaLio.Impl
{
    internal interface ILoadedCal
    {
        int CheckSum { get; set; }

        ObneTec.ITimeStamp TimeStamp { get; }
    }
}
