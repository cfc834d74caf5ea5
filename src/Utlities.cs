/*
 * Maps each PATHCONSTANTS value to a folder path for the application. getPath builds most paths
 * under a folder in the machine-wide application data area: DEPENDENCIES is that folder's
 * Dependencies subfolder, and the other calibration and data folders call getPath(DEPENDENCIES)
 * again and append their own subfolder. STARTUP comes from the application's start path, and
 * HELPSYSTEM is a fixed absolute folder. Any failure yields null rather than an exception.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace VallaLio.Impl
{
    [Serializable()]
    public class Utlities : ObneTec.IUtlities
    {
        public Utlities()
        {
        }

        /// <summary>
        /// Auto calibration
        /// </summary>
        public void AutoCal()
        {

        }

        #region -- Enums - PATHCONSTANTS ----------------------------------------------------

        /// <summary>
        /// Each value selects one branch of getPath's switch, and so one folder.
        /// </summary>
        public enum PATHCONSTANTS 
        { 
            DEPENDENCIES,
            SERIALIZATION,
            AUTOCAL,
            MANUALCAL,
            TEMP,
            DATAFILES,
            HELPSYSTEM,
            STARTUP,
            FLATPOWERCAL,
            LINEARPOWERCAL            
        };

        #endregion

        #region TraceCall
        public static void TraceCall()
        {
            // Frame 0 is TraceCall itself, so frame 1 is the method that called it; each name line
            // builds its own StackTrace.
            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            string className = new StackTrace().GetFrame(1).GetMethod().DeclaringType.Name;
        }

        #endregion - TraceCall -

        #region -- public Methods - staging area --------------------------------------------

        #region -- public static string getPath(Utlities.PATHCONSTANTS enumPathConstants) --

        /// <summary>
        /// Gets the path depending on the enumeration.
        /// </summary>        
        public static string getPath(Utlities.PATHCONSTANTS enumPathConstants)
        {
            string basePath = "";
            string returnVal = "";

            // Exceptions from reading the start path or the special folder are caught below and
            // turned into a null result.
            try
            {
                basePath = System.Windows.Forms.Application.StartupPath;
                int index = basePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

                // A start path with no separator returns null for every constant, including those
                // that do not use the start path.
                if (index != -1)
                {
                    string filepath = string.Empty;
                    // The base folder is built with hard-coded backslashes, while the check above
                    // uses the platform's DirectorySeparatorChar.
                    filepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\National Instruments\\RENROTIX";

                    switch (enumPathConstants)
                    {
                        case PATHCONSTANTS.DEPENDENCIES:
                            returnVal = filepath + "\\Dependencies";
                            break;
                        case PATHCONSTANTS.SERIALIZATION:
                            // Subfolder paths recurse into the DEPENDENCIES case, so they repeat
                            // the start-path check and the base-folder lookup. If filepath is X,
                            // this returns X\Dependencies\Serialization\ with a trailing
                            // separator, while DEPENDENCIES itself returns X\Dependencies without
                            // one.
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\Serialization\\";
                            break;
                        case PATHCONSTANTS.AUTOCAL:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\AutoCal\\";
                            break;
                        case PATHCONSTANTS.MANUALCAL:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\ManualCal\\";
                            break;
                        case PATHCONSTANTS.TEMP:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\Temp\\";
                            break;
                        case PATHCONSTANTS.DATAFILES:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\DataFiles\\";
                            break;
                        case PATHCONSTANTS.HELPSYSTEM:
                            // This absolute path ignores both the start path and the base folder.
                            returnVal = "C:\\Program Files\\Rendalor Company\\VectorStarHelpSystem\\";
                            break;
                        case PATHCONSTANTS.STARTUP:
                            // The start path is read again and given a trailing separator, so
                            // callers can append a file name directly.
                            returnVal = System.Windows.Forms.Application.StartupPath + "\\";
                            break;
                        case PATHCONSTANTS.FLATPOWERCAL:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\FlatPowerCal\\";
                            break;
                        case PATHCONSTANTS.LINEARPOWERCAL:
                            returnVal = getPath(PATHCONSTANTS.DEPENDENCIES) + "\\LinearPowerCal\\";
                            break;
                        default:
                            // Same result as DEPENDENCIES; reached only by an integer cast to
                            // PATHCONSTANTS that matches no named value.
                            returnVal = filepath + "\\Dependencies";
                            break;
                    }

                }
                else
                    returnVal = null;
            }
            catch (Exception)
            {

                // Callers receive null on any failure and must check for it before building file
                // names.
                returnVal = null;
            }

            return returnVal;
        }
        #endregion

        #endregion -- public Methods - staging area ------------------------------------------


    }
}
