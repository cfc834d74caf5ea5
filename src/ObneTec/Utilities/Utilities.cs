/*
 * Two helpers for persisted settings. RijndaelSymmetricEncryption is one shared instance that
 * writes a string to a Rijndael-encrypted file and reads it back, using a key and IV fixed at
 * construction. By default the file is a license file under the system's serialization path. Every
 * Encrypt and Decrypt call builds a fresh cipher, so calls share only those fixed fields.
 * XMLFileManipulation is opened either for writing, where the caller builds elements with
 * StartSection, WriteNamedParameter and EndSection and must finish with CloseXMLWriter, or for
 * reading, where lookups walk a loaded XmlDocument by element name; most failures become logged
 * errors or null, empty or zero results rather than reaching the caller.
 */
using System;
using System.Xml;
using AC_EventLog;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using VallaLio;
using VallaLio.Impl;
using ObneTec;


namespace ObneTec.Utilities
{
    /// <summary>
    /// Summary description for RijndaelSymmetricEncryption.
    /// </summary>
    public class RijndaelSymmetricEncryption : ISymmetricEncryptionCipher
    {
        /// <summary>
        /// Default target of the parameterless Encrypt and Decrypt overloads, built once in the
        /// constructor; the overloads that take a file name ignore it.
        /// </summary>
        private string m_strFileName;
        /// <summary>
        /// Turned into key bytes by ConvertStringToByteArray on every call; UTF-16 gives two bytes
        /// per character, so a 256-bit (32-byte) key needs a 16-character string.
        /// </summary>
        private string m_strEncryptionKey;
        /// <summary>
        /// Converted the same way, and Rijndael requires the IV length to equal the block size, so
        /// with a 256-bit block this string must be 16 characters (32 bytes); any other length
        /// makes CreateEncryptor or CreateDecryptor throw CryptographicException.
        /// </summary>
        private string m_strInitializationVector;
        /// <summary>
        /// Block and key size are both set to 256 bits by the constructors and copied onto every
        /// new RijndaelManaged before the key and IV are applied.
        /// </summary>
        private int m_AlgorithmBlockSize;
        private int m_AlgorithmKeySize;
        /// <summary>
        /// This field, m_systemPath and m_objectFactory are read only in the constructors to derive
        /// m_strFileName, so clearing them in Shutdown does not stop later Encrypt or Decrypt
        /// calls.
        /// </summary>
        private ISystemControl m_systemControl;
        private ISystemPath m_systemPath;
        private IObjectFactory m_objectFactory;
        /// <summary>
        /// Receives every caught exception from the encrypt and decrypt methods; Shutdown leaves it
        /// set.
        /// </summary>
        private ManagedEventLog m_EventLog;

        #region Singleton
        /// <summary>
        /// Singleton
        /// </summary>
        private static RijndaelSymmetricEncryption m_Cipher = null;
        /// <summary>
        /// Use this to create the singleton 
        /// </summary>
        /// <returns></returns>
        public static RijndaelSymmetricEncryption Instance()
        {
            // Created lazily on first use; both factory methods share this one field, so whichever
            // runs first decides which ISystemControl supplies the serialization path.
            if (m_Cipher == null)
            {
                m_Cipher = new RijndaelSymmetricEncryption("<ENCRYPTION_KEY>",
                                                           "<INIT_VECTOR_16>");
            }
            // Every later call returns the same object, with the key, IV and file name fixed when
            // it was first built.
            return m_Cipher;
        }
        /// <summary>
        /// Same lazy creation as Instance, but with the caller's control instead of one from the
        /// factory; if an instance already exists, sysCtrl is not used at all.
        /// </summary>
        public static RijndaelSymmetricEncryption InstanceWithSystemControl(ISystemControl sysCtrl)
        {
            if (m_Cipher == null)
            {
                m_Cipher = new RijndaelSymmetricEncryption("<ENCRYPTION_KEY>",
                                                           "<INIT_VECTOR_16>", sysCtrl);
            }
            return m_Cipher;
        }
        /// <summary>
        /// Private constructor
        /// </summary>
        /// <param name="strEncryptionKey"></param>
        /// <param name="strInitializationVector"></param>
        private RijndaelSymmetricEncryption(string strEncryptionKey,
                                            string strInitializationVector)
        {
            m_strEncryptionKey = strEncryptionKey;
            m_strInitializationVector = strInitializationVector;
            m_AlgorithmBlockSize = 256;
            m_AlgorithmKeySize = 256;
            m_objectFactory = RootFactory.Instance.GetFactory("");
            // The control is resolved by the name "ClientApp" from the default factory, so the
            // root factory must be ready before the first Instance call.
            m_systemControl = m_objectFactory.GetSystemControl("ClientApp");
            m_systemPath = m_systemControl.SystemPath;
            // Plain string concatenation, so SerializationPath must already end with a directory
            // separator for the license file to land inside that folder.
            m_strFileName = m_systemPath.SerializationPath + Constants.LICENSE_FILE;
            m_EventLog = ManagedEventLog.GetInstance();
        }
        private RijndaelSymmetricEncryption(string strEncryptionKey,
                                    string strInitializationVector,ISystemControl sysCtrl)
        {
            m_strEncryptionKey = strEncryptionKey;
            m_strInitializationVector = strInitializationVector;
            m_AlgorithmBlockSize = 256;
            m_AlgorithmKeySize = 256;
            m_objectFactory = RootFactory.Instance.GetFactory("");
            // The caller's control is used directly; if sysCtrl is null the next line throws
            // NullReferenceException, the constructor fails and no shared instance is stored.
            m_systemControl = sysCtrl;
            m_systemPath = m_systemControl.SystemPath;
            m_strFileName = m_systemPath.SerializationPath + Constants.LICENSE_FILE;
            m_EventLog = ManagedEventLog.GetInstance();
        }
        #endregion Singleton

        /// <summary>
        /// Drops the factory and system references but keeps the file name, key, IV and event log,
        /// and does not reset the shared instance, so Instance still returns this object and its
        /// Encrypt and Decrypt keep working.
        /// </summary>
        public void Shutdown()
        {
            m_systemPath = null;
            m_systemControl = null;
            m_objectFactory = null;
            m_objectFactory = null;
        }
        /// <summary>
        /// Converst a string to a byte array
        /// </summary>
        /// <param name="strConvertString"></param>
        /// <returns></returns>
        private byte[] ConvertStringToByteArray(string strConvertString)
        {
            // UTF-16 little-endian with no byte order mark, two bytes per character, so a
            // 5-character string yields 10 bytes; Decrypt reads with the same encoding, so the two
            // must change together.
            UnicodeEncoding objUnicodeEncoder = new UnicodeEncoding();
            return (objUnicodeEncoder.GetBytes(strConvertString));
        }
        /// <summary>
        /// This encrypts to the default license file in the serialization path
        /// </summary>
        /// <param name="strContent"></param>
        public void Encrypt(string strContent)
        {
            // Every exception is logged and swallowed, so the caller cannot tell from this method
            // whether the file was written.
            try
            {
                // Encryption/Decryption code adopted from the example in MSDN
                File.Delete(m_strFileName);
                // The old file is deleted first because FileMode.CreateNew throws IOException when
                // the file exists; File.Delete does nothing for an absent file, but a missing
                // directory still raises an IOException that lands in the first catch.
                FileStream CypherFile = new FileStream(m_strFileName, FileMode.CreateNew, FileAccess.Write);
                //Get the byte representation of the configuration string
                byte[] bytStringData = ConvertStringToByteArray(strContent);

                // A new cipher per call, with the default CBC mode and PKCS7 padding; the
                // ciphertext is padded to a multiple of 32 bytes, so 10 plaintext bytes become 32
                // bytes on disk.
                RijndaelManaged objCrypto = new RijndaelManaged();
                objCrypto.BlockSize = m_AlgorithmBlockSize;
                objCrypto.KeySize = m_AlgorithmKeySize;
                //Generate the encryption key
                byte[] bytEncrKey = ConvertStringToByteArray(m_strEncryptionKey);

                //Generate the initialization vector
                byte[] bytIV = ConvertStringToByteArray(m_strInitializationVector);
                // Key and IV lengths are checked here; a wrong length raises
                // CryptographicException after the FileStream above has already created an empty
                // file.
                ICryptoTransform encryptor = objCrypto.CreateEncryptor(bytEncrKey, bytIV);

                CryptoStream csEncryptedData = new CryptoStream(CypherFile, encryptor, CryptoStreamMode.Write);
                //write the encrypted data
                csEncryptedData.Write(bytStringData, 0, bytStringData.Length);
                // Closing the CryptoStream writes the final padded block, without which Decrypt
                // cannot read the file; it also closes CypherFile, so the following Close has
                // nothing left to do.
                csEncryptedData.Close();
                CypherFile.Close();
            }
            catch (IOException objIOException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                      "RijndaelSymmetricEncryption: An IO exception has occured in the Encrypt method" + objIOException.Message);

            }
            catch (CryptographicException objCryptoException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A Cryptographic exception occured in the Encrypt method" + objCryptoException.Message);
            }
            catch (Exception objException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A general exception occured in the Encrypt method" + objException.Message);
            }
        }
        /// <summary>
        /// This encrypts using the file specified by the strFileName parameter of the method
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strContent"></param>
        public void Encrypt(string strFileName, string strContent)
        {
            // Same steps as the other Encrypt, but the path comes from the caller and
            // m_strFileName is left alone; it uses the same key and IV, so Decrypt with the same
            // path reverses it.
            try
            {
                // Encryption/Decryption code adopted from the example in MSDN
                File.Delete(strFileName);
                FileStream CypherFile = new FileStream(strFileName, FileMode.CreateNew, FileAccess.Write);
                //Get the byte representation of the configuration string
                byte[] bytStringData = ConvertStringToByteArray(strContent);

                RijndaelManaged objCrypto = new RijndaelManaged();
                objCrypto.BlockSize = m_AlgorithmBlockSize;
                objCrypto.KeySize = m_AlgorithmKeySize;
                //Generate the encryption key
                byte[] bytEncrKey = ConvertStringToByteArray(m_strEncryptionKey);

                //Generate the initialization vector
                byte[] bytIV = ConvertStringToByteArray(m_strInitializationVector);
                ICryptoTransform encryptor = objCrypto.CreateEncryptor(bytEncrKey, bytIV);

                CryptoStream csEncryptedData = new CryptoStream(CypherFile, encryptor, CryptoStreamMode.Write);
                //write the encrypted data
                csEncryptedData.Write(bytStringData, 0, bytStringData.Length);
                csEncryptedData.Close();
                CypherFile.Close();
            }
            catch (IOException objIOException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                      "RijndaelSymmetricEncryption: An IO exception has occured in the Encrypt method" + objIOException.Message);

            }
            catch (CryptographicException objCryptoException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A Cryptographic exception occured in the Encrypt method" + objCryptoException.Message);
            }
            catch (Exception objException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A general exception occured in the Encrypt method" + objException.Message);
            }
        }
        /// <summary>
        /// This method decrypts the content of the default license file in the serialization path
        /// </summary>
        /// <param name="strContent"></param>
        public void Decrypt(out string strContent)
        {
            // Preset so that the caller receives an empty string, not an unassigned value,
            // whenever a cryptographic or IO failure is logged below.
            strContent = System.String.Empty;
            try
            {
                // FileMode.Open throws FileNotFoundException, an IOException, when the license
                // file is absent; the IO catch logs it and the caller gets an empty string.
                FileStream objCypherFileStream = new FileStream(m_strFileName, FileMode.Open, FileAccess.Read);

                RijndaelManaged objDecryptCrypto = new RijndaelManaged();
                objDecryptCrypto.BlockSize = m_AlgorithmBlockSize;
                objDecryptCrypto.KeySize = m_AlgorithmKeySize;

                //Get the encryption key
                byte[] bytEncrKey = ConvertStringToByteArray(m_strEncryptionKey);

                //Generate the initialization vector
                byte[] bytIV = ConvertStringToByteArray(m_strInitializationVector);

                // Must use the same key, IV, block size and key size as Encrypt; a file written
                // with other values usually fails the padding check while being read and raises
                // CryptographicException, again leaving an empty result.
                ICryptoTransform decryptor = objDecryptCrypto.CreateDecryptor(bytEncrKey, bytIV);

                //create the crypto stream
                CryptoStream csDecrypt = new CryptoStream(objCypherFileStream, decryptor, CryptoStreamMode.Read);

                //Read the Unencrypted data into the string
                StreamReader objStreamReader = new StreamReader(csDecrypt, new UnicodeEncoding());
                // ReadToEnd pulls every decrypted block, with the padding removed, and decodes the
                // bytes as UTF-16 to match ConvertStringToByteArray.
                strContent = objStreamReader.ReadToEnd();
                csDecrypt.Close();
                objCypherFileStream.Close();
            }
            catch (CryptographicException objCryptoException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A Cryptographic exception occured in the Decrypt method" + objCryptoException.Message);
            }
            catch (IOException objIOException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: There appears to be a problem with the Options Source. Check and make sure that everything is in order" + objIOException.Message);
            }
            catch (Exception objException)
            {
                // Unlike the two catches above, any other exception, such as
                // UnauthorizedAccessException for a protected file, is logged as information and
                // passed on, so callers of Decrypt must be ready to handle it.
                m_EventLog.WriteInfoFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A general exception occured in the Decrypt method. Throwing this exception to be handled by the caller" + objException.Message);
                throw objException;
            }
        }
        /// <summary>
        /// This method decrypts the file whose filename is passed as the first parameter
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strContent"></param>
        public void Decrypt(string strFileName, out string strContent)
        {
            // Same as the other Decrypt but reads the caller's path; Encrypt(path, text) followed
            // by Decrypt(path, out text) round-trips because both use this instance's key and IV.
            strContent = System.String.Empty;
            try
            {
                FileStream objCypherFileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);

                RijndaelManaged objDecryptCrypto = new RijndaelManaged();
                objDecryptCrypto.BlockSize = m_AlgorithmBlockSize;
                objDecryptCrypto.KeySize = m_AlgorithmKeySize;

                //Get the encryption key
                byte[] bytEncrKey = ConvertStringToByteArray(m_strEncryptionKey);

                //Generate the initialization vector
                byte[] bytIV = ConvertStringToByteArray(m_strInitializationVector);

                ICryptoTransform decryptor = objDecryptCrypto.CreateDecryptor(bytEncrKey, bytIV);

                //create the crypto stream
                CryptoStream csDecrypt = new CryptoStream(objCypherFileStream, decryptor, CryptoStreamMode.Read);

                //Read the Unencrypted data into the string
                StreamReader objStreamReader = new StreamReader(csDecrypt, new UnicodeEncoding());
                strContent = objStreamReader.ReadToEnd();
                csDecrypt.Close();
                objCypherFileStream.Close();
            }
            catch (CryptographicException objCryptoException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A Cryptographic exception occured in the Decrypt method" + objCryptoException.Message);
            }
            catch (IOException objIOException)
            {
                m_EventLog.WriteErrorFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: There appears to be a problem with the Options Source. Check and make sure that everything is in order" + objIOException.Message);
            }
            catch (Exception objException)
            {
                m_EventLog.WriteInfoFromSource(ManagedEventLog.LogSources.LogFrontPanel,
                                                    "RijndaelSymmetricEncryption: A general exception occured in the Decrypt method. Throwing this exception to be handled by the caller" + objException.Message);
                throw objException;
            }
        }
    }

    /// <summary>
    /// Wraps one XML file in either write mode, backed by m_XMLTextWriter, or read mode, backed by
    /// m_XmlDocument; only the member for the chosen mode is created, so calling a write method on
    /// a reader, or a lookup on a writer, dereferences null.
    /// </summary>
    public class XMLFileManipulation
    {
        /// <summary>
        /// Recorded by the file constructors and exposed through FileName; it stays null for the
        /// string constructor, and the read and write methods never use it.
        /// </summary>
        private string m_strFileName;
        private XmlTextWriter m_XMLTextWriter;
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Encoding passed to the XmlTextWriter in both write-mode constructors.
        /// </summary>
        private System.Text.Encoding m_encoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// Holds the exception most recently swallowed by the four-argument constructor or by one
        /// of the guarded lookups.
        /// </summary>
        private Exception m_dummyExceptionRef;

        //Properties
        public string FileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }
        /// <summary>
        /// Null when the object was opened for writing.
        /// </summary>
        public XmlDocument DOM
        {
            get { return m_XmlDocument; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="strFileName">Name of the persisted option file.</param>
        /// <param name="bRead">Persist(false) or read(true) option file.</param>
        public XMLFileManipulation(string strFileName, bool bRead)
        {
            //Save the filename
            m_strFileName = strFileName;
            //if bRead is false, we need to set up the objects to write
            if (false == bRead)
            {
                //Create the xml file
                m_XMLTextWriter = new XmlTextWriter(strFileName, m_encoding);
                //Writing of tags formatted into a text file
                m_XMLTextWriter.Formatting = Formatting.Indented;

                //Write the document start
                m_XMLTextWriter.WriteStartDocument(false);
                //Write the document type
                m_XMLTextWriter.WriteDocType("OptionConfiguration", null, null, null);
                //Write a comment that identifies the xml file
                m_XMLTextWriter.WriteComment("Setup XML that persists System Option configuration");
            }
            else if (true == bRead)
            {
                //read the option configuration file into the DOM (document object model) structure
                m_XmlDocument = new XmlDocument();
                // Clearing the resolver stops Load from fetching any external DTD or entity that
                // the file refers to.
                m_XmlDocument.XmlResolver = null;
                // Load throws on a missing file or malformed XML, and this constructor does not
                // catch it.
                m_XmlDocument.Load(strFileName);
            }
        }
        /// <summary>
        /// Parses an XML string instead of a file; FileName stays null and only the read methods
        /// can be used.
        /// </summary>
        public XMLFileManipulation(string strXML)
        {
            //read the option configuration file into the DOM (document object model) structure
            m_XmlDocument = new XmlDocument();
            m_XmlDocument.XmlResolver = null;
            // Exceptions from LoadXml reach the caller.
            m_XmlDocument.LoadXml(strXML);

        }
        /// <summary>
        /// Same as the two-argument file constructor but with a caller-chosen DOCTYPE name and
        /// comment; any failure is stored in m_dummyExceptionRef, leaving a null writer or DOM that
        /// the guarded lookups turn into null or zero.
        /// </summary>
        public XMLFileManipulation(string strFileName, string strDocType,
                                   string strComments, bool bRead)
        {
            //Save the filename
            m_strFileName = strFileName;
            try
            {
                //if bRead is false, we need to set up the objects to write
                if (false == bRead)
                {
                    //Create the xml file
                    m_XMLTextWriter = new XmlTextWriter(strFileName, m_encoding);
                    //Writing of tags formatted into a text file
                    m_XMLTextWriter.Formatting = Formatting.Indented;

                    //Write the document start
                    m_XMLTextWriter.WriteStartDocument(false);
                    //Write the document type
                    m_XMLTextWriter.WriteDocType(strDocType, null, null, null);
                    //Write a comment that identifies the xml file
                    m_XMLTextWriter.WriteComment(strComments);
                }
                else if (true == bRead)
                {
                    //read the option configuration file into the DOM (document object model) structure
                    m_XmlDocument = new XmlDocument();
                    m_XmlDocument.XmlResolver = null;
                    m_XmlDocument.Load(strFileName);
                }
            }
            catch (Exception e)
            {
                m_dummyExceptionRef = e;
            }
        }
        /// <summary>
        /// Writes the Named parameter and corresponding value to the XML file.
        /// </summary>
        /// <param name="strParameterName">Name of parameter to write to the XML file.</param>
        /// <param name="strValue">Value of parameter to write to the XML file.</param>
        public void WriteNamedParameter(string strParameterName, string strValue)
        {
            // WriteElementString writes a complete element with escaped text inside whatever
            // section is open; for example ("Gain", "5") gives <Gain>5</Gain>.
            m_XMLTextWriter.WriteElementString(strParameterName, strValue);
        }

        /// <summary>
        /// This function writes the named section to the XML file.
        /// </summary>
        /// <param name="strSectionName">Name of the section to write.</param>
        public void StartSection(string strSectionName)
        {
            // Opens an element that stays open until the matching EndSection; sections nest in the
            // order they are started.
            m_XMLTextWriter.WriteStartElement(strSectionName);
        }
        /// <summary>
        /// This functions terminates a section.
        /// </summary>
        public void EndSection()
        {
            // Closes the most recently opened section, so StartSection and EndSection calls must
            // pair up like brackets.
            m_XMLTextWriter.WriteEndElement();
        }
        /// <summary>
        /// Read a named parameter from the XML file. Return string
        /// </summary>
        /// <param name="strParameterName">Name of the parameter to look up.</param>
        /// <param name="strValue">Output string.</param>
        public void ReadNamedParameter(string strParameterName, out string strValue)
        {
            //A list to hold all the tags of type <strParameterName>
            XmlNodeList objNodeList = null;
            //A string to hold the corresponding value
            string strReturnValue = null;
            //Using XMLDocument object, get all the elements with the tag Strparametername
            objNodeList = m_XmlDocument.GetElementsByTagName(strParameterName);
            //iterate through the list and get the corresponding parameter
            foreach (XmlNode objNode in objNodeList)
            {
                // Matches come from any depth in the document and each one overwrites the last, so
                // with duplicate tags the last in document order wins and with none the result is
                // null; there is no try here, so on a writer, whose DOM is null, this throws.
                strReturnValue = objNode.InnerText;
            }
            strValue = strReturnValue;
        }
        /// <summary>
        /// Read a named parameter from the XML file. Return string
        /// </summary>
        /// <param name="strParameterName">Name of the parameter to look up.</param>
        /// <param name="strValue">Output string.</param>
        public void ReadNamedParameter(string strParameterName, string strParentNode,
                                       string strGrandParent, out string strValue)
        {
            // A list to hold all the tags of type <strParameterName>
            XmlNodeList objNodeList = null;
            // A handle to hold the parent node
            XmlNode objParentNode = null;
            // For <Root><Chan><Gain>5</Gain></Chan></Root> the call ("Gain", "Chan", "Root")
            // returns "5"; the grandparent is matched only among the document's top-level nodes,
            // so it must name the document element.
            try
            {
                //Using XMLDocument object, get the child nodes from the XML Document
                objNodeList = m_XmlDocument.ChildNodes;
                // If no top-level node matches, objParentNode stays null, the next ChildNodes
                // access throws, and the catch returns null.
                foreach (XmlNode objChildNode in objNodeList)
                {
                    //if the child nodes name is GLOBAL, then the parent node is GLOBAL
                    //this is the only node that is parented at the root
                    if (objChildNode.Name == strGrandParent)
                    {
                        //Save the GLOBAL Parent
                        objParentNode = objChildNode;
                    }
                }
                //get hold of the NodeEntry node
                XmlNodeList ChannelNodeList = objParentNode.ChildNodes;
                foreach (XmlNode objNode in ChannelNodeList)
                {
                    string testval = objNode.Name;
                    // Every child with the parent name is searched in turn, and the first matching
                    // parameter under any of them is returned.
                    if (testval == strParentNode)
                    {
                        XmlNodeList SettingsNodeList = objNode.ChildNodes;
                        foreach (XmlNode SettingsNode in SettingsNodeList)
                        {
                            if (SettingsNode.Name == strParameterName)
                            {
                                //need a value here to be returned to the caller
                                strValue = SettingsNode.InnerText;
                                return;
                            }
                        }
                    }
                }
                // Reached when the path of names leads nowhere or the parameter is absent under
                // every matching parent.
                strValue = null;
            }
            catch (Exception e)
            {
                strValue = null;
                m_dummyExceptionRef = e;
            }
        }
        /// <summary>
        /// Same walk one level deeper: great-grandparent at the top level, then grandparent, parent
        /// and parameter; for
        /// &lt;R&gt;&lt;A&gt;&lt;B&gt;&lt;P&gt;1&lt;/P&gt;&lt;/B&gt;&lt;/A&gt;&lt;/R&gt; the call
        /// ("P", "B", "A", "R") returns "1".
        /// </summary>
        public void ReadNamedParameter(string strParameterName, string strParentNode,
                                       string strGrandParent, string strGreatGrandParent,
                                       out string strValue)
        {
            // A list to hold all the tags of type <strParameterName>
            XmlNodeList objNodeList = null;
            XmlNodeList VerticalStimOptions;
            XmlNodeList SettingsNodeList;
            // A handle to hold the parent node
            XmlNode objParentNode = null;
            // Preset so that every exit path, including the catch, leaves null when nothing is
            // found.
            strValue = null;
            try
            {
                //Using XMLDocument object, get the child nodes from the XML Document
                objNodeList = m_XmlDocument.ChildNodes;
                foreach (XmlNode objChildNode in objNodeList)
                {
                    //if the child nodes name is VERTICAL_STIM, then the parent node is GLOBAL
                    //this is the only node that is parented at the root
                    if (objChildNode.Name == strGreatGrandParent)
                    {
                        //Save the GLOBAL Parent
                        objParentNode = objChildNode;
                    }
                }
                //get hold of the NodeEntry node
                XmlNodeList ChannelNodeList = objParentNode.ChildNodes;
                foreach (XmlNode ChannelNode in ChannelNodeList)
                {
                    string val = ChannelNode.Name;
                    if (val == strGrandParent)
                    {
                        VerticalStimOptions = ChannelNode.ChildNodes;
                        foreach (XmlNode StimNode in VerticalStimOptions)
                        {
                            val = StimNode.Name;
                            if (val == strParentNode)
                            {
                                SettingsNodeList = StimNode.ChildNodes;
                                foreach (XmlNode SettingsNode in SettingsNodeList)
                                {
                                    if (SettingsNode.Name == strParameterName)
                                    {
                                        strValue = SettingsNode.InnerText;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                strValue = null;
            }
            catch (Exception e)
            {
                strValue = null;
                m_dummyExceptionRef = e;
            }
        }
        /// <summary>
        /// Counts the direct children of the top-level node named strParentNode, of every node
        /// kind, so comments count as well as elements; an unknown name, or an object opened for
        /// writing, yields 0 through the catch.
        /// </summary>
        public void GetNodeCount(string strParentNode, out int iNodeCount)
        {
            XmlNodeList objNodeList = null;
            XmlNode objParentNode = null;
            try
            {
                objNodeList = m_XmlDocument.ChildNodes;
                foreach (XmlNode objChildNode in objNodeList)
                {
                    if (objChildNode.Name == strParentNode)
                    {
                        objParentNode = objChildNode;
                    }
                }
                XmlNodeList ObjectList = objParentNode.ChildNodes;
                iNodeCount = ObjectList.Count;
            }
            catch (Exception e)
            {
                iNodeCount = 0;
                m_dummyExceptionRef = e;
            }
        }

        /// <summary>
        /// Unlike GetNodeCount, this matches the tag at any depth and counts the children of the
        /// last match; with two &lt;Chan&gt; elements holding 3 and 5 children the result is 5, and
        /// no match yields 0.
        /// </summary>
        public void GetSecondLevelNodeCount(string strParentNode, out int iNodeCount)
        {
            XmlNodeList objNodeList = null;
            XmlNodeList objParentNode = null;
            try
            {
                objNodeList = m_XmlDocument.GetElementsByTagName(strParentNode);
                foreach (XmlNode Node in objNodeList)
                {
                    objParentNode = Node.ChildNodes;
                }
                iNodeCount = objParentNode.Count;
            }
            catch (Exception e)
            {
                iNodeCount = 0;
                m_dummyExceptionRef = e;
            }
        }
        public void Create(string strFileName, string strComments)
        {

        }

        /// <summary>
        /// Must be called once writing is done, or buffered output may not reach the file; on an
        /// object opened for reading it throws because no writer exists.
        /// </summary>
        public void CloseXMLWriter()
        {
            //Writes data in the text writer out to the string and writes out
            //any currently buffered data to the underlying stream.
            m_XMLTextWriter.Flush();
            //Closes the text writer and the underlying stream
            m_XMLTextWriter.Close();
        }
    }
}
