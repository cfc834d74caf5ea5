using ObneTec.MTEnum;

namespace ObneTec
{
    /// <summary>
    /// Event data for a status message of the signal processor that carries one value.
    /// </summary>
    public class DisplayInfoOneParamEventArgs<T> : OneParamEventArg<T>
    {
        private DspStatusType statusType;
        private DisplayInfoType infoType;

        /// <summary>
        /// Creates the event data with the value, the signal processor's status (same numbers as DspStatusType) and how it is displayed.
        /// </summary>
        public DisplayInfoOneParamEventArgs(T arg1, System.Enum dspStatus, DisplayInfoType infoType)
            : base(arg1)
        {
            this.statusType = (DspStatusType)System.Convert.ToInt32(dspStatus);
            this.infoType = infoType;
        }

        /// <summary>
        /// The status that raised the message.
        /// </summary>
        public DspStatusType StatusType
        {
            get { return statusType; }
        }

        /// <summary>
        /// How the message is displayed.
        /// </summary>
        public DisplayInfoType InfoType
        {
            get { return infoType; }
        }

        /// <summary>
        /// The formatted message text.
        /// </summary>
        public string Msg { get; set; }
    }
}
