/*
 * Plain data holders for display information: per-channel external-source info, sweep-time info,
 * and generic event arguments whose value type the caller chooses.
 */
using System;
using AC_ManagedDspTypes;


namespace VallaLio.Impl.HardwareAbstraction
{
    class DspExtSrcDisplayInfo
    {
        public UInt32 channelNum;
        public DspConst.EXTERNAL_SRCS srcNum;
        public DspConst.GENERAL_INFO generalInfo;
        public DspConst.SUB_STATUS_TYPE subStatus;
    }

    class DspSweepTimeInfo
    {
        public UInt32 channelNum;
        public DspConst.GENERAL_INFO generalInfo;
        /// <summary>
        /// New instances start marked as uncached time info until a caller overwrites the field.
        /// </summary>
        public DspConst.SUB_STATUS_TYPE subStatus = DspConst.SUB_STATUS_TYPE.UNCACHED_TIME_INFO;
    }

    class DspDisplayInfoArgs<T> : EventArgs
    {
        public UInt32 channelNum;
        public DspConst.DIF_INFO_DISPLAY_ID m_Id;
        public DspConst.STATUS_TYPE m_Status;
        public DspConst.SUB_STATUS_TYPE m_SubStatus;
        public UInt32 m_SubStatus2;
        public T m_Value;
    }
}
