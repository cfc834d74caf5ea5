/*
 * Holds the post-processing objects of each measurement channel. A shared list, indexed by channel
 * number, holds one ChannelPostProcessing per channel. Each of those creates a separate
 * ChannelProcessingObjects for transmission, harmonics and IMD and registers them in a dictionary
 * keyed by application, with one of them treated as active. A ChannelProcessingObjects is a plain
 * holder with one slot per processing stage, each null until assigned.
 */
using System.Collections;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    class ChannelPostProcessingCollection
    {
        private List<IIChannelPostProcessing> channelCollection;

        /// <summary>
        /// Shared instance; the public constructor still allows separate collections to be made.
        /// </summary>
        public static readonly ChannelPostProcessingCollection Instance = new ChannelPostProcessingCollection();

        public ChannelPostProcessingCollection()
        {
            // Starts empty, since a capacity of 1 adds no entries. Channels must be appended
            // through ChannelProcessingList before the indexer can reach them.
            ChannelProcessingList = new List<IIChannelPostProcessing>(1);
        }

        internal List<IIChannelPostProcessing> ChannelProcessingList
        {
            get { return channelCollection; }
            set { channelCollection = value; }
        }

        /// <summary>
        /// Uses the channel enum's integer value as the list position, so entries must be added in
        /// channel order. An index at or beyond Count throws ArgumentOutOfRangeException for both
        /// get and set.
        /// </summary>
        internal IIChannelPostProcessing this[MTEnum.ChannelEnum key]
        {
            get { return ChannelProcessingList[(int)key]; }
            set { ChannelProcessingList[(int)key] = value; }
        }
    }

    internal class ChannelPostProcessing : IIChannelPostProcessing
    {
        IIChannelProcessingObjects activeProcessingApp;
        IIChannelProcessingObjects trProcessingObjects;
        IIChannelProcessingObjects harmProcessingObjects;
        IIChannelProcessingObjects imdProcessingObjects;
        IDictionary<MTEnum.ApplicationEnum, IIChannelProcessingObjects> appProcessingObjects;
        MTEnum.ChannelEnum chanNum;

        public ChannelPostProcessing(MTEnum.ChannelEnum id)
        {
            chanNum = id;
            // Each application gets its own object set, so configuring the harmonics chain leaves
            // the transmission chain untouched.
            appProcessingObjects = new Dictionary<MTEnum.ApplicationEnum, IIChannelProcessingObjects>();
            
            trProcessingObjects = new ChannelProcessingObjects();
            appProcessingObjects.Add(MTEnum.ApplicationEnum.TRANSMISSION, trProcessingObjects);

            harmProcessingObjects = new ChannelProcessingObjects();
            appProcessingObjects.Add(MTEnum.ApplicationEnum.HARMONICS, harmProcessingObjects);

            imdProcessingObjects = new ChannelProcessingObjects();
            appProcessingObjects.Add(MTEnum.ApplicationEnum.IMD, imdProcessingObjects);
        }
         
        /// <summary>
        /// The getter returns the set assigned through the setter, or the transmission set from
        /// the dictionary if none was assigned.
        /// </summary>
        public IIChannelProcessingObjects ActiveProcessingApp
        {
            // Assigning null makes the getter fall back to the dictionary's transmission entry
            // again.
            get { return activeProcessingApp ?? ProcessingAppObjects[MTEnum.ApplicationEnum.TRANSMISSION]; }
            set{activeProcessingApp = value ;}
        }

        public IDictionary<MTEnum.ApplicationEnum, IIChannelProcessingObjects> ProcessingAppObjects
        {
            get { return appProcessingObjects; }
        }

        /// <summary>
        /// This setter and the two below replace only the field, while the dictionary keeps the
        /// object created in the constructor. After such an assignment, ProcessingAppObjects and
        /// these properties can return different sets.
        /// </summary>
        public IIChannelProcessingObjects TrProcessingObjects
        {
            get { return trProcessingObjects; }
            set { trProcessingObjects = value; }
        }

        public IIChannelProcessingObjects HarmProcessingObjects
        {
            get { return harmProcessingObjects; }
            set { harmProcessingObjects = value; }
        }

        public IIChannelProcessingObjects IMDProcessingObjects
        {
            get { return imdProcessingObjects; }
            set { imdProcessingObjects = value; }
        }
    }

    internal class ChannelProcessingObjects : IIChannelProcessingObjects
    {
        /// <summary>
        /// One slot per processing stage. None is created here, so each stays null until a caller
        /// assigns it.
        /// </summary>
        IIPostProcessingControl factoryRcvrCal;
        IIPostProcessingControl usrRcvrCal;
        IIPostProcessingControl rfCal;
        IIPostProcessingControl sparameter;
        IIPostProcessingControl averaging;
        IIPostProcessingControl embeddingDeembedding;
        IIPostProcessingControl impedanceTransformation;
        IIPostProcessingControl referencePlane;
        IIPostProcessingControl traceProcessing;

        public IIPostProcessingControl FactoryRcvrCal
        {
            get { return factoryRcvrCal; }
            set { factoryRcvrCal = value; }
        }

        public IIPostProcessingControl SParameter
        {
            get { return sparameter; }
            set { sparameter = value; }
        }

        public IIPostProcessingControl Averaging
        {
            get { return averaging; }
            set { averaging = value; }
        }

        public IIPostProcessingControl UsrRcvrCal
        {
            get { return usrRcvrCal; }
            set { usrRcvrCal = value; }
        }

        public IIPostProcessingControl RFCal
        {
            get { return rfCal; }
            set { rfCal = value; }
        }

        public IIPostProcessingControl EmbeddingDeembedding
        {
            get { return embeddingDeembedding; }
            set { embeddingDeembedding = value; }
        }

        public IIPostProcessingControl ReferencePlane
        {
            get { return referencePlane; }
            set { referencePlane = value; }
        }

        public IIPostProcessingControl ImpedTransformation
        {
            get { return impedanceTransformation; }
            set { impedanceTransformation = value; }
        }

        public IIPostProcessingControl TraceProcessing
        {
            get { return traceProcessing; }
            set { traceProcessing = value; }
        }
    }
}
