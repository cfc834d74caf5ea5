namespace VallaLio.Impl.ActionClass
{
    using System;
    using System.Windows.Forms;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.VNAException;

    /// <summary>
    /// This class is used to implement the IMD actions
    /// </summary>
    /// 
    [Serializable()]
    internal class IMDAction : ApplicationActionBase
    {
        /// <summary>
        /// Raised by SettingChanges only while the configured application is the IMD application
        /// and a subscriber is attached.
        /// </summary>
        public override event EventHandler OnSettingChanges;

        #region Constructor
        /// <summary>
        /// Constructor for IMDAction
        /// </summary>
        /// <param name="AppObjects">Access Object</param>
        public IMDAction(IIApplicationAccessPoint AppObjects, ChannelEnum chanNum, ApplicationEnum appName)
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
            // IMD measurements cannot be run through this action; any caller of Execute gets an
            // exception.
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
            // A setting change raises the event only when this action's configuration names the
            // IMD application; for any other application name it is dropped.
            if (AppConfiguration.AppName == ApplicationEnum.IMDApplication && OnSettingChanges != null)
            {
                OnSettingChanges(this, new EventArgs());
            }
        }
        #endregion
    }
}
