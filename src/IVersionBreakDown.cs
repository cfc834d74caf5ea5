/*
 * Declares a version split into major, minor, a char phase, release and maint numbers, plus a
 * setup flag and an instrument type.
 */
namespace VallaLio.Impl
{
    internal interface IVersionBreakDown
    {
        int Major { get; set; }
        int Minor { get; set; }
        char Phase { get; set; }
        int ReleaseNum { get; set; }
        
        bool Is100KSetup { get; set; }
        ObneTec.MTEnum.InstrumentType InstrumentType { get; set; }
        
        int Maint { get; set; }
    }
}
