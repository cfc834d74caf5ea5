/*
 * Keeps, for each channel, the application access points that channel exposes, reached through a
 * shared singleton list indexed by channel enum value. ChannelAccessPointsCollection holds one
 * ChannelAccessPoints per channel. Each ChannelAccessPoints keeps a dictionary from application
 * type to access point, plus separate slots for the Tr, Harm and Imd points. The active access
 * point is resolved through the system control's channel collection, so the channel's current
 * application type must already have a dictionary entry before it is read.
 */
using System.Collections.Generic;
using System.Collections;

using ObneTec;

namespace VallaLio.Impl
{
    internal class ChannelAccessPointsCollection
    {
        public static readonly ChannelAccessPointsCollection Instance =  new ChannelAccessPointsCollection();
        private List<ChannelAccessPoints> channelAccessPoints;

        public ChannelAccessPointsCollection()
        {
            // Capacity 1 only reserves space and the list starts empty, so entries must be added
            // to ChannelAccessPointsList before the indexer is used.
            ChannelAccessPointsList = new List<ChannelAccessPoints>(1);
        }

        internal List<ChannelAccessPoints> ChannelAccessPointsList
        {
            get
            {
                return channelAccessPoints;
            }

            set
            {
                channelAccessPoints = value;
            }
        }

        /// <summary>
        /// The key's integer value is the list position, so channels must be added in enum order;
        /// both get and set throw ArgumentOutOfRangeException for a position not yet in the list.
        /// </summary>
        internal  ChannelAccessPoints this[MTEnum.ChannelEnum key]
        {
            get
            {
                return ChannelAccessPointsList[(int)key];
            }

            set
            {
                ChannelAccessPointsList[(int)key] = value;
            }
        }
    }

    internal class ChannelAccessPoints : IChannelAccessPoints
    {
        private IIApplicationAccessPoint activeAppAccessPointObj;
        private IIApplicationAccessPoint trAccessPointObj;
        private IIApplicationAccessPoint harmAccessPointObj;
        private IIApplicationAccessPoint imdAccessPointObj;
        private MTEnum.ChannelEnum chanNum;
        private IDictionary<MTEnum.ApplicationEnum, IIApplicationAccessPoint> accessPointsObjects;
        private ISystemControl sysCtrl;

        public ChannelAccessPoints(MTEnum.ChannelEnum id, ISystemControl sysCtrl)
        {
            chanNum = id;
            accessPointsObjects = new Dictionary<MTEnum.ApplicationEnum, IIApplicationAccessPoint>();
            this.sysCtrl = sysCtrl;
        }

        public IIApplicationAccessPoint ActiveAppAccessPointObj
        {
            get
            {
                // Looked up on every read from the channel's current application type, so it
                // follows application changes; a missing dictionary entry throws
                // KeyNotFoundException.
                return AppAccessPointObj[SysCtrl.ChannelCollection[chanNum].ApplicationType];
            }

            set
            {
                activeAppAccessPointObj = value;
            }
        }

        public IDictionary<ObneTec.MTEnum.ApplicationEnum, IIApplicationAccessPoint> AppAccessPointObj
        {
            get
            {
                return accessPointsObjects;
            }
        }

        public IIApplicationAccessPoint TrAccessPointObj
        {
            get
            {
                return trAccessPointObj;
            }

            set
            {
                trAccessPointObj = value;
            }
        }

        public IIApplicationAccessPoint HarmAccessPointObj
        {
            get
            {
                return harmAccessPointObj;
            }

            set
            {
                harmAccessPointObj = value;
            }
        }

        public IIApplicationAccessPoint ImdAccessPointObj
        {
            get
            {
                return imdAccessPointObj;
            }

            set
            {
                imdAccessPointObj = value;
            }
        }

        public ISystemControl SysCtrl
        {
            get
            {
                return sysCtrl;
            }

            set
            {
                sysCtrl = value;
            }
        }
    } //end class ChannelAccessPoints
} //end namespace
