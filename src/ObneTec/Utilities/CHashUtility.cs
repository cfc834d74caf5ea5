using System;
using System.Security.Cryptography;

namespace ObneTec.Utilities
{
    /// <summary>
    /// Result codes of the hash comparisons.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Name of the encrypted license file in the serialization path.
        /// </summary>
        public const string LICENSE_FILE = "License.dat";

        /// <summary>
        /// Outcome of a hash comparison.
        /// </summary>
        public enum Result
        {
            eFail,
            eMatch,
            eNoMatch,
            eException
        }
    }

    /// <summary>
    /// Base of the hash helpers: holds the algorithm and declares hashing and comparing.
    /// </summary>
    public abstract class CHashUtility
    {
        /// <summary>
        /// The algorithm the hashes are computed with.
        /// </summary>
        protected HashAlgorithm m_HashAlgorithm;

        /// <summary>
        /// Stores the algorithm to hash with.
        /// </summary>
        protected CHashUtility(HashAlgorithm hashAlgoObject)
        {
            m_HashAlgorithm = hashAlgoObject;
        }

        /// <summary>
        /// Hashes the text.
        /// </summary>
        public abstract void ComputeHash(String strInput, out String strHashedString);

        /// <summary>
        /// Hashes the text followed by the salt.
        /// </summary>
        public abstract void ComputeHash(String strInput, String strSaltStream, out String strHashedString);

        /// <summary>
        /// Compares the hash of the text with a stored hash.
        /// </summary>
        public abstract void CompareHash(String strInput, String strHashString, out Constants.Result enumResult);

        /// <summary>
        /// Compares the hash of the salted text with a stored hash.
        /// </summary>
        public abstract void CompareHash(String strInput, String strSaltString, String strHashString, out Constants.Result enumResult);
    }
}
