// Stand-in for the instrument's calibration constant set (RalleRa.DspConst): the same DSP types under a second name.
namespace RalleRa
{
    /// <summary>DSP constants and structures under the calibration library's name.</summary>
    public class DspConst : AC_ManagedDspTypes.DspConst
    {
        /// <summary>Not created.</summary>
        protected DspConst()
        {
        }
    }
}
