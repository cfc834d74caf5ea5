/*
 * Holds one channel's limit controllers, one per trace, and passes whole-channel operations on to
 * each of them. Assigning TraceCollection rebuilds the list from each trace's LimitController in
 * enumeration order, and the indexer reads that list by the numeric value of a trace enum.
 * State-change reports go up to the shared SystemLimitController with this channel attached.
 * Serialization writes only the list, which is restored in OnDeserialization once the object graph
 * is complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaLio.Impl
{
    [Serializable]
    internal abstract class ChannelLimitController : ObneTec.IChannelLimitController, ISerializable, IDeserializationCallback
    {
        #region Public Events, Properties, Methods & Constructors

        private TraceCollection traceCollection;
        private SystemLimitController systemLimitController;
        private List<ObneTec.ILimitController> limitControllerList = new List<ObneTec.ILimitController>(1);

        internal ChannelLimitController()
        {
        }

        public SystemLimitController SystemLimitController
        {
            get 
            {
                return systemLimitController;
            }

            set
            {
                systemLimitController = value;
            }
        }


        public List<ObneTec.ILimitController> LimitControllerList
        {
            get { return limitControllerList; }
            set { limitControllerList = value; }
        }

        public IEnumerator<ObneTec.ILimitController> GetEnumerator()
        {
            return limitControllerList.GetEnumerator();
        }

        public void UpdateAllLimits()
        {
            // Each element is cast to LimitController, so an entry of another ILimitController
            // type would throw InvalidCastException here.
            foreach (LimitController limitCtrl in this.LimitControllerList)
                limitCtrl.UpdateLimits();
        }

        public ObneTec.ILimitController this[ObneTec.MTEnum.TraceEnum key]
        {
            get
            {
                // Relies on the list order matching the trace enum values. For example, a key with
                // value 2 returns the third controller added by the TraceCollection setter, and an
                // index past the end of the list throws ArgumentOutOfRangeException.
                return limitControllerList[(int)key];
            }
        }

        public TraceCollection TraceCollection
        {
            get
            {
                return traceCollection;
            }
            set
            {
                traceCollection = value;
                // Clearing first means the list always mirrors the current collection rather than
                // accumulating controllers from earlier assignments.
                limitControllerList.Clear();
                ObneTec.ILimitController iLimitController;
                foreach (Trace tr in this.TraceCollection)
                {
                    iLimitController = tr.LimitController;
                    limitControllerList.Add(iLimitController);
                } 
            }
        }

        internal void ReportLimitTestStateChanged(LimitController limitController)
        {
            // SystemLimitController must have been set beforehand, or this dereferences null.
            this.SystemLimitController.ReportLimitTestStateChanged(this, limitController);
        }


        public static object accessLock = new object();


        public void ClearAllLimitsInChannel()
        {
            {
                foreach (LimitController limitCtrl in LimitControllerList)
                    limitCtrl.ClearAll();
            }
        }

        #endregion

        #region Serialization and Deserialization

        protected ChannelLimitController(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The values are only kept here. They are read in OnDeserialization, so the list's
                // elements are fully deserialized before they are used.
                this.dsInfo = info;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        SerializationInfo dsInfo;

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
       
                info.AddValue("LimitControllers", this.limitControllerList);
  
        }

        public void OnDeserialization(Object sender)
        {
            limitControllerList 
                = (List<ObneTec.ILimitController>)dsInfo.GetValue("LimitControllers",
                typeof(List<ObneTec.ILimitController>));
            dsInfo = null;
        }

        #endregion        
        
    }
}
