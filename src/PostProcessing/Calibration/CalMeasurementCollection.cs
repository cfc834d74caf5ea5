/*
 * Builds a fixed set of calibration measurement slots keyed by calibration port, each starting not
 * done. The set depends on the measurement type passed to the constructor. The constructor sizes
 * the dictionary, then calls CreateCollection, which adds either four single-port reflection keys
 * or six port-pair transmission keys. After that, callers read and replace entries through the
 * indexer or the exposed dictionary, and enumeration yields the measurement objects themselves.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using System;
using System.Collections.Generic;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class CalMeasurementCollection : ICalMeasurementCollection
  {
    /// <summary>
    /// Keyed by port or port pair: four entries for reflection types, six for transmission types,
    /// and none for a type not listed in CreateCollection.
    /// </summary>
    private Dictionary<MTEnum.CalPort, ICalMeasurement> measurements;

    public CalMeasurementCollection(MTEnum.CalMeasurementType model, int maxPorts)
    {
      // maxPorts is only an initial capacity hint here; the number of entries comes from the model
      // CreateCollection chooses.
      this.measurements = new Dictionary<MTEnum.CalPort, ICalMeasurement>(maxPorts);
      this.CreateCollection(model, maxPorts);
    }

    /// <summary>
    /// Adds one new measurement for each of ports one to four. Running it a second time on the same
    /// dictionary would throw on the duplicate keys, so it runs once, from the constructor.
    /// </summary>
    private void CreateReflectionModel(int maxPorts)
    {
      this.measurements.Add(MTEnum.CalPort.SOLTPortOne, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortTwo, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortThree, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortFour, (ICalMeasurement) new CalMeasurement());
    }

    /// <summary>
    /// Adds one entry for each unordered pair of the four ports, 4 choose 2 = 6 entries, each a new
    /// measurement that is not done.
    /// </summary>
    private void CreateTransmissionModel(int maxPorts)
    {
      this.measurements.Add(MTEnum.CalPort.SOLTPortOneToPortTwo, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortOneToPortThree, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortOneToPortFour, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortTwoToPortThree, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortTwoToPortFour, (ICalMeasurement) new CalMeasurement());
      this.measurements.Add(MTEnum.CalPort.SOLTPortThreeToPortFour, (ICalMeasurement) new CalMeasurement());
    }

    /// <summary>
    /// A measurement type that matches neither case group adds nothing, so Count stays 0 and every
    /// indexer read fails with a missing-key exception.
    /// </summary>
    private void CreateCollection(MTEnum.CalMeasurementType model, int maxPorts)
    {
      switch (model)
      {
        case MTEnum.CalMeasurementType.TFRFullOne:
        case MTEnum.CalMeasurementType.TFRFullTwo:
        case MTEnum.CalMeasurementType.TFRFullThree:
        case MTEnum.CalMeasurementType.TFRFullFour:
        case MTEnum.CalMeasurementType.TFROnePort2:
        case MTEnum.CalMeasurementType.TFRTwoPort2:
        case MTEnum.CalMeasurementType.TransDirectCorrect:
        case MTEnum.CalMeasurementType.TFRThreePort2:
        case MTEnum.CalMeasurementType.TFRFourPort2:
        case MTEnum.CalMeasurementType.Get3TFRData:
        case MTEnum.CalMeasurementType.TFRThreePort2NoData:
        case MTEnum.CalMeasurementType.MixCalNoData4Port:
        case MTEnum.CalMeasurementType.UnknownThru4Port:
        case MTEnum.CalMeasurementType.MixCalNoData3Port:
        case MTEnum.CalMeasurementType.UnknownThru3Port:
        case MTEnum.CalMeasurementType.Open:
        case MTEnum.CalMeasurementType.Short:
        case MTEnum.CalMeasurementType.OffsetShort1:
        case MTEnum.CalMeasurementType.OffsetShort2:
        case MTEnum.CalMeasurementType.OffsetShort3:
        case MTEnum.CalMeasurementType.Device1Match:
        case MTEnum.CalMeasurementType.Device2Match:
        case MTEnum.CalMeasurementType.Device3Match:
        case MTEnum.CalMeasurementType.Device4Match:
        case MTEnum.CalMeasurementType.Load:
        case MTEnum.CalMeasurementType.SlidingLoad1:
        case MTEnum.CalMeasurementType.SlidingLoad2:
        case MTEnum.CalMeasurementType.SlidingLoad3:
        case MTEnum.CalMeasurementType.SlidingLoad4:
        case MTEnum.CalMeasurementType.SlidingLoad5:
        case MTEnum.CalMeasurementType.SlidingLoad6:
          this.CreateReflectionModel(maxPorts);
          break;
        case MTEnum.CalMeasurementType.TransmissionCorrection:
        case MTEnum.CalMeasurementType.TFROnePort2Trans:
        case MTEnum.CalMeasurementType.TFRTwoPort2Trans:
        case MTEnum.CalMeasurementType.TFRThreePort2Trans:
        case MTEnum.CalMeasurementType.TFRFullExceptCorrection:
        case MTEnum.CalMeasurementType.TFRFullExceptCorrecitonNoData:
        case MTEnum.CalMeasurementType.MixCalWithData4Port:
        case MTEnum.CalMeasurementType.Isolation:
        case MTEnum.CalMeasurementType.Recip:
        case MTEnum.CalMeasurementType.Transmission:
        case MTEnum.CalMeasurementType.Device1Line:
        case MTEnum.CalMeasurementType.Device2Line:
        case MTEnum.CalMeasurementType.Device3Line:
        case MTEnum.CalMeasurementType.Device4Line:
          this.CreateTransmissionModel(maxPorts);
          break;
      }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made through it are seen by Count, the
    /// indexer and the enumerator.
    /// </summary>
    public IDictionary<MTEnum.CalPort, ICalMeasurement> Measurement
    {
      get
      {
        return this.measurements;
      }
    }

    public int Count
    {
      get
      {
        return this.Measurement.Count;
      }
    }

    /// <summary>
    /// Getting a key that the chosen model did not add throws KeyNotFoundException; setting such a
    /// key adds it and raises Count by one.
    /// </summary>
    public ICalMeasurement this[MTEnum.CalPort key]
    {
      get
      {
        return this.Measurement[key];
      }
      set
      {
        this.Measurement[key] = value;
      }
    }

    /// <summary>
    /// Yields only the measurement values, not their port keys.
    /// </summary>
    public IEnumerator<ICalMeasurement> GetEnumerator()
    {
      return this.Measurement.Values.GetEnumerator();
    }
  }
}
