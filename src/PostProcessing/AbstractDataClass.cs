/*
 * Holds a trace's final data as three parallel float buffers (real, imaginary, magnitude-squared),
 * plus a start/stop index pair and a data-ready event. Callers reach the buffers through the enum
 * indexer or the named properties. Resizing goes through the NumPoints setter, which hands the new
 * count to the subclass's SetNumPoints, so the subclass keeps the buffer contents and numPoints in
 * step. FireDataReadyEvent passes a caller-supplied buffer and range to handlers of the explicitly
 * implemented IFinalData.DataReady event.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal abstract class AbstractDataClass : ObneTec.IFinalData
    {
        #region VARIABLES
        protected List<List<float>> data;		// holds all data buffers
        protected List<float> realValues;		// abstracted access to real buffer
        protected List<float> imagValues;		// abstracted access to imag buffer
        protected List<float> conjugateSquare;	// abstracted access to conjugate square buffer
        /// <summary>
        /// Starting point count; FinalData fills its buffers to this length in its constructor.
        /// </summary>
        protected int numPoints = 201;
        protected MTEnum.TraceBuffEnum id;		// id of this buffer
        protected int startIndex;
        protected int stopIndex;
        #endregion

        #region PROPERTIES
        public int NumPoints 
        {
            get { return numPoints; }
            set { SetNumPoints(value); }
        }

        internal void SetNumPointsToOne()
        {
        }

        public System.Collections.Generic.List<float> RealValues
        {
            get { return realValues; }
            internal set { realValues = value; }
        }

        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        public int StopIndex
        {
            get { return stopIndex; }
            set { stopIndex = value; }
        }

        /// <summary>
        /// Fixed at three, matching the three buffers the indexer can return.
        /// </summary>
        public Int32 Count
        {
            get { return 3; }
        }

        public List<float> this[MTEnum.FinalDataEnum key]
        {
          get
          {
            // The real buffer is the fallback, so a key outside the three cases returns the real
            // values rather than null.
            List<float> retVal = this.realValues;
            switch( key )
            { 
              case MTEnum.FinalDataEnum.RealEnum:
                retVal = RealValues;
                break;
              case MTEnum.FinalDataEnum.ImaginaryEnum:
                retVal = ImagValue;
                break;
              case MTEnum.FinalDataEnum.MagnitudeSquaredEnum:
                retVal = ConjugateSquare;
                break;
            }
            return retVal;
          }
        }

        public List<float> ImagValue
        {
            get { return imagValues; }
            internal set { imagValues = value; }
        }

        public MTEnum.TraceBuffEnum BuffId
        {
            get { return id; }
        }

        public List<float> ConjugateSquare
        {
            internal set { conjugateSquare = value; }
            get { return conjugateSquare; }
        }
        #endregion

        #region METHODS
        public void SetStartStop( int start, int stop )
        {
            // Both indexes are written under one lock, so another caller locking on this instance
            // sees them change together; the separate StartIndex and StopIndex setters take no
            // lock.
            lock( this )
            {
                startIndex = start;
                stopIndex = stop;
            }
        }

        public void FireDataReadyEvent(List<float> traceData, int start, int stop)
        {
          // Raised only when at least one handler is attached. DataReady is an explicit interface
          // event, so handlers must subscribe through an IFinalData reference.
          if( dataReady != null )
          {
            dataReady( this, new TraceDataventArgs( traceData, start, stop ) );
          }
        }
        protected abstract void SetNumPoints( int points );
        #endregion

        #region Events
        private event EventHandler<TraceDataventArgs> dataReady;
        event EventHandler<TraceDataventArgs> ObneTec.IFinalData.DataReady
        {
            add { dataReady += value; }
            remove { dataReady -= value; }
        }
        #endregion
    }
}
