/*
 * Base for the manual 100 MHz cal front end. It holds the shared HundredMHzCal parent and
 * delegates the hardware controller, action class, completion event and cal info to it, so the
 * parent must be supplied at construction. HundredMHzCal casts its manual front end and routes
 * status, completion and abort calls here while Manual is the active type.
 */
using System.Threading;
using RalleRa;
using ObneTec;
using mtError = ObneTec.VNAException;
//for new mobius
using Mobius_USB_Interface;
using System.Windows.Forms;

namespace VallaLio.Impl
{
    abstract class Manual100MhzCalAbstract
    {
        protected HundredMHzCal parent;
        internal HundredMHzCal Parent
        {
            set { parent = value; }
            get { return parent; }
        }

        internal ActionClass.IIActionClass ActionClass
        {
            get { return parent.ActionClass; }
        } 

        protected uint dacNum = 1000;

        public Manual100MhzCalAbstract(HundredMHzCal parent)
        {
            this.parent = parent;
        }

        protected IIHardwareCalController HardwareController
        {
            get { return Parent.HardwareController; }
        }

        /// <summary>
        /// Empty by default; derived front ends override it to receive the statuses HundredMHzCal
        /// routes while Manual is active.
        /// </summary>
        internal virtual void SendCalStatus(OneParamEventArg<MTEnum.CalStatus> arg) { }
        /// <summary>
        /// Manual completion only clears the controller's CalInProgress and ChangeInProgress flags.
        /// </summary>
        public void SetCalCompletStatus(OneParamEventArg<ObneTec.MTEnum.CalStatus> arg) 
        {
            Parent.HardwareController.CalInProgress = false;
            Parent.HardwareController.ChangeInProgress = false;
        }

        public AutoResetEvent CalCompleteAutoEvent
        {
            get { return Parent.CalCompleteAutoEvent; }
        }

        public IHardwareCalStatus CalInfo
        {
            get { return Parent.CalInfo; }
        }
    }
}
