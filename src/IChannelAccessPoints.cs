using System.Collections.Generic;
using System.Collections;
using ObneTec;
using AC_ManagedDspTypes;
using VallaLio.Impl.PostProcessing;
using VallaLio.Impl;
using VallaLio.Impl.Validation;
using Rendalor.Calibration;

namespace VallaLio.Impl
{
    /// <summary>
    ///  This class contains all of the objects that a channel needs to 
    ///  instantiate/fire/and recieve notifications from within the middle tier
    /// </summary>
    internal interface IChannelAccessPoints
    {
        /// <summary>
        /// current loaded application object
        /// </summary>
        IIApplicationAccessPoint ActiveAppAccessPointObj { get; set; }

        /// <summary>
        /// Instance of noraml application
        /// </summary>
        IDictionary<MTEnum.ApplicationEnum, IIApplicationAccessPoint> AppAccessPointObj { get; }

        /// <summary>
        /// Instance of TR application with Normal app inheritence
        /// </summary>
        IIApplicationAccessPoint TrAccessPointObj { get; set; }

        /// <summary>
        /// Instance of Harm application with Normal app inheritence
        /// </summary>
        IIApplicationAccessPoint HarmAccessPointObj { get; set; }

        /// <summary>
        /// Instance of Imd application with Harmonics(Multi app type) app inheritence
        /// </summary>
        IIApplicationAccessPoint ImdAccessPointObj { get; set; }

        /// <summary>
        /// system control
        /// </summary>
        ISystemControl SysCtrl { get; set; }
    }
}
