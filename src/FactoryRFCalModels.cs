/*
 * Holds factory RF calibration settings in two serializable collections. One holds thru models
 * keyed by port pair, each with line loss, length and reference frequency; the other holds
 * per-port response models with short and open offset lengths. Each collection builds its child
 * models in its constructor, and its indexer maps an enum key to a list position. DefaultSetup
 * zeroes every child, and InitializeFromClone copies values position by position from another
 * collection, both by writing fields directly. Serialization stores each collection's list under
 * one key and each child's numbers under their own keys, and exceptions are caught and either
 * ignored or logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization; 
using ObneTec;
namespace VallaLio.Impl
{
    /// <summary>
    /// The list is the only state. Its order must match ConvertTransmissionToInt, since the indexer
    /// reads by that position and the enumerator yields list order.
    /// </summary>
    [Serializable()]
    class FactoryRFCalThruModelCollection : IFactoryRFCalThruModelCollection, ISerializable
    {
        /// <summary>
        /// Filled in constructor order. It stays null after deserialization when the stored data
        /// has no Thrus entry.
        /// </summary>
        private List<IFactoryRFCalThruModel> thruModels;

        /// <summary>
        /// Always builds one thru model per pair, Port12 through Port34, at the positions the
        /// indexer maps them to. maxPorts does not change how many thru entries exist.
        /// </summary>
        internal FactoryRFCalThruModelCollection(ObneTec.MTEnum.PortNumberEnum maxPorts)
        {
            thruModels = new List<IFactoryRFCalThruModel>();

            // Steps through the enum by numeric value, so every value from Port12 to Port34
            // inclusive gets a model, in ascending order. The indexer's positions 0 to 5 line up
            // with this only when the six pair values are consecutive and in that order.
            for (ObneTec.MTEnum.TransmissionPort pair = ObneTec.MTEnum.TransmissionPort.Port12; pair <= ObneTec.MTEnum.TransmissionPort.Port34; pair++)
            {
                IFactoryRFCalThruModel thruModel = new FactoryRFCalThruModel(pair);
                thruModels.Add(thruModel);
            }
        }


        //Pattern per MSDN for providing custom serialization for child data
        protected FactoryRFCalThruModelCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                { 
                    // GetValue throws when the key is missing, and the empty catch then leaves
                    // thruModels null instead of building default models.
                    thruModels = (List<IFactoryRFCalThruModel>)info.GetValue("Thrus", typeof(List<IFactoryRFCalThruModel>));
                }
                catch(Exception) {
                   //if the property is not in the stored data, keep going
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRFCalThruModelCollection.", ex);
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
               try
               {
                   // The whole list is stored under one key; each element goes through its own
                   // GetObjectData.
                   info.AddValue("Thrus", thruModels);
               }
               catch (Exception) { }
            }
            catch (Exception ex) 
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRFCalThruModelCollection", ex);
            }
        }
        
        /// <summary>
        /// Copies values into the existing child models, so this collection keeps its own model
        /// objects and their ThruParamsEvent subscribers, and no event fires. The loop runs over
        /// this collection's Count and casts each position number to TransmissionPort before
        /// calling the clone's indexer. An exception at one position is logged and ends the loop,
        /// so earlier positions keep the copied values and later ones keep their old values.
        /// </summary>
        internal void InitializeFromClone(IFactoryRFCalThruModelCollection clone)
        {
            try
            {
                for (int key = 0; key < this.Count; key ++ )
                {
                    ((FactoryRFCalThruModel)thruModels[key]).InitializeFromClone(clone[(MTEnum.TransmissionPort)key]);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of FactoryRFCalThruModelCollection.", ex);
            }
        }

        /// <summary>
        /// Zeroes each thru model in place through its internal method, so no ThruParamsEvent is
        /// raised.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                for (int key = 0; key < this.Count; key++)
                {
                    ((FactoryRFCalThruModel)thruModels[key]).DefaultSetup();
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of FactoryRFCalThruModelCollection.", ex);
            }
        }
        public int Count
        {
            get
            {
                return thruModels.Count;
            }
        }
        /// <summary>
        /// Maps each named pair to a fixed list position: Port12 0, Port13 1, Port14 2, Port23 3,
        /// Port24 4, Port34 5. Any other value falls through the switch and returns 0, so it reads
        /// the Port12 model instead of throwing.
        /// </summary>
        private int ConvertTransmissionToInt(ObneTec.MTEnum.TransmissionPort key)
        {
            int result = 0;
            switch (key)
            {
                case ObneTec.MTEnum.TransmissionPort.Port12:
                    result = 0;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port13:
                    result = 1;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port14:
                    result = 2;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port23:
                    result = 3;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port24:
                    result = 4;
                    break;
                case ObneTec.MTEnum.TransmissionPort.Port34:
                    result = 5;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Reads the list at the mapped position. The constructor fills positions 0 to 5.
        /// </summary>
        public IFactoryRFCalThruModel this[ObneTec.MTEnum.TransmissionPort key]
        {
            get
            {
                return thruModels[this.ConvertTransmissionToInt(key)];
            }
        }
        /// <summary>
        /// Yields models in list order, which is constructor order, or stored order after
        /// deserialization.
        /// </summary>
        public IEnumerator<IFactoryRFCalThruModel> GetEnumerator()
        {
            return thruModels.GetEnumerator();
        }
    }

    /// <summary>
    /// One thru standard's line loss, length and reference frequency for a port pair. The public
    /// setters raise ThruParamsEvent after every assignment, even when the value is unchanged.
    /// DefaultSetup, InitializeFromClone and deserialization write the fields without raising it.
    /// </summary>
    [Serializable()]
    class FactoryRFCalThruModel : IFactoryRFCalThruModel, ISerializable
    {
        /// <summary>
        /// Raised with this model as the argument, so subscribers read the new values from it.
        /// </summary>
        public event EventHandler<OneParamEventArg<IFactoryRFCalThruModel>> ThruParamsEvent;

        private double lineLoss;
        private double length;
        private double refFreq;
        /// <summary>
        /// The initializer also runs in the deserialization constructor, which does not read a
        /// port. A deserialized model therefore reports Port12 whatever pair it was built for.
        /// </summary>
        private MTEnum.TransmissionPort portID = MTEnum.TransmissionPort.Port12;


        internal FactoryRFCalThruModel(MTEnum.TransmissionPort id)
        {
            portID = id;
        }

        //Pattern per MSDN for providing custom serialization for child data
        protected FactoryRFCalThruModel(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    // The three reads share one try, so a missing key stops the rest. If LineLoss
                    // is present but Length is not, lineLoss gets its stored value while length
                    // and refFreq stay 0.
                    lineLoss = info.GetDouble("LineLoss");
                    length = info.GetDouble("Length");
                    refFreq = info.GetDouble("RefFreq");
                }
                catch(Exception) { 
                   //if a property is not in the stored data, keep going
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRFCalThruModel.", ex);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                //In this case for thru, add values for all properties that own the underlying fields
                try
                {
                    // portID is not written, so the pair is not restored on load.
                    info.AddValue("LineLoss", lineLoss);
                    info.AddValue("Length", length);
                    info.AddValue("RefFreq", refFreq);
                }
                catch(Exception) { } 
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRFCalThruModel", ex);
            }
        }

        /// <summary>
        /// Writes the clone's three values straight into the fields, so no ThruParamsEvent fires.
        /// The port ID is left as it is, so the clone contributes only its numbers.
        /// </summary>
        internal void InitializeFromClone(IFactoryRFCalThruModel clone)
        {
            try
            {
                length = clone.Length;
                lineLoss = clone.LineLoss;
                refFreq = clone.RefFrequency;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of FactoryRFCalThruModel.", ex);
            }
        }

        /// <summary>
        /// Resets the three numbers without raising the event; the port ID is unchanged.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                refFreq = 0;
                lineLoss = 0;
                length = 0;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of FactoryRFCalThruModel.", ex);
            }
        }

        /// <summary>
        /// Fixed at 50.0, with no setter or field, so it is not serialized, cloned or reset.
        /// </summary>
        public double Impedance
        {
            get
            {
                return 50.0;
            }
        }
        
        public double LineLoss
        {
            get 
            {
                return lineLoss;
            }
            set
            {
                // The event is raised in finally, so it fires after the assignment on every set. A
                // handler that throws propagates out of the setter.
                try
                {
                    lineLoss = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set lineLoss of FactoryRFCalThruModel.", e);
                }
                finally
                {
                    if (ThruParamsEvent != null)
                    {
                        ThruParamsEvent(this, new OneParamEventArg<IFactoryRFCalThruModel>(this));
                    }
                }
            }
        }

        public double RefFrequency
        {
            get
            {
                return refFreq;
            }
            set
            {
                // Same pattern as LineLoss: store the value, then raise ThruParamsEvent from
                // finally.
                try
                {
                    refFreq = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set refFreq of FactoryRFCalThruModel.", e);
                }
                finally
                {
                    if (ThruParamsEvent != null)
                    {
                        ThruParamsEvent(this, new OneParamEventArg<IFactoryRFCalThruModel>(this));
                    }
                }
            }
        }

        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                // Same pattern as LineLoss; any setter change notifies the same subscribers with
                // the whole model.
                try
                {
                    length = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set length of FactoryRFCalThruModel.", e);
                }
                finally
                {
                    if (ThruParamsEvent != null)
                    {
                        ThruParamsEvent(this, new OneParamEventArg<IFactoryRFCalThruModel>(this));
                    }
                }
            }
        }

        public ObneTec.MTEnum.TransmissionPort PortId
        {
            get
            {
                return portID;
            }
        }
    }

    /// <summary>
    /// One response model per port, from Port0 up to maxPorts inclusive. Unlike the thru
    /// collection, its size depends on maxPorts, and its indexer uses the enum's numeric value
    /// directly as the list position.
    /// </summary>
    [Serializable()]
    class FactoryRFCalPortCollection : IFactoryRFCalPortCollection, ISerializable
    {
        private List<IFactoryRFCalResponseModel> responseModels;

        internal FactoryRFCalPortCollection(ObneTec.MTEnum.PortNumberEnum maxPorts)
        {
            responseModels = new List<IFactoryRFCalResponseModel>();

            // The upper bound is inclusive. With maxPorts numerically two above Port0, three
            // models are built: Port0, the next value and maxPorts. A maxPorts below Port0 leaves
            // the list empty.
            for (ObneTec.MTEnum.PortNumberEnum portOrder = ObneTec.MTEnum.PortNumberEnum.Port0;
                    portOrder <= maxPorts ;
                    portOrder++)
            {
                IFactoryRFCalResponseModel responseModel = new FactoryRFCalResponseModel(portOrder);
                responseModels.Add(responseModel);
            }
        }


        //Pattern per MSDN for providing custom serialization for child data
        protected FactoryRFCalPortCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    // As with the thru collection, a missing key leaves responseModels null.
                    responseModels = (List<IFactoryRFCalResponseModel>)info.GetValue("ResponseModels", typeof(List<IFactoryRFCalResponseModel>));
                }
                catch(Exception) { }   //if the property is not in the stored data, keep going
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRFCalPortCollection.", ex);
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("ResponseModels", responseModels);
                }
                catch(Exception) { }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRFCalPortCollection", ex);
            }
        }
        
        /// <summary>
        /// Copies position by position over this collection's Count, looking up the clone by
        /// casting each position number to PortNumberEnum. If the clone is this type, its indexer
        /// turns that value back into the same position, so the clone needs at least as many
        /// entries. A shorter clone throws, which is logged, leaving later positions unchanged.
        /// </summary>
        internal void InitializeFromClone(IFactoryRFCalPortCollection clone)
        {
            try
            {
                for (int key = 0; key < this.Count; key ++ )
                {
                    ((FactoryRFCalResponseModel)responseModels[key]).InitializeFromClone(clone[(MTEnum.PortNumberEnum)key]);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of FactoryRFCalPortCollection.", ex);
            }
        }

        /// <summary>
        /// Zeroes both lengths on every port model; ports and model objects stay the same.
        /// </summary>
        internal void DefaultSetup()
        {
            try
            {
                for (int key = 0; key < this.Count; key ++ )
                {
                    ((FactoryRFCalResponseModel)responseModels[key]).DefaultSetup();
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of FactoryRFCalPortCollection.", ex);
            }
        }

        public int Count
        {
            get
            {
                return responseModels.Count;
            }
        }
 
        public IFactoryRFCalResponseModel this[ObneTec.MTEnum.PortNumberEnum key]
        {
            get
            {
                // The numeric enum value is the list position. A port beyond the built range makes
                // the list throw ArgumentOutOfRangeException. Positions match the constructor's
                // order only when Port0 is numerically zero.
                return responseModels[(int)key];
            }
        }
        public IEnumerator<IFactoryRFCalResponseModel> GetEnumerator()
        {
            return responseModels.GetEnumerator();
        }
    }

    /// <summary>
    /// Short and open offset lengths for one port. Unlike the thru model's, its setters raise no
    /// event, so changes here are not announced to anyone.
    /// </summary>
    [Serializable()]
    class FactoryRFCalResponseModel : IFactoryRFCalResponseModel, ISerializable
    {
        public double ShortOffsetLength
        {
            get
            {
                return shortLength;
            }
            set
            {
                try
                {
                    shortLength = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting offsetLength of FactoryRFCalResponseModel.", e);
                }
            }
        }

        public double OpenOffsetLength
        {
            get
            {
                return openLength;
            }
            set
            {
                try
                {
                    openLength = value;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in setting OpenoffsetLength of FactoryRFCalResponseModel.", e);
                }
            }
        }

        public ObneTec.MTEnum.PortNumberEnum PortID
        {
            get
            {
                return this.portID;
            }
        }

        /// <summary>
        /// shortLength is stored under the key Length, and openLength under OpenLength.
        /// </summary>
        private double shortLength;
        private double openLength;
        /// <summary>
        /// Not serialized. After deserialization it holds the enum's default, the value with
        /// numeric 0.
        /// </summary>
        private ObneTec.MTEnum.PortNumberEnum portID;
 
        internal FactoryRFCalResponseModel(ObneTec.MTEnum.PortNumberEnum id)
        {
            portID = id;
        }

        //Pattern per MSDN for providing custom serialization for child data
        protected FactoryRFCalResponseModel(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    // One try covers both reads. Data with Length but no OpenLength restores
                    // shortLength and leaves openLength at 0. Data without Length leaves both at
                    // 0, even when OpenLength is present.
                    shortLength = info.GetDouble("Length");
                    openLength = info.GetDouble("OpenLength");
                }
                catch(Exception) { } //if the serialization "child" property name is not in the file just keep right on going
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in Serialization of FactoryRFCalResponseModel.", ex);
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                try
                {
                    info.AddValue("Length", shortLength);
                    info.AddValue("OpenLength", openLength);
                }
                catch(Exception) { }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FactoryRFCalResponseModel", ex);
            }
        }

        /// <summary>
        /// Copies both lengths and keeps this model's own portID.
        /// </summary>
        internal void InitializeFromClone(IFactoryRFCalResponseModel clone)
        {
            try
            {
                shortLength = clone.ShortOffsetLength;
                openLength = clone.OpenOffsetLength;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of FactoryRFCalResponseModel.", ex);
            }
        }

        internal void DefaultSetup()
        {
            try
            {
                shortLength = 0;
                openLength = 0;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of FactoryRFCalResponseModel.", ex);
            }
        }
    }
}
