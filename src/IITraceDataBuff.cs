/*
 * Extends the trace data buffers with point counts before and after MFGC, a range copy with a
 * simulation flag, and per-buffer resizing.
 */
namespace VallaLio.Impl
{
    internal interface IITraceDataBuff
        : ObneTec.ITraceDataBuffs
    {
        void SetNumPointBeforeMFGC(int points);
        void SetNumPointAfterMFGC(int points);


        void CopyFromTo(ObneTec.MTEnum.TraceDataBuffEnum from,
                          ObneTec.MTEnum.TraceDataBuffEnum to,
                          int start, int stop, bool isSimulation);

        void resizeDataBuff(ObneTec.MTEnum.TraceDataBuffEnum buffEnum, int newSize);
    }
}
