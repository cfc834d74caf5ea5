/*
 * Extends the memory buffers with a point-count setter and a range copy between two named buffers.
 */
namespace VallaLio.Impl
{
    internal interface IIMemoryDataBuff
        : ObneTec.ITraceMemoryBuffs
    {
        void SetNumPoint(int points);

        void CopyFromTo(ObneTec.MTEnum.TraceMemoryBuffEnum from,
                        ObneTec.MTEnum.TraceMemoryBuffEnum to,
                        int start, int stop);
    }

}
