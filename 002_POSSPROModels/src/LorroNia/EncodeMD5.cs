/*
 * Turns strings and files into lowercase hex digests. CreateMD5 hashes the ASCII bytes of a string
 * into 32 hex characters. Encode hashes each character on its own, joins those digests and hashes
 * the join again. CalculateFileMD5 opens a file and streams it through the generic GetHash.
 * CreateMD5 and Encode log, show and swallow any exception and return an empty string, while
 * GetHash and CalculateFileMD5 let exceptions reach the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorroNia
{
    public class EncodeMD5
    {
        public static string CreateMD5(string input)
        {
            try
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    // Non-ASCII characters become '?' here, so inputs differing only in such
                    // characters hash alike; a null input throws and ends in the empty-string
                    // return.
                    var hashBytes = Encoding.ASCII.GetBytes(input);
                    var hash = md5Hash.ComputeHash(hashBytes);

                    // Convert the byte array to hexadecimal string
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sb.Append(hash[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
        }

        public static string Encode(string input)
        {
            try
            {
                string encryptedString = "";
                // For "ab" this joins the 32-character digests of "a" and "b" into 64 characters,
                // which the next step reduces to one 32-character digest; a null input fails on
                // Length and returns empty.
                for (int lta = 0; lta < input.Length; lta++)
                {
                    encryptedString = encryptedString + CreateMD5(input[lta].ToString());
                }
                encryptedString = CreateMD5(encryptedString);
                return encryptedString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
        }

        public static string GetHash<T>(System.IO.Stream stream) where T : HashAlgorithm
        {
            var sb = new StringBuilder();

            // Looks up T's public static parameterless Create; the stream is read from its current
            // position and left open, so the caller owns and disposes it.
            var method = typeof(T).GetMethod("Create", new Type[] { });
            T crypt = (T)method.Invoke(null, null);
            try
            {
                byte[] hashBytes = crypt.ComputeHash(stream);
                foreach (var b in hashBytes)
                {
                    sb.Append(b.ToString("x2"));
                }
            }
            finally
            {
                crypt?.Dispose();
            }

            return sb.ToString();
        }

        public static string CalculateFileMD5(string filename)
        {
            using (var stream = System.IO.File.OpenRead(filename))
            {
                return GetHash<MD5>(stream);
            }
        }
    }
}
