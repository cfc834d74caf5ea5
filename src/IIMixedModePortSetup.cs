/*
 * Adds a response-type setter to the mixed-mode port setup and defines an enum.
 */
namespace VallaLio.Impl
{
    internal interface IIMixedModePortSetup
        : ObneTec.IMixedModePortSetup
    {
        void SetResponseType(ObneTec.MTEnum.MixedModeEnum responseType);
    }

    /// <summary>
    /// Members take the values 0 to 15 in declaration order, so AA is 4; reordering them shifts any
    /// stored numbers.
    /// </summary>
    internal enum MMmode
    {
        XX,
        XY,
        YX,
        YY,
        AA,
        AB,
        BA,
        BB,
        XA,
        AX,
        XB,
        BX,
        YA,
        AY,
        YB,
        BY
    }
}
