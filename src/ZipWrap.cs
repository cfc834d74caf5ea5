/*
 * Packs files into a zip archive and unpacks an archive into one folder, using SharpZipLib
 * streams. Each of the four ZipFiles overloads creates or overwrites the destination file and
 * compresses at the highest level. Each stores every file under its bare file name with the
 * current time, copying it through a 4096-byte buffer. They differ only in how they get the input
 * list: given directly, found by a wildcard, or every .xml file except the names rejected by
 * AddToZip. Zip failures are logged to the event log and rethrown, while UnzipFiles rethrows
 * without logging.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;

namespace VallaLio.Impl
{
    class ZipWrap
    {
        /// <summary>
        /// Archives each path in filenames; sourcePath plays no part here. Entries take only the
        /// file name, so a path such as C:\a\b\log.txt becomes entry log.txt, and two inputs with
        /// the same name give two entries with that name.
        /// </summary>
        public static void ZipFiles(string sourcePath, string destinationPath, List<String> filenames)
        {      
            try
            {
                using (ZipOutputStream oZipStream = new ZipOutputStream(File.Create(destinationPath))) // Zip file destination path  
                {
                    // SharpZipLib levels run from 0, which stores only, to 9, the strongest
                    // compression.
                    oZipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        ZipEntry oZipEntry = new ZipEntry(Path.GetFileName(file));
                        // The entry records when it was archived, not the file's own modification
                        // time.
                        oZipEntry.DateTime = DateTime.Now;
                        // PutNextEntry must come before the Write calls, which then go into this
                        // entry until the next PutNextEntry or Finish.
                        oZipStream.PutNextEntry(oZipEntry);

                        using (FileStream oFileStream = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // The loop writes before it tests, so the last pass reads 0 bytes and
                            // writes nothing. A 10000-byte file takes passes of 4096, 4096, 1808
                            // and 0.
                            do
                            {
                                sourceBytes = oFileStream.Read(buffer, 0, buffer.Length);
                                oZipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    // Finish writes the archive's central directory; without it the file is not a
                    // readable zip.
                    oZipStream.Finish();
                    oZipStream.Close();
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception during processing {0}", Ex);
            
                throw Ex;
            }
        }

        /// <summary>
        /// Same steps as the List overload, for an array of paths.
        /// </summary>
        public static void ZipFiles(string sourcePath, string destinationPath, string[] filenames)
        {
            try
            {
                using (ZipOutputStream oZipStream = new ZipOutputStream(File.Create(destinationPath))) // Zip file destination path  
                {
                    oZipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        ZipEntry oZipEntry = new ZipEntry(Path.GetFileName(file));
                        oZipEntry.DateTime = DateTime.Now;
                        oZipStream.PutNextEntry(oZipEntry);

                        using (FileStream oFileStream = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = oFileStream.Read(buffer, 0, buffer.Length);
                                oZipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    oZipStream.Finish();
                    oZipStream.Close();
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception during processing {0}", Ex);
                
                throw Ex;
            }
        }
        /// <summary>
        /// Zips the files in sourcePath that match wildCard; Directory.GetFiles looks only at the
        /// top folder. If nothing matches, an archive with no entries is still created.
        /// </summary>
        public static void ZipFiles(string sourcePath, string destinationPath, string wildCard)
        {
            try
            {
                // A missing sourcePath throws here, before the destination file is created, and
                // goes to the log-and-rethrow handler.
                string[] filenames = Directory.GetFiles(sourcePath, wildCard);
                using (ZipOutputStream oZipStream = new ZipOutputStream(File.Create(destinationPath))) // Zip file destination path  
                {
                    oZipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        ZipEntry oZipEntry = new ZipEntry(Path.GetFileName(file));
                        oZipEntry.DateTime = DateTime.Now;
                        oZipStream.PutNextEntry(oZipEntry);

                        using (FileStream oFileStream = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = oFileStream.Read(buffer, 0, buffer.Length);
                                oZipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    oZipStream.Finish();
                    oZipStream.Close();
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception during processing {0}", Ex);
                
                throw Ex;
            }
        }

        /// <summary>
        /// Returns false when the path contains one of five fixed names. The test is a
        /// case-sensitive substring match on the whole path, so "OldHamConfig.xml" is also
        /// excluded.
        /// </summary>
        private static bool AddToZip(string fileName)
        {
            bool add = true;
            if (fileName.Contains("InstrumentSettings.xml"))
                add = false;
            else if (fileName.Contains("HamConfig.xml"))
                add = false;
            else if (fileName.Contains("FactoryRFCal.xml"))
                add = false;
            else if (fileName.Contains("FactoryRcvrCal.xml"))
                add = false;
            else if (fileName.Contains("QData.xml"))
                add = false;



            return add;
        }
        /// <summary>
        /// Zips every top-level .xml file in sourcePath except those AddToZip rejects.
        /// </summary>
        public static void ZipFiles(string sourcePath, string destinationPath)
        {
            try
            {
                string[] filenames = Directory.GetFiles(sourcePath, "*.xml");
                using (ZipOutputStream oZipStream = new ZipOutputStream(File.Create(destinationPath))) // Zip file destination path  
                {
                    oZipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        //Don't zip anything with settings..
                        if (AddToZip(file))
                        {
                            ZipEntry oZipEntry = new ZipEntry(Path.GetFileName(file));

                            oZipEntry.DateTime = DateTime.Now;
                            oZipStream.PutNextEntry(oZipEntry);

                            using (FileStream oFileStream = File.OpenRead(file))
                            {
                                int sourceBytes;
                                do
                                {
                                    sourceBytes = oFileStream.Read(buffer, 0, buffer.Length);
                                    oZipStream.Write(buffer, 0, sourceBytes);
                                } while (sourceBytes > 0);
                            }
                        }
                    }
                    oZipStream.Finish();
                    oZipStream.Close();
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception during processing {0}", Ex);
                throw Ex;
            }
        }

        /// <summary>
        /// Extracts every entry of the archive at sourcePath into the single folder
        /// destinationPath.
        /// </summary>
        public static void UnzipFiles(string sourcePath, string destinationPath)
        {
            string outFolder = destinationPath;


            // Opening the archive sits outside the try, so a missing or locked source throws
            // straight to the caller.
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(sourcePath)))
            {
                try
                {

                    ZipEntry theEntry;
                    // GetNextEntry returns null after the last entry, which ends the loop.
                    while ((theEntry = s.GetNextEntry()) != null)
                    {

                        string directoryName = outFolder;

                        // Folder parts of the entry name are dropped, so every entry lands
                        // directly in outFolder. An entry name ending in a separator, such as a
                        // folder entry, gives an empty name and is skipped below.
                        string fileName = Path.GetFileName(theEntry.Name);

                        // create directory
                        if (directoryName.Length > 0)
                        {
                            // CreateDirectory does nothing if the folder already exists, so
                            // calling it for each entry is harmless.
                            Directory.CreateDirectory(directoryName);
                        }

                        if (fileName != String.Empty)
                        {
                            // File.Create overwrites any existing file, so a later entry with the
                            // same file name replaces an earlier one. With an empty
                            // destinationPath the path becomes "\name", rooted at the current
                            // drive.
                            using (FileStream streamWriter = File.Create(directoryName + @"\" + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read on the ZipInputStream returns only the current entry's
                                    // decompressed bytes and returns 0 at that entry's end.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                        }


                    }
                }
                catch (Exception E)
                {
                    throw E;
                }
            }
        }
    }
}
