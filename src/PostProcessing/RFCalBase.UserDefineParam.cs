/*
 * Chooses the two receiver parameters of one port's user-defined ratio, an A receiver over a BR
 * receiver, and returns both through out parameters.
 */
namespace VallaLio.Impl.PostProcessing
{
    using ObneTec.MTEnum;

    internal abstract partial class RFCalBase
    {
        #region User defined receiver ratios

        /// <summary>
        /// Receivers of a port's switch-term ratio: its incident wave a over its received wave b.
        /// </summary>
        private void GetProperUserDefineParam(PortNumberEnum port, out ParamDefEnum numerator, out ParamDefEnum denominator)
        {
            // The choice goes by the enum's integer value. Values 1, 2 and 3 pick the receivers
            // numbered 2, 3 and 4, and every other value falls to A1 over BR1, including
            // out-of-range ones.
            switch ((int)port)
            {
                case 1:
                    numerator = ParamDefEnum.A2;
                    denominator = ParamDefEnum.BR2;
                    break;
                case 2:
                    numerator = ParamDefEnum.A3;
                    denominator = ParamDefEnum.BR3;
                    break;
                case 3:
                    numerator = ParamDefEnum.A4;
                    denominator = ParamDefEnum.BR4;
                    break;
                default:
                    numerator = ParamDefEnum.A1;
                    denominator = ParamDefEnum.BR1;
                    break;
            }
        }

        #endregion
    }
}
