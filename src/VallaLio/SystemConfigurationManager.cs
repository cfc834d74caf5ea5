/*
 * Saves and restores the system control and the channel collection through BinarySerializer, with
 * each stream keyed by a name: SystemControl, ChannelCollection, and one name per channel. The
 * save, recall and collection-check methods wrap their work in a try block that writes any
 * exception to the event log through MtELWrapper and then rethrows it. Both recall methods return
 * null when their main stream does not exist. RecallAllChannels reads the collection first and
 * then rebuilds its channel list from the per-channel streams.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl;

namespace VallaLio
{
    internal class SystemConfigurationManager
    {
        /// <summary>
        /// Saves only when the SystemControl .xml file already exists under the serialization path.
        /// Otherwise it returns without saving or reporting anything.
        /// </summary>
        public static void SerializeSystemControl(string pathName, SystemControl sysCtrl)
        {
            SystemConfigurationManager scm = new SystemConfigurationManager();
            if (scm.IsSystemConfigFileExist("SystemControl"))
            {
                scm.SaveSystemControl(sysCtrl);
            }
        }

        public bool IsSystemConfigFileExist(string fileName)
        {
            string path = Utlities.getPath(Utlities.PATHCONSTANTS.SERIALIZATION);
            // The path is built by plain concatenation, so fileName SystemControl is looked up as
            // the serialization path immediately followed by SystemControl.xml.
            if (System.IO.File.Exists(path + fileName + ".xml"))
                return true;
            return false;
        }

        public void SaveSystemControl(ISystemControl systemControl)
        {
            SystemControl sysControl = null;
            try
            {
                BinarySerializer<SystemControl> serializer = new BinarySerializer<SystemControl>("SystemControl");
                // The cast throws InvalidCastException for any ISystemControl that is not a
                // SystemControl, and that exception is logged and rethrown below.
                sysControl = (SystemControl)systemControl;
                serializer.ToStream(sysControl);
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveSystemControl.", e);
                throw e;
            }
        }

        public ISystemControl RecallSystemControl()
        {
            ISystemControl sysControl = null;
            try
            {
                BinarySerializer<SystemControl> serializer = new BinarySerializer<SystemControl>("SystemControl");
                // When IsFileExit is false, nothing is read and the method returns null, so
                // callers must handle a null result.
                if (serializer.IsFileExit())
                {
                    sysControl = serializer.FromStream();
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RecallSystemControl.", e);
                throw e;
            }
            
            return sysControl;
        }

        public void SaveAllChannels(IChannelCollection channels)
        {
            try
            {
                BinarySerializer<ChannelCollection> serializer1 = new BinarySerializer<ChannelCollection>("ChannelCollection");
                // The collection is written first under ChannelCollection, then each channel under
                // the ToString of its ChannelNumber. Both the collection cast and the per-element
                // Channel cast in the loop throw InvalidCastException for other implementations.
                serializer1.ToStream((ChannelCollection)channels);
                foreach (Channel tempChannel in channels)
                {
                    BinarySerializer<Channel> serializer2 = new BinarySerializer<Channel>(tempChannel.ChannelNumber.ToString());
                    serializer2.ToStream(tempChannel);
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SaveAllChannels.", e);
                throw e;
            }
            
        }

        /// <summary>
        /// Returns true only when the ChannelCollection stream exists. An exception from the check
        /// is logged and rethrown instead of being turned into false.
        /// </summary>
        public bool IsConfigurationFileExist()
        {
            bool isFileFound = false;
            try
            {
                BinarySerializer<ChannelCollection> serializer1 = new BinarySerializer<ChannelCollection>("ChannelCollection");
                if (serializer1.IsFileExit())
                {
                    isFileFound = true;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in IsConfigurationFileExist", e);
                throw e;
            }
            return isFileFound;
        }

        public IChannelCollection RecallAllChannels()
        {
            ChannelCollection channels = null;
            try
            {
                BinarySerializer<ChannelCollection> serializer1 = new BinarySerializer<ChannelCollection>("ChannelCollection");
                if (serializer1.IsFileExit())
                {
                    channels = serializer1.FromStream();
                    // The deserialized collection's ChannelList is replaced with a fresh list, so
                    // only channels read in the loop below end up in it.
                    channels.ChannelList = new List<IChannel>();
                    // The loop starts and ends at CH1, so exactly one channel stream is read,
                    // named by CH1's ToString.
                    for (MTEnum.ChannelEnum i = MTEnum.ChannelEnum.CH1; i <= MTEnum.ChannelEnum.CH1; i++)
                    {
                        BinarySerializer<Channel> serializer2 = new BinarySerializer<Channel>(i.ToString());
                        Channel newchan = serializer2.FromStream();
                        
                        channels.ChannelList.Add(newchan);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RecallAllChannels.", e);
                throw e;
            }

            // Returns null when the ChannelCollection stream does not exist.
            return channels;
        }
    }
}
