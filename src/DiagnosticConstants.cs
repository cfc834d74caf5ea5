using System;
using AC_ManagedDspTypes;
using ObneTec.MTEnum;

namespace VallaLio.Impl
{
    /// <summary>Names shown in diagnostic messages, looked up by the number the DSP reports.</summary>
    internal static class DiagnosticConstants
    {
        /// <summary>Names of the ALC bands.</summary>
        internal static readonly DiagnosticNameTable AlcBandString = new DiagnosticNameTable(typeof(DspConst.ALC_BAND_TYPE));

        /// <summary>Names of the Vesuvius self tests.</summary>
        internal static readonly DiagnosticNameTable SelfTestString = new DiagnosticNameTable(typeof(SelfTestNameEnum));

        /// <summary>Names of the Krakatoa self tests.</summary>
        internal static readonly DiagnosticNameTable SelfTestStringKrakatoa = new DiagnosticNameTable(typeof(SelfTestNameEnumKrakatoa));
    }

    /// <summary>Names of the members of an enumeration, indexed by their value.</summary>
    internal sealed class DiagnosticNameTable
    {
        private readonly Type enumType;

        /// <summary>Creates the table of enumType.</summary>
        internal DiagnosticNameTable(Type enumType)
        {
            this.enumType = enumType;
        }

        /// <summary>Gets the name of the member with this value, or the value itself when none has it.</summary>
        internal string this[int value]
        {
            get { return Enum.GetName(enumType, value) ?? value.ToString(); }
        }
    }
}
