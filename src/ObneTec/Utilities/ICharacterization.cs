namespace ObneTec.Utilities
{
    /// <summary>
    /// Characterization data of an automatic calibration module.
    /// </summary>
    public interface ICharacterization
    {
        /// <summary>Installs a characterization file and reads it.</summary>
        bool LoadCharacterizationFile(string filename);
    }
}
