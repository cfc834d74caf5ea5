namespace VallaLio.Impl
{
    using System;
    using ObneTec;

    /// <summary>
    /// This class represents any other VNAs other than the VIVNA
    /// </summary>
    [Serializable]
    class BasicSystemLimitController : SystemLimitController
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal BasicSystemLimitController(SystemControl sysCtrl)
            : base(sysCtrl)
        {

        }
    }
}
