/*
 * Holds a shared RF calibration parameter object and two file path strings, and gives derived
 * classes helpers for loading calibrators and coefficient tables from files, testing for files and
 * unzipping archives. BaseCal, CalFactory, SysCtrl and SysConfig are all read through the shared
 * parameter object, so they work only after commParam has been set by the one-argument constructor
 * or the CommonRFStructures setter. Serialization saves and restores only the two path strings.
 * After deserialization commParam is therefore null, and it must be assigned again before any
 * property that goes through CommonRFStructures is used.
 */
using System;
using System.Linq;
using System.Text;
using Rendalor.Calibration;
using ObneTec;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;


namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// The class allows clients to load calibration file(s) from external source.
    /// </summary>
    [Serializable()]
    class CalOptions : ISerializable
    {

        #region Protected Field
        /// <summary>
        /// GetObjectData never writes this reference, so a deserialized instance starts with it
        /// null.
        /// </summary>
        protected IICommonRFCalParamAccess commParam;
        /// <summary>
        /// Both paths start as the placeholder text "Select File" and are serialized exactly as
        /// stored, placeholder included.
        /// </summary>
        protected string firstFilePathName = "Select File";
        protected string secondFilePathName = "Select File";
        #endregion



        /// <summary>
        /// This constructor leaves commParam null, just as deserialization does, so
        /// CommonRFStructures must be assigned before BaseCal, CalFactory, SysCtrl or SysConfig is
        /// touched.
        /// </summary>
        public CalOptions()
        { }
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commonParam"></param>
        public CalOptions(IICommonRFCalParamAccess commonParam)
        {
            commParam = commonParam;
            
        }
        #endregion

        #region ISerializable
        protected CalOptions(SerializationInfo info, StreamingContext context)
        {
            // GetString throws when a name is absent from the stream; the error is logged and
            // rethrown with "throw;", so the caller still sees the original exception.
            try
            {
                firstFilePathName = info.GetString("FirstFilePathName");
                secondFilePathName = info.GetString("SecondFilePathName");
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of CalOptions.", ex);
                throw;
            }
        }


        /// <summary>
        /// Serializes data members of this class into serializable entity.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // These names must match the ones the protected deserialization constructor reads,
                // or restoring the object fails.
                info.AddValue("FirstFilePathName", firstFilePathName);
                info.AddValue("SecondFilePathName", secondFilePathName);

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of CalOptions", ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets Common RF structure.
        /// </summary>
        internal IICommonRFCalParamAccess CommonRFStructures
        {
            set { commParam = value; }
            get { return commParam; }
        }
        /// <summary>
        /// Returns RF Calibration Object from a passed-in path
        /// </summary>
        /// <param name="pathName">path to load an object</param>
        /// <returns>Returns RF Calibration Object</returns>
        protected RFCalibrator GetRFCalibrator(string pathName )
        {
            return SerializerDeserializerFilesHandler.GetRFCalibrator(pathName);
        }

        /// <summary>
        /// Gets a coefficient table for a passed-in path. 
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        protected IRFCalCoefficientCollection GetCoefficientTable(string pathName)
        {
            // The file is read here directly, without the existence check, and any serializer
            // exception passes straight to the caller because nothing here catches it.
            IRFCalCoefficientCollection result = null;
            BinarySerializer<RFCalibrator> bs = new BinarySerializer<RFCalibrator>(pathName);
            RFCalibrator calObject = bs.FromStream();
            result = calObject.CoefficientsCollection;
            
            return result;
        }
        /// <summary>
        /// Checks if a file with the pasted-in pathName exists.
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        protected bool CheckFileExist(string pathName)
        {
            // File.Exists returns false rather than throwing for a null, empty or malformed path,
            // so this method never throws on bad input.
            if (System.IO.File.Exists(pathName))
                return true;

            return false;
        }


        /// <summary>
        /// Acquires the BaseCal from IICommonRFCalParamAccess.
        /// </summary>
        protected BaseCal BaseCal
        {
            // Reads and writes go straight to the shared parameter object, so every holder of that
            // object sees a new BaseCal; with commParam null this throws NullReferenceException.
            set { CommonRFStructures.BaseCal = value; }
            get { return CommonRFStructures.BaseCal; }
        }


        /// <summary>
        /// Acquires the Cal Factory from IICommonRFCalParamAccess.
        /// </summary>
        protected CalFactory CalFactory
        {
            get { return CommonRFStructures.CalFactory; }
        }

        #region helper Method

        /// <summary>
        /// This method unzips file to a predefined folder if the file exists.
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="dstFile"></param>
        protected void UnzipToPredefineFolder(string srcFile, string dstFile)
        {
            // A missing source file is skipped silently: nothing is unzipped and no error is
            // raised.
            if (System.IO.File.Exists(srcFile))
            {
                ZipWrap.UnzipFiles(srcFile, dstFile);
            }
        }
        #endregion

        /// <summary>
        /// SysCtrl and SysConfig, like CalFactory, are read-only pass-throughs to the shared
        /// parameter object.
        /// </summary>
        protected ISystemControl SysCtrl
        {
            get { return CommonRFStructures.SysCtrl; }
        }

        protected ISystemConfiguration SysConfig
        {
            get { return CommonRFStructures.SysConfig; }
        }
    }
}
