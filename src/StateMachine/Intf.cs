/*
 * Declares the state set and contracts for a controller that switches among states and passes each
 * one run, setting-change, commit, immediate-commit and DSP-event calls. Every IState method
 * receives the StateController it runs under, and IStateController exposes the states keyed by
 * StateEnum.
 */
using System.Collections.Generic;
using ObneTec;
using System.Runtime.Serialization.Formatters.Soap;
using ObneTec.MTEnum;
using System.Xml.Serialization;
using VallaLio.Impl.VectorStar;
using ObneTec.PostProcessing.Calibration;
namespace VallaLio.Impl.StateMachine
{
    #region machine states (for an instance of this class)
    /// <summary>
    /// InitialState and PostProcessing are both 0, and LastState equals Configuration, which is 2,
    /// so a StateEnum key of 0 is one entry whichever name is used.
    /// </summary>
    enum StateEnum { InitialState = 0, PostProcessing = 0,
        CommandProcessing, Configuration, LastState = Configuration
    };
    #endregion

    interface ICommandProcessor
    {
        void Execute();
    };
    interface IDspEventProcessor
    {
        void Run();
    };

    interface IState
    {
        void OnRun(ChannelEnum ch, StateController stateController);
        void OnRun(StateController stateController);
        void OnSettingChanged(StateController stateController);
        void OnCommit(StateController stateController);
        void OnDspEvent(StateController stateController);
        void OnImmediateCommit(StateController stateController);
        StateEnum StateName { get; }
    }

    interface IStateController
    {
        void DequeueChannels();
        void DequeueSystem();
        void Start();
        void Stop();
        void SerializeAllChannels(string pathName);
        void SerializeAllChannelsAsync();
        void SerializeChannel(ChannelEnum index);
        bool IsSystemStart { get; set; }
        void SwitchState(StateEnum state);
        void OnRun();
        void OnImmediateCommit();
        IDictionary<StateEnum, IState> States { get; }
        ICommandQueue GetDspCommandQueue();
        void OnSettingChanged();
        void OnCommit();
        void OnRun(ChannelEnum ch);
        bool InImmediateCommit { get; }

    }
}
