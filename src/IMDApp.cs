/*
 * Defines the IMD application on ApplicationBase, registered as ApplicationEnum.IMD for one
 * channel and action class, with GenerateProcessingList building the same five-stage
 * post-processing list as HarmonicApp.
 */
using System;
using ObneTec;
using VallaLio.Impl.ActionClass;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    [Serializable]
    internal class IMDApp : ApplicationBase, IThirdOrderModulation, IApplication
    {
        /// <summary>
        /// Adds no fields; all state comes from the ApplicationBase constructor.
        /// </summary>
        public IMDApp(IIActionClass actionClass, MTEnum.ChannelEnum chanNum)
            :
            base(MTEnum.ApplicationEnum.IMD, actionClass, chanNum)
        {
        }

        #region IApplicationBase Interface members only for 3rd Order Intermodulation

        public void AutoScale()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal override void GenerateProcessingList(ObneTec.MTEnum.PostProcessingTypeEnum type)
        {
            // The rule is the same as in HarmonicApp: an equal type leaves the list alone, and any
            // other type rebuilds it with identical stages.
            if (type != this.PostProcessingPriority)
            {
                // The lock on the list object keeps code that locks the same list from seeing the
                // gap between Clear and the final Add.
                lock (this.PostProcessingController.ProcessingList)
                {
                    PostProcessingController.ProcessingList.Clear();
                    // The order is s-parameter processing, averaging, receiver calibration,
                    // reference plane, then traces. Each of the three casts throws
                    // InvalidCastException if its member does not implement
                    // IIPostProcessingControl.
                    PostProcessingController.ProcessingList.Add(this.sparameterProcessing);
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.appConfig.Averaging);
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.RcvrCalModule);
                    PostProcessingController.ProcessingList.Add((PostProcessing.IIPostProcessingControl)this.referencePlane);
                    PostProcessingController.ProcessingList.Add(this.tracesPostProcessing);
                }
            }
        }

        public override void WSaveBMPFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void WSavePNGFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void WSaveJPGFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveBMPFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SavePNGFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveJPGFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveS2PFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveTXTFile(string fileName, bool tabflag)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveTXTFile(string fileName, TXTformat txtformat)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override GraphDither GetGraphDither(int tracenum)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void RecallS2PFile(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal override void Allocate4PortsParams()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveSXPFile(string fileName, SXPFileType type)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void RecallSXPFile(string fileName, SXPFileType type)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SaveMXPFile(string fileName, MXPFileType type)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
