/*
 * Defines the Harmonic application on top of ApplicationBase. The constructor registers it as
 * ApplicationEnum.Harmonic for one channel and action class, and HarmonicNumber is a stored
 * integer. GenerateProcessingList rebuilds the shared post-processing list with a fixed set of
 * stages.
 */
using System;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;

namespace VallaLio.Impl
{
    [Serializable]
    internal class HarmonicApp : ApplicationBase, IHarmonic, IApplication
    {
        /// <summary>
        /// All state setup is left to the ApplicationBase constructor; this class adds only
        /// harmonicNumber.
        /// </summary>
        public HarmonicApp(IIActionClass actionClass, MTEnum.ChannelEnum chanNum)
            :
            base(MTEnum.ApplicationEnum.Harmonic, actionClass, chanNum)
        {
        }

        #region IHarmonic Members

        private int harmonicNumber;

        public int HarmonicNumber
        {
            get { return harmonicNumber; }
            set
            {
                // Any int is stored as given, with no validator and no change notification.
                harmonicNumber = value;
            }
        }
        #endregion

        #region IApplicationBase Interface members only for Harmonic

        public void AutoScale()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal override void GenerateProcessingList(ObneTec.MTEnum.PostProcessingTypeEnum type)
        {
            // Nothing happens when type equals PostProcessingPriority. Any other value gets the
            // same five stages, so type only decides whether a rebuild runs.
            if (type != this.PostProcessingPriority)
            {
                // Locking the list object itself keeps other code that locks the same list from
                // seeing it empty or half filled between Clear and the last Add.
                lock (this.PostProcessingController.ProcessingList)
                {
                    PostProcessingController.ProcessingList.Clear();
                    // The stages go in this order: s-parameter processing, averaging, receiver
                    // calibration, reference plane, traces. Each of the three casts throws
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
