/*
 * Serves as the base for manual reference-cal classes. It keeps the owning TenMHzCal and reads the
 * hardware controller, action class, completion event and cal info through it.
 */
using System.Threading;
using static AC_ManagedDspTypes.DspConst;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    internal abstract class Manual10MhzCalAbstract
    {
        protected TenMHzCal parent;

        internal TenMHzCal Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        internal IIActionClass ActionClass { get { return parent.ActionClass; } }

        /// <summary>
        /// Starts at 1000 and is visible only to subclasses. TenMHzCal's DacNumber property reads
        /// and writes the DAC value through its manual cal.
        /// </summary>
        protected uint dacNum = 1000;
        public Manual10MhzCalAbstract(TenMHzCal parent)
        {
            this.parent = parent;
        }
        protected IIHardwareCalController HardwareController
        {
            get { return Parent.HardwareController; }
        }

        internal virtual void SendCalStatus(OneParamEventArg<CalStatus> arg)
        { }

        /// <summary>
        /// Only clears the controller's cal-in-progress and change-in-progress flags; the status
        /// argument is not used.
        /// </summary>
        public void SetCalCompletStatus(OneParamEventArg<CalStatus> arg)
        {
            Parent.HardwareController.CalInProgress = false;
            Parent.HardwareController.ChangeInProgress = false;
        }

        public System.Threading.AutoResetEvent CalCompleteAutoEvent
        {
            get { return Parent.CalCompleteAutoEvent; }
        }
        
        public IHardwareCalStatus CalInfo
        {
            get { return Parent.CalInfo; }
        }
    }
}
