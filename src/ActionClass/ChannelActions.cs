/*
 * Groups the action objects of one channel: a dictionary keyed by application type, plus three
 * separately held action slots. The active one is found by asking the shared system control which
 * application the channel currently runs.
 */
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.ActionClass
{
    internal class ChannelActions :MTObjectsWithSystemControl, IChannelActions
    {
        #region Contructor



        public ChannelActions(MTEnum.ChannelEnum id, ISystemControl sysCtrl)
            : base(sysCtrl)
        {
            chanNum = id;
            actionObjects = new Dictionary <MTEnum.ApplicationEnum, IIActionClass>();
        }

        #endregion

        #region Properties

        public IIActionClass ActiveAppActionObj
        {
            // Reads the channel's current ApplicationType from SysCtrl.ChannelCollection and
            // returns the matching dictionary entry. A missing entry throws KeyNotFoundException,
            // so every application type a channel can run needs an entry first.
            get { return ActionsObj[SysCtrl.ChannelCollection[chanNum].ApplicationType]; }
            
            set { activeActionObj = value; }
        }


        public IDictionary<MTEnum.ApplicationEnum,IIActionClass> ActionsObj
        {
            // Returns the live dictionary, so callers fill and change it in place even though the
            // property has no setter.
            get { return actionObjects; } 
  
            
        }

        public IIActionClass TrActionObj
        {
            get { return trActionObj; }
            set { trActionObj = value; }
        }

        public IIActionClass HarmActionObj
        {
            get { return harmActionObj; }
            set { harmActionObj = value; }
        }

        public IIActionClass ImdActionObj
        {
            get { return imdActionObj; }
            set { imdActionObj = value; }
        }

        #endregion

        #region IChannelActions Data members

        private IIActionClass activeActionObj;
        private IIActionClass trActionObj;
        private IIActionClass harmActionObj;
        private IIActionClass imdActionObj;
        private MTEnum.ChannelEnum chanNum;

        private IDictionary<MTEnum.ApplicationEnum,IIActionClass> actionObjects;

        #endregion
    }
}
