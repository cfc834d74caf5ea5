/*
 * SubChannel holds a layout value and a visibility flag and has no associated trace collection.
 * SubChannelCollection wraps a list of sub-channels and enumerates it.
 */
using System;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    [Serializable()]
	class SubChannel : ObneTec.ISubChannel
    {

        #region private fields
        private ChannelSubChannelLayoutEnum layout;
		private bool isVisible;
        #endregion

		public SubChannel()
		{
		}

        public ChannelSubChannelLayoutEnum Layout
        {
            get
            {
                return this.layout;
            }
            set
            {
                this.layout = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.isVisible = value;
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public ObneTec.ITraceCollection GetAssociatedTraceCollection()
        {
            return null;
        }
          
    }

       [Serializable()]
    class SubChannelCollection : ObneTec.ISubChannelCollection
    {
            /// <summary>
            /// Not created by the constructor.
            /// </summary>
            private List<ObneTec.ISubChannel> subChannels;
            public  List<ObneTec.ISubChannel> SubChannels
           {
               get
               {
                   return subChannels;
               }
               set
               {
                   subChannels = value;
               }
           }

           public SubChannelCollection()
           {
           }

               #region ISubChannelCollection Members

           /// <summary>
           /// SubChannels must be assigned before enumerating, since the list starts null.
           /// </summary>
           public IEnumerator<ObneTec.ISubChannel> GetEnumerator()
           {
               return SubChannels.GetEnumerator();
           }
           #endregion

    }
}
