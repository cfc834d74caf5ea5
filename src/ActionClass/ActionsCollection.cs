/*
 * Keeps one shared list of per-channel action sets. Entries are addressed by the channel enum
 * value cast to an int list position, and callers can walk them with foreach.
 */
using System.Collections.Generic;
using ObneTec;


namespace VallaLio.Impl.ActionClass
{
    internal class ActionsCollection
    {
        private List<ChannelActions> channelActions;

        #region Singleton
       
        public static readonly ActionsCollection Instance = new ActionsCollection();

        public ActionsCollection()
        {
            // The list starts empty with capacity one, so the indexer throws
            // ArgumentOutOfRangeException until entries have been added in channel order.
            ChannelActionsList = new List<ChannelActions>(1);
        }


        #endregion
    
        #region Properties

        internal List<ChannelActions> ChannelActionsList
        {
            get { return channelActions; }
            set { channelActions = value; }
        }


        internal ChannelActions this[MTEnum.ChannelEnum key]
        {
            get { return ChannelActionsList[(int)key]; }
            set { ChannelActionsList[(int)key] = value; }
        }

        #endregion

        #region Misc

        public IEnumerator<ChannelActions> GetEnumerator()
        {
            return ChannelActionsList.GetEnumerator();
        }

        #endregion
    
    }
}
