namespace VallaLio.Impl
{
    /// <summary>Receiver bits of a response table: high nibble numerator ports, low nibble denominator ports.</summary>
    internal enum ResponseParam : ushort
    {
        /// <summary>Port one denominator.</summary>
        T1Den = 0x01,
        /// <summary>Port two denominator.</summary>
        T2Den = 0x02,
        /// <summary>Port one numerator.</summary>
        T1Num = 0x10,
        /// <summary>Port two numerator.</summary>
        T2Num = 0x20
    }
}
