/*
 * Hashes strings by encoding them as UTF-8, running them through a caller-supplied HashAlgorithm
 * and returning the digest as Base64, optionally with a salt appended to the input bytes.
 * Instances come from Instance, which keeps one shared object and replaces it when a different
 * algorithm object is passed. The comparison methods recompute a hash from plain input and report
 * match or no match through an out result, setting eException and rethrowing when anything fails.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ObneTec.Utilities
{
	public class CHashAlgorithmImpl : CHashUtility
	{
        #region Impl
        private static CHashAlgorithmImpl   m_HashAlgoImpl;
        public static CHashAlgorithmImpl Instance(HashAlgorithm hashAlgoObject)
        {
            // The != compares references, so an equivalent but separate algorithm object still
            // creates a new wrapper, and an instance obtained earlier stays bound to its old
            // algorithm.
            if (CHashAlgorithmImpl.m_HashAlgoImpl == null || CHashAlgorithmImpl.m_HashAlgoImpl.GetAlgorithmObject() != hashAlgoObject)
            {
                m_HashAlgoImpl = new CHashAlgorithmImpl(hashAlgoObject);
            }
            return m_HashAlgoImpl;
        }

        private HashAlgorithm GetAlgorithmObject()
        {
            return m_HashAlgorithm;
        }

        /// <summary>
		/// consturctor that accepts an instance of 
		/// HashAlgorithm class..
		/// </summary>
		private CHashAlgorithmImpl(HashAlgorithm hashAlgoObject):base(hashAlgoObject)
		{
			
		}
		#endregion

		#region Impl Methods

        public override unsafe void ComputeHash(String strInput, out String strHashedString)
		{
            // Initialise out.
            strHashedString = string.Empty;

            try
			{
				// Convert List of Unicode points to bytes.
				Byte[] byteHashInput = System.Text.Encoding.UTF8.GetBytes(strInput);
				// A null strInput makes GetBytes throw ArgumentNullException, which the catch
				// rethrows.
				Byte[] byteHashOutput = m_HashAlgorithm.ComputeHash(byteHashInput);
				strHashedString = Convert.ToBase64String(byteHashOutput);
			}
			catch (Exception exp)
			{
				throw exp;
			}

		}

        public override unsafe  void ComputeHash(String strInput, String strSaltStream, out String strHashedString)
		{
            // Initialise out.
            strHashedString = null;
            
            try
			{
				// Only an empty string is rejected here; a null input passes this check and fails
				// in GetBytes instead.
				if(strInput == String.Empty)
				{
					throw new System.ArgumentNullException();
				}

				// Convert List of Unicode points to bytes.
				Byte[] byteHashInput = System.Text.Encoding.UTF8.GetBytes(strInput);
                Byte[] byteSaltInput;
                // An empty salt makes the result identical to the unsalted overload.
                if (strSaltStream != string.Empty)
                {
                    byteSaltInput = System.Text.Encoding.UTF8.GetBytes(strSaltStream);
                }
                else
                {
                    // Salt absent - revert to standard hash function
                    ComputeHash(strInput, out strHashedString);
                    return;
                }

				// Input bytes come first and salt bytes follow, e.g. input "ab" and salt "c" give
				// 0x61 0x62 0x63. Because the UTF-8 bytes of a concatenated string equal the
				// concatenated UTF-8 bytes, this is the same as hashing "abc", which the salted
				// CompareHash relies on.
				Byte[] byteInPrepSaltedText = new Byte[byteHashInput.Length + byteSaltInput.Length];

				int index = 0;

		
				for(;index<byteHashInput.Length;index++)
				{
					byteInPrepSaltedText[index]=byteHashInput[index];
				}

				for(int counter = 0;counter<byteSaltInput.Length;counter++)
				{
					byteInPrepSaltedText[byteHashInput.Length + counter] = byteSaltInput[counter];
				}

				Byte[] byteHashOutput = m_HashAlgorithm.ComputeHash(byteInPrepSaltedText);

				strHashedString = Convert.ToBase64String(byteHashOutput);

			}
			catch (Exception exp)
			{
				throw exp;
			}
		}

        public override unsafe void CompareHash(String strInput, String strHashString, out Constants.Result enumResult)
		{
            // Initialise out
            enumResult = Constants.Result.eFail;

			String strTempHashedString;
            
            try
			{
                // Decoding the stored hash first means a string that is not valid Base64 throws
                // FormatException, reported as eException.
                byte[]  byteNoUse        = Convert.FromBase64String(strHashString);
				int numberOfBitsInHash;

				GetHashSize(out numberOfBitsInHash);

				// Bits to bytes, e.g. SHA256Managed gives 256 bits, so 32 bytes.
				int numberOfBytesInHash = numberOfBitsInHash/8;

				ComputeHash(strInput,out strTempHashedString);

                // Ordinal string equality of the two Base64 texts decides the result.
                enumResult = (strTempHashedString == strHashString) ? 
					Constants.Result.eMatch : 
					Constants.Result.eNoMatch;

			}
			catch(Exception exp)
			{
                enumResult = Constants.Result.eException;
				throw exp;
			}

		}

        private unsafe void GetHashSize(out int iHashSize)
		{
            // Initialise out
            iHashSize = 0;

            if (m_HashAlgorithm == null)
			{
				throw new System.NullReferenceException();
			}

            try
			{
				// Selects by the algorithm's type name as returned by ToString; any other type,
				// including other implementations of the same algorithm, falls to 128 bits.
				switch(m_HashAlgorithm.ToString())
				{
					case "System.Security.Cryptography.SHA1Managed":
					{
						iHashSize = 160;
						break;
					}
					case "System.Security.Cryptography.SHA256Managed":
					{
						iHashSize = 256;
						break;
					}
					case "System.Security.Cryptography.SHA384Managed":
					{
						iHashSize = 384;
						break;
					}
					case "System.Security.Cryptography.SHA512Managed":
					{
						iHashSize = 512;
						break;
					}
					default:
					{
						iHashSize = 128;
						break;
					}
				}
			}
			catch(Exception exp)
			{
				throw exp;
			}
		}

        public override unsafe void CompareHash(String strInput, String strSaltString, String strHashString, 
			out Constants.Result enumResult)
		{
            // Initialise out
            enumResult = Constants.Result.eFail;
    
            try
			{
				String strTempHashedString = string.Empty;

				String strTemp = "";

				// Appending the salt to the text before hashing yields the same digest as the
				// salted ComputeHash, since both hash the UTF-8 bytes of input followed by salt.
				strTemp = strInput + strSaltString;

				ComputeHash(strTemp,out strTempHashedString);

				enumResult = (strTempHashedString == strHashString) ? Constants.Result.eMatch : Constants.Result.eNoMatch;
			}
			catch(Exception exp)
			{
		        // The out value is assigned before rethrowing, so a caller inspecting it after
		        // catching sees eException.
		        enumResult = Constants.Result.eException;
				throw exp;
			}
		}
		#endregion
	}
}
