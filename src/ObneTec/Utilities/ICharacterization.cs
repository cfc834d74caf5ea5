namespace ObneTec.Utilities
{
    /// <summary>
    /// Characterization data of an automatic calibration module.
    /// </summary>
    public interface ICharacterization
    {
    }
}
