/*
 * Holds one completion flag for a single calibration measurement, read and written through IsDone
 * with no other logic.
 */
using ObneTec.PostProcessing.Calibration;
using System;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class CalMeasurement : ICalMeasurement
  {
    private bool done;

    public bool IsDone
    {
      get
      {
        return this.done;
      }
      set
      {
        this.done = value;
      }
    }
  }
}
