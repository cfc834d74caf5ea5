/*
 * Makes sure at construction that a fixed set of folders exists, creating any that are missing,
 * and exposes each folder as a property that reads the matching IntMTConstants value on every
 * call. Creation goes through MakeSurePathExists, which swallows creation errors and reports
 * whether the folder exists afterwards.
 */
using VallaLio;
using ObneTec;
using System.IO;
using System.Windows.Forms;

namespace VallaLio
{
    namespace Impl
    {
        //**********This class is called by the MTManager FactoryMethod ******************
        internal class SystemPath : ObneTec.ISystemPath
        {
            #region AC_Impl_SystemPath members

            /// <summary>
            /// Creates every folder property except HelpSystemPath; a folder that cannot be created
            /// does not stop construction, and the next one is still tried.
            /// </summary>
            public SystemPath()
            {
        //See IntMTConstants.cs
                bool success = MakeSurePathExists(this.DependenciesFolderPath);
                success = MakeSurePathExists(this.AutocalPath);
                success = MakeSurePathExists(this.ManualCalPath);
                success = MakeSurePathExists(this.DataFilesPath);
                success = MakeSurePathExists(this.FlatPowerCalPath);
                success = MakeSurePathExists(this.LinearPowerCalPath);
                success = MakeSurePathExists(this.StartupPath);
                success = MakeSurePathExists(this.SerializationPath);
                success = MakeSurePathExists(this.TempPath);
                success = MakeSurePathExists(this.DefaultData);

                // Four subfolders are built by appending to DefaultData with a backslash;
                // Directory.CreateDirectory also creates missing parents, so these would succeed
                // even if DefaultData had not been created first.
                success = MakeSurePathExists(this.DefaultData + @"\AutoCal");
                success = MakeSurePathExists(this.DefaultData + @"\Cal");
                success = MakeSurePathExists(this.DefaultData + @"\Data");
                success = MakeSurePathExists(this.DefaultData + @"\Temp");
            }

            /// <summary>
            /// These properties return IntMTConstants values unchanged and compute nothing
            /// themselves.
            /// </summary>
            public string DefaultData
            {
                get
                {
                    return IntMTConstants.RendalorVNAPath;
                }
            }

            public string SerializationPath
            {
                get
                {
                    return IntMTConstants.XMLfilePath;
                }
            }
            public string AutocalPath
            {
                get
                {
                    return IntMTConstants.AutocalFolderPath;
                }
            }
            public string ManualCalPath
            {
                get
                {
                    return IntMTConstants.ManualCalFolderPath;
                }
            }
            public string TempPath
            {
                get
                {
                    return IntMTConstants.TempFolderPath;
                }
            }
            public string DataFilesPath
            {
                get
                {
                    return IntMTConstants.DataFilePath;
                }
            }
            /// <summary>
            /// Exposed only; the constructor does not create this folder.
            /// </summary>
            public string HelpSystemPath
            {
                get
                {
                    return IntMTConstants.HelpSystemPath;
                }
            }
            public string StartupPath
            {
                get
                {
                    return IntMTConstants.StartupPath;
                }
            }
            public string DependenciesFolderPath
            {
                get
                {
                    return IntMTConstants.DependenciesFolderPath;
                }
            }
            public string FlatPowerCalPath
            {
                get
                {
                    return IntMTConstants.FlatPowerCalPath;
                }
            }
            public string LinearPowerCalPath
            {
                get
                {
                    return IntMTConstants.LinearPowerCalPath;
                }
            }
            #endregion
            /// <summary>
            /// Returns false for an empty string without touching the file system; otherwise it
            /// returns true when the folder exists or could be created. A null path passes the
            /// empty check, CreateDirectory throws on it, the catch absorbs that, and the final
            /// Exists check returns false.
            /// </summary>
            bool MakeSurePathExists(string path)
            {
                bool ret = false;
                if (path != "")
                {
                    ret = Directory.Exists(path);
                    if (!ret)
                    {
                        // Any exception from creation, such as a denied permission or an invalid
                        // path, is swallowed.
                        try
                        {
                            Directory.CreateDirectory(path);
                        }
                        catch
                        {

                        }
                        finally
                        {
                            // Rechecking in finally makes the result reflect the folder's real
                            // state, including a folder created in the meantime by another
                            // process.
                            ret = Directory.Exists(path);
                        }
                    }
                }
                return ret;
            }
        }
    }
}
