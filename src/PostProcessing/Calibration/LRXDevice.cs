/*
 * Represents one device of an LRX calibration kit: its role type, a match model and one line
 * model, all tied to a parent device collection. The constructor picks the default role from the
 * device number and builds both models from the parent's channel and the port count. Each change
 * to Type is checked against the device number and, for device Three, against the types of the
 * parent's first two devices. Every attempted change asks the parent to flag that configuration
 * bits are needed. Serialization stores all five fields, including the parent reference.
 */
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.VNAException;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing.Calibration
{
  [Serializable]
  internal class LRXDevice : ILRXDevice, ISerializable
  {
    private ILRXMatchModel matchModel;
    private IDictionary<MTEnum.TransmissionPort, ILRXLineModel> lineModels;
    private MTEnum.LRXDevicesNum deviceNum;
    /// <summary>
    /// This is the default role; the constructor switches it to DUTLine for device Three.
    /// </summary>
    private MTEnum.LRXDeviceType type = MTEnum.LRXDeviceType.Line;
    private IILRXDeviceCollection parentDevice;

    internal IILRXDeviceCollection ParentDevice
    {
      get
      {
        return this.parentDevice;
      }
      set
      {
        this.parentDevice = value;
      }
    }

    public LRXDevice(int maxPort, MTEnum.LRXDevicesNum num, IILRXDeviceCollection parent)
    {
      this.parentDevice = parent;
      this.deviceNum = num;
      if (this.deviceNum == MTEnum.LRXDevicesNum.Three)
        this.type = MTEnum.LRXDeviceType.DUTLine;
      // Only the PortOneToPortTwo entry is ever added, and that is the key LineModel reads.
      this.lineModels = (IDictionary<MTEnum.TransmissionPort, ILRXLineModel>) new Dictionary<MTEnum.TransmissionPort, ILRXLineModel>(2);
      // The parent must be non-null here: its ChanNum is read for the line model, and the parent
      // is also passed to the match model.
      ILRXLineModel ilrxLineModel = (ILRXLineModel) new LRXLineModel(parent.ChanNum);
      this.lineModels.Add(MTEnum.TransmissionPort.PortOneToPortTwo, ilrxLineModel);
      this.matchModel = (ILRXMatchModel) new LRXMatchModel(maxPort, parent);
    }

    protected LRXDevice(SerializationInfo info, StreamingContext context)
    {
      try
      {
        this.deviceNum = (MTEnum.LRXDevicesNum) info.GetValue("DeviceNum", typeof (MTEnum.LRXDevicesNum));
        this.type = (MTEnum.LRXDeviceType) info.GetValue("Type", typeof (MTEnum.LRXDeviceType));
        this.matchModel = (ILRXMatchModel) info.GetValue("MatchModel", typeof (ILRXMatchModel));
        this.lineModels = (IDictionary<MTEnum.TransmissionPort, ILRXLineModel>) info.GetValue("LineModels", typeof (IDictionary<MTEnum.TransmissionPort, ILRXLineModel>));
        // Restores the parent link that GetObjectData stored with the device.
        this.parentDevice = (IILRXDeviceCollection) info.GetValue("ParentDevice", typeof (IILRXDeviceCollection));
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("error in deserialization of LRXDevice", ex);
        throw;
      }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      try
      {
        info.AddValue("DeviceNum", (object) this.deviceNum);
        info.AddValue("Type", (object) this.type);
        info.AddValue("MatchModel", (object) this.matchModel);
        info.AddValue("LineModels", (object) this.lineModels);
        info.AddValue("ParentDevice", (object) this.parentDevice);
      }
      catch (Exception ex)
      {
        MtELWrapper.WriteErrorToEventLog("error in GetObjectData of LRXDevice", ex);
        throw;
      }
    }

    private void SetCalActions()
    {
      // ConfigureBitsNeeded is raised on the parent collection rather than on this device, so the
      // collection records that the calibration setup changed.
      this.ParentDevice.SetCalActions(CalActionBitField.ActionFlag.ConfigureBitsNeeded);
    }

    public MTEnum.LRXDeviceType Type
    {
      get
      {
        return this.type;
      }
      set
      {
        // Device One may not be DUTLoad. Device Three may not be DUTLoad, may be DUTLine only if
        // the device at index 0 is not DUTLoad, and may be DUTThru only if the device at index 1
        // is not DUTLoad. Any other device number accepts any value. For example, setting device
        // Three to DUTThru while the index 1 device is DUTLoad throws and leaves the type
        // unchanged.
        try
        {
          if (this.deviceNum == MTEnum.LRXDevicesNum.One)
          {
            if (value == MTEnum.LRXDeviceType.DUTLoad)
              throw new VNAArgumentException(ExceptionEnum.LowerThanMinus20Db, "Device must be line for device1 or device 3", "Wrong value");
          }
          else if (this.deviceNum == MTEnum.LRXDevicesNum.Three)
          {
            if (value == MTEnum.LRXDeviceType.DUTLoad)
              throw new VNAArgumentException(ExceptionEnum.LowerThanMinus20Db, "Device must be line for device1 or device 3", "Wrong value");
            if (value == MTEnum.LRXDeviceType.DUTLine)
            {
              if (this.parentDevice.LrxDevices[0].Type == MTEnum.LRXDeviceType.DUTLoad)
                throw new VNAArgumentException(ExceptionEnum.LowerThanMinus20Db, "Device must be line for device1 or device 3", "Wrong value");
            }
            else if (value == MTEnum.LRXDeviceType.DUTThru && this.parentDevice.LrxDevices[1].Type == MTEnum.LRXDeviceType.DUTLoad)
              throw new VNAArgumentException(ExceptionEnum.LowerThanMinus20Db, "Device must be line for device1 or device 3", "Wrong value");
          }
          // Reached only when no rule rejected the value.
          this.type = value;
        }
        catch (VNAArgumentException ex)
        {
          throw ex;
        }
        finally
        {
          // Runs whether the value was stored or rejected, so the parent is flagged on every set
          // attempt.
          this.SetCalActions();
        }
      }
    }

    public ILRXMatchModel MatchModel
    {
      get
      {
        return this.matchModel;
      }
      internal set
      {
        this.matchModel = value;
      }
    }

    /// <summary>
    /// Kept as a dictionary keyed by transmission port, although the constructor adds only one
    /// entry.
    /// </summary>
    private IDictionary<MTEnum.TransmissionPort, ILRXLineModel> LineModels
    {
      get
      {
        return this.lineModels;
      }
    }

    public ILRXLineModel LineModel
    {
      get
      {
        // Throws KeyNotFoundException if the dictionary restored by deserialization has no
        // PortOneToPortTwo entry.
        return this.lineModels[MTEnum.TransmissionPort.PortOneToPortTwo];
      }
    }
  }
}
