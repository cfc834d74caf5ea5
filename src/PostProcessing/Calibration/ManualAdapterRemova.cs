/*
 * Runs manual adapter removal: two stored calibration files, one per adapter position, are loaded,
 * checked against each other and the system configuration, and combined with an electrical length
 * into the channel's coefficient table. ManualAdapterRemoval keeps the settings for this step
 * (adapter paths, electrical length, port choices) and saves them through ISerializable, while
 * ManualAdapterRemovalMsg carries the outcome as a port plus an error code. PerformAdapterRemoval
 * does the work; its two internal overloads differ only in whether a transmission port is passed
 * on and remembered. Validation failures come back as messages rather than exceptions.
 */
using System;
using System.Text;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Outcome of a check: the port it refers to and the error code, NO_ERROR on success. The code
    /// setter is internal, so outside callers can only read it.
    /// </summary>
    internal class ManualAdapterRemovalMsg : IManualAdapterRemovalMsg
    {
       

        private PortNumberEnum port;
        private CalFilesErrorEnum errorCode = CalFilesErrorEnum.NO_ERROR;



        public ManualAdapterRemovalMsg(PortNumberEnum port, CalFilesErrorEnum error)
        {
            this.port = port;
            this.errorCode = error;
        }

        public CalFilesErrorEnum ErrorCode
        {
            get
            {
                return errorCode;
            }
            internal set
            {
                errorCode = value;
            }
        }
        public PortNumberEnum Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }
    }

    [Serializable]
    internal class ManualAdapterRemoval : CalOptions, IManualAdapterRemoval, System.Runtime.Serialization.ISerializable
    {
        #region instance variables

        /// <summary>
        /// Setting this through the property raises ElectricalLengthChangeEvent.
        /// </summary>
        private double electricalLength;
        #region Events

        public event EventHandler<OneParamEventArg<double>> ElectricalLengthChangeEvent;
        
        #endregion

        /// <summary>
        /// Field initializers give portY PORT_B and selectedPort UNDEFINED; selectedPort keeps that
        /// default when a stream being deserialized lacks the entry.
        /// </summary>
        private PortNumberEnum portX;
        private PortNumberEnum portY = PortNumberEnum.PORT_B;
        private TransmissionPort selectedPort = TransmissionPort.UNDEFINED;
        

        #endregion

        #region Constructors & Initializers


        public ManualAdapterRemoval()
            : base()
        {
        }


        public ManualAdapterRemoval(IICommonRFCalParamAccess commonParam)
            : base(commonParam)
        { 
        }

        /// <summary>
        /// Reads the keys written by GetObjectData. ElectricalLength, PortX and PortY are required:
        /// a failure is logged and rethrown. SelectedPort and the two paths sit in an inner block
        /// whose errors are ignored, so streams without them still load; as they are read in order,
        /// a missing SelectedPort also leaves both paths unread.
        /// </summary>
        protected ManualAdapterRemoval(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            try
            {


                electricalLength = info.GetDouble("ElectricalLength");
                portX = (PortNumberEnum)info.GetValue("PortX", typeof(PortNumberEnum));
                portY = (PortNumberEnum)info.GetValue("PortY", typeof(PortNumberEnum));
                try
                {
                    this.selectedPort = (TransmissionPort)info.GetValue("SelectedPort", typeof(TransmissionPort));
                    this.firstFilePathName = info.GetString("AdaptorOnPortXPathName");
                    this.secondFilePathName = info.GetString("AdaptorOnPortYPathName");
                
                }
                catch (Exception)
                {
                }

            }
            catch (Exception x)
            {

                VallaLio.Impl.MtELWrapper.WriteErrorToEventLog("Error in serialization of ManualAdapterRemoval.", x);
                throw;
            }
        }




        #endregion


        #region G&S Properties

        /// <summary>
        /// The event fires on every set, even with an unchanged value, and after the field is
        /// updated, so handlers see the new value.
        /// </summary>
        public double ElectricalLength
        {
            get
            {
                return electricalLength;
            }
            set
            {
                electricalLength = value;
                if(ElectricalLengthChangeEvent != null)
                {
                    ElectricalLengthChangeEvent(this, new OneParamEventArg<double>(electricalLength));
                }
            }
        }

        /// <summary>
        /// Shares its backing field with the serialized AdaptorOnPortXPathName entry.
        /// </summary>
        public string AdaptorOnPortXPathName
        {
            get
            {
                return firstFilePathName;
            }
            set
            {
                firstFilePathName = value;
            }
        }

        public string AdaptorOnPortYPathName
        {
            get
            {
                return secondFilePathName;
            }
            set
            {
                secondFilePathName = value;
            }
        }

        public PortNumberEnum FirstPort { get { return portX; } set { portX = value; } }
        public PortNumberEnum SecondPort { get { return portY; } set { portY = value; } } 
       

        public TransmissionPort SelectedPort
        {
            get
            {
                return this.selectedPort;
            }

            set
            {
                this.selectedPort = value;
            }
        }
        #endregion

        /// <summary>
        /// The first failure wins, checked in order: A exists, B exists, B then A are of type
        /// CALIBRATION, then equal point counts, reported against PORT_A. Success also returns a
        /// message, NO_ERROR tagged PORT_A, which PerformAdapterRemoval hands back unchanged when
        /// all later checks pass.
        /// </summary>
        private IManualAdapterRemovalMsg CheckIfValid(RFCalibrator calA,RFCalibrator calB)
        {
            
            if (!calA.CalExist)
            {
                

                return GenerateErrorMsg(PortNumberEnum.PORT_A, CalFilesErrorEnum.CAL_NOT_FOUND);
                
            }
            if (!calB.CalExist)
            {
                
                return GenerateErrorMsg(PortNumberEnum.PORT_B, CalFilesErrorEnum.CAL_NOT_FOUND);
            }
            if(calB.ExistingCal.CalType != CalType.CALIBRATION)
            {
                return GenerateErrorMsg(PortNumberEnum.PORT_B, CalFilesErrorEnum.ADAPTER_REMOVED);
            }
            if(calA.ExistingCal.CalType != CalType.CALIBRATION)
            {
                
                return GenerateErrorMsg(PortNumberEnum.PORT_A,CalFilesErrorEnum.ADAPTER_REMOVED);
            }
            if(calA.ExistingCal.CalPoints != calB.ExistingCal.CalPoints)
            {
                
                return GenerateErrorMsg(PortNumberEnum.PORT_A, CalFilesErrorEnum.NO_OF_PTS_MISSMATCH);
                
            }
            return GenerateErrorMsg(PortNumberEnum.PORT_A,CalFilesErrorEnum.NO_ERROR);
            
        }
      
        private IManualAdapterRemovalMsg GenerateErrorMsg(PortNumberEnum port,CalFilesErrorEnum error)
        {
            IManualAdapterRemovalMsg retMsg = new ManualAdapterRemovalMsg(port, error);
            return  retMsg;
        }
        /// <summary>
        /// Validates both calibration files and, if everything passes, writes the adapter-removed
        /// coefficients into the channel table. Paths and electrical length are stored first, so
        /// they stay set, and the length event fires, even when validation fails. The first failure
        /// is returned as a message; success returns the NO_ERROR message from CheckIfValid.
        /// </summary>
        private IManualAdapterRemovalMsg PerformAdapterRemoval(string adapterPortXPathName, string adapterPortYPathName,
                    string xFileLoc, string yFileLoc, double electricalLength, bool setSelectedPort, 
                    TransmissionPort selectedPort)
        {
            IManualAdapterRemovalMsg returnResult = null;
            try
            {

                AdaptorOnPortXPathName = adapterPortXPathName;
                AdaptorOnPortYPathName = adapterPortYPathName;
                ElectricalLength = electricalLength;
                IRFCalCoefficientCollection firstPort = null;
                IRFCalCoefficientCollection secondPort = null;

                RFCalibrator objRFCalA = null;
                RFCalibrator objRFCalB = null;

                if (!CheckFileExist(xFileLoc ))
                {
                    return GenerateErrorMsg(PortNumberEnum.PORT_A,CalFilesErrorEnum.FILE_NOT_FOUND);
                }

                if (!CheckFileExist(yFileLoc ))
                {
                    return GenerateErrorMsg(PortNumberEnum.PORT_B, CalFilesErrorEnum.FILE_NOT_FOUND);
                }
                // Each file is loaded and checked for port compatibility before the next, so an
                // incompatible A is reported without loading B.
                objRFCalA = GetRFCalibrator(xFileLoc);
                if(RFCalibratorHelper.IsIncompatiblePortsInFile(objRFCalA, SysConfig))
                {
                    return GenerateErrorMsg(PortNumberEnum.UNKNOWN,CalFilesErrorEnum.INCOMPATIBLE_PORTS);
                }
                objRFCalB = GetRFCalibrator(yFileLoc);
                if (RFCalibratorHelper.IsIncompatiblePortsInFile(objRFCalB, SysConfig))
                {
                    return GenerateErrorMsg(PortNumberEnum.UNKNOWN, CalFilesErrorEnum.INCOMPATIBLE_PORTS);
                }
                returnResult = CheckIfValid(objRFCalA, objRFCalB);
                if(returnResult.ErrorCode != CalFilesErrorEnum.NO_ERROR)
                {
                    return returnResult;
                }

                // ValidateSelectedPort may replace the requested port through the ref argument;
                // its result is what gets stored and passed to the removal.
                TransmissionPort foundSelectedPort = selectedPort;
                if(!RFCalibratorHelper.ValidateSelectedPort(objRFCalA,objRFCalB,
                    selectedPort, ref foundSelectedPort))
                {
                    return GenerateErrorMsg(PortNumberEnum.UNKNOWN, CalFilesErrorEnum.PORT_NUMBER_MISSMATCH );
                }
                if(setSelectedPort)
                {
                    this.selectedPort = foundSelectedPort;
                }
                if (returnResult.ErrorCode == CalFilesErrorEnum.NO_ERROR)
                {
                    
                    
                    firstPort = objRFCalA.CoefficientsCollection;
                    
                    secondPort = objRFCalB.CoefficientsCollection;

                }
                else
                {
                    return returnResult;
                }
                // Compares the two frequency grids point by point; any pair more than 0.1 apart,
                // in the collections' own units, fails the whole operation.
                bool arePointsDiscrepant = false;
                for(int i = 0;i<firstPort.NumPoints;i++)
                {
                    if(Math.Abs(firstPort.FrequencyList[i] - secondPort.FrequencyList[i]) > 0.1)
                    {
                        arePointsDiscrepant = true;
                        break;
                    }
                }
                if (arePointsDiscrepant)
                {
                    return GenerateErrorMsg(PortNumberEnum.PORT_A, CalFilesErrorEnum.FREQ_POINTS_MISSMATCH);
                }
                // The base calibration object is made on first use from the instrument model.
                if (BaseCal == null)
                {
                    BaseCal = CalFactory.orderCal(SysCtrl.NIVNAModel);
                }
                ((RFCalCoefficientCollection)CommonRFStructures.ChannelComponents.RFCalNonInterpolativeCoefficientsTable).CreateCoefficientTable(
                    CommonRFStructures.GetMaxErrorTermsNeeded(), firstPort.NumPoints);
                CommonRFStructures.CalType = CalType.CALIBRATION;
                // The result goes to the channel's own coefficient table, sized just above for the
                // maximum error terms and the first file's point count.
                IRFCalCoefficientCollection outputCollection = CommonRFStructures.ChannelComponents.RFCalNonInterpolativeCoefficientsTable;
                // The port-aware removal runs only when a transmission port was supplied, after
                // converting it to the calibration port type.
                if (setSelectedPort)
                {
                    CommonRFStructures.BaseCal.AdapterRemoval_Manual(firstPort, secondPort, outputCollection, electricalLength,
                        HelperFunctions.ConvertTransmissionPortToCalPort(foundSelectedPort));
                }
                else
                {
                    CommonRFStructures.BaseCal.AdapterRemoval_Manual(firstPort, secondPort, outputCollection, electricalLength);
                }
                
            }
            #region catch statements
            catch (VNAException.VNAArgumentException v)
            {
                // Argument exceptions from the calibration layer go straight to the caller.
                throw v;
            }
            catch (Exception x)
            {

                // Every other failure is logged and reported as FILE_NOT_FOUND on PORT_A, whatever
                // its real cause.
                VallaLio.Impl.MtELWrapper.WriteErrorToEventLog("Error in PerformAdapterRemoval.", x);
                returnResult = GenerateErrorMsg(PortNumberEnum.PORT_A,CalFilesErrorEnum.FILE_NOT_FOUND);
            }
            #endregion 

            return returnResult;
        }
        /// <summary>
        /// The given transmission port is validated, stored in SelectedPort and used by the
        /// removal.
        /// </summary>
        internal IManualAdapterRemovalMsg PerformAdapterRemoval(string adapterPortXPathName, string adapterPortYPathName,
                    string xFileLoc, string yFileLoc, double electricalLength, TransmissionPort selectedPort)
        {
            return PerformAdapterRemoval(adapterPortXPathName, adapterPortYPathName,
                xFileLoc, yFileLoc, electricalLength, true, selectedPort);
        }

        /// <summary>
        /// Leaves SelectedPort untouched and runs the removal without a port.
        /// </summary>
        internal IManualAdapterRemovalMsg PerformAdapterRemoval(string adapterPortXPathName, string adapterPortYPathName,
                    string xFileLoc, string yFileLoc, double electricalLength)
        {
            return PerformAdapterRemoval(adapterPortXPathName, adapterPortYPathName,
                xFileLoc, yFileLoc, electricalLength,false,TransmissionPort.UNDEFINED);
        }

        #region ISerializable Members

        /// <summary>
        /// Key names must match those the serialization constructor reads. Failures writing the
        /// first three values are logged and rethrown; the last three are written in an inner block
        /// that ignores errors.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
               
                base.GetObjectData(info, context);
              
                info.AddValue("ElectricalLength", electricalLength);
                info.AddValue("PortX", portX);
                info.AddValue("PortY", portY);
                try
                {
                    info.AddValue("SelectedPort",selectedPort);
                    info.AddValue("AdaptorOnPortXPathName", firstFilePathName);
                    info.AddValue("AdaptorOnPortYPathName", secondFilePathName);
                
                }
                catch (Exception)
                {
                }

            }
            catch (Exception x)
            {

                VallaLio.Impl.MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of ManualAdapterRemoval", x);
                throw;
            }
        }

        #endregion
    }
}
