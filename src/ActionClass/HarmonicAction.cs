namespace VallaLio.Impl.ActionClass
{
    using System;
    using System.Windows.Forms;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.VNAException;
    
    /// <summary>
    /// Harmonic Action class
    ///
    /// </summary>
    /// 
    [Serializable()]
    internal class HarmonicAction : ApplicationActionBase {

        /// <summary>
        /// Raised by SettingChanges only when a subscriber is attached; running this action is not
        /// supported, so the event is its only working effect.
        /// </summary>
        public override event EventHandler OnSettingChanges;

        #region Constructor
        /// <summary>
        /// Constructor for HarmonicAction
        /// </summary>
        /// <param name="AppObjects">Access Object</param>
        public HarmonicAction(IIApplicationAccessPoint AppObjects, ChannelEnum chanNum, ApplicationEnum appName)
            : base(AppObjects, chanNum, appName)
        {
        }
        #endregion

        #region Implementation of ActionClasses
        /// <summary>
        ///Execute the current application.
        /// </summary>
        public override void Execute()
        {
            // Harmonic measurements cannot be run through this action; any caller of Execute gets
            // an exception.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Enqueue to the BlockingQueue
        /// </summary>
        public override void Enqueue()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Called whenever the settings are changed for the application
        /// </summary>
        public override void SettingChanges()
        {
            // With no subscriber the event is null, so the check keeps SettingChanges from
            // throwing.
            if (OnSettingChanges != null)
            {
                OnSettingChanges(this, new EventArgs());
            }

        }
        #endregion
    }
}
