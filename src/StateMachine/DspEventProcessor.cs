/*
 * Implements IDspEventProcessor with a Run method that always throws.
 */
using System;

namespace VallaLio.Impl.StateMachine
{
    [Serializable]
    internal class DspEventProcessor: IDspEventProcessor
    {
        #region

        #region IDspEventProcessor Members

        public void Run()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #endregion
    }
}
