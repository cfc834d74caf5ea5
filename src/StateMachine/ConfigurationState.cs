/*
 * Configuration state for the state controller. A commit moves the controller to command
 * processing, while further setting changes keep it in Configuration. An immediate commit is
 * forwarded to the CommandProcessing state object, so that state's logic handles it.
 */
using System;

namespace VallaLio.Impl.StateMachine
{
    [Serializable]
    internal class ConfigurationState : IState
    {
        internal ConfigurationState()
        { }

        public void OnCommit(StateController stateController)
        {
            stateController.SwitchState(StateEnum.CommandProcessing);
        }

        public void OnRun(StateController stateController)
        {
        }
        private static void CheckCurrentStateDuration(StateController stateController)
        {
            if ((DateTime.Now - stateController.LastStartTime).TotalSeconds > 5)
            {
                stateController.LastStartTime = DateTime.Now;
                stateController.SwitchState(StateEnum.CommandProcessing);
            }
        }
        public void OnSettingChanged(StateController stateController)
        {
            // Setting changes made while configuring leave the controller in Configuration, so
            // only a commit takes it on to command processing.
            stateController.SwitchState(StateEnum.Configuration);
        }
        public void OnDspEvent(StateController stateController)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void OnImmediateCommit(StateController stateController)
        {
            // This looks up the CommandProcessing state in the controller's States map and
            // forwards the call, so immediate-commit handling lives in that state rather than
            // being repeated here.
            stateController.States[StateEnum.CommandProcessing].OnImmediateCommit(stateController);
        }
        /// <summary>
        /// The per-channel run does nothing here, so channel data is not parsed while configuring.
        /// </summary>
        public void OnRun(ObneTec.MTEnum.ChannelEnum ch, StateController stateController)
        {

        }

        #region IState Members

        public StateEnum StateName
        {
            get { return StateEnum.Configuration; }
        }

        #endregion

    }
}
