/*
 * Computes an MD5-based crypt string from a key and salt read through ArrayPointer up to their
 * terminating zero. CryptMd5 copies both into arrays, trims the salt, and builds an alternate
 * digest of password, salt and password. A running MD5 then takes password, "$1$", salt, that
 * digest and a tail chosen by the password length's bits. The result is rehashed 1000 times
 * through Md5, and To64 writes it as 22 characters after "$1$salt$"; the helpers keep no state
 * between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace POSSPRO_ENCRYPT
{
    /// <summary>
    /// The MD5-based crypt ("$1$" hashes): the key is hashed with up to eight characters of the
    /// salt through 1000 rounds of MD5 and written as "$1$salt$hash" in crypt's base-64 alphabet.
    /// </summary>
    public static class CryptImpl
    {
        private const string Magic = "$1$";
        private const string Itoa64 = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public static string CryptMd5(ArrayPointer<byte> key, ArrayPointer<byte> salt)
        {
            byte[] password = ToArray(key, key.Length);

            // The salt may carry the "$1$" prefix; it ends at the next '$' and is at most 8 long.
            byte[] saltBytes = ToArray(salt, salt.Length);
            string saltText = Encoding.ASCII.GetString(saltBytes);
            // Example: "$1$abcdefghij$xyz" becomes "abcdefghij$xyz", then "abcdefghij" at the '$',
            // then "abcdefgh" after the 8-character cut.
            if (saltText.StartsWith(Magic))
            {
                saltText = saltText.Substring(Magic.Length);
            }
            int end = saltText.IndexOf('$');
            if (end >= 0)
            {
                saltText = saltText.Substring(0, end);
            }
            if (saltText.Length > 8)
            {
                saltText = saltText.Substring(0, 8);
            }
            byte[] saltPart = Encoding.ASCII.GetBytes(saltText);
            byte[] magic = Encoding.ASCII.GetBytes(Magic);

            byte[] alternate = Md5(password, saltPart, password);

            using (MD5 md5 = MD5.Create())
            {
                Append(md5, password);
                Append(md5, magic);
                Append(md5, saltPart);
                // One 16-byte slice of the alternate digest per 16 password bytes: a 20-byte
                // password adds all 16 bytes, then the first 4.
                for (int length = password.Length; length > 0; length -= 16)
                {
                    md5.TransformBlock(alternate, 0, Math.Min(length, 16), null, 0);
                }
                // Walks the length's bits from the lowest: for length 5 (binary 101) it adds a
                // zero byte, then password[0], then a zero byte. An empty password adds nothing
                // here.
                for (int i = password.Length; i != 0; i >>= 1)
                {
                    if ((i & 1) != 0)
                    {
                        Append(md5, new byte[] { 0 });
                    }
                    else
                    {
                        md5.TransformBlock(password, 0, 1, null, 0);
                    }
                }
                // The empty final block closes the hash so that Hash can be read.
                md5.TransformFinalBlock(new byte[0], 0, 0);
                byte[] final = md5.Hash;

                // Round 0 hashes final then password with no middle; round 1 hashes password,
                // salt+password, final. Salt is left out when the round is a multiple of 3, the
                // password when it is a multiple of 7.
                for (int round = 0; round < 1000; round++)
                {
                    byte[] first = (round & 1) != 0 ? password : final;
                    byte[] middle = Concat(round % 3 != 0 ? saltPart : new byte[0], round % 7 != 0 ? password : new byte[0]);
                    byte[] last = (round & 1) != 0 ? final : password;
                    final = Md5(first, middle, last);
                }

                StringBuilder result = new StringBuilder(Magic + saltText + "$");
                // Each call packs three digest bytes into 24 bits and writes four characters; the
                // last call adds two for byte 11, 22 characters in all.
                To64(result, (final[0] << 16) | (final[6] << 8) | final[12], 4);
                To64(result, (final[1] << 16) | (final[7] << 8) | final[13], 4);
                To64(result, (final[2] << 16) | (final[8] << 8) | final[14], 4);
                To64(result, (final[3] << 16) | (final[9] << 8) | final[15], 4);
                To64(result, (final[4] << 16) | (final[10] << 8) | final[5], 4);
                To64(result, final[11], 2);
                return result.ToString();
            }
        }

        private static byte[] ToArray(ArrayPointer<byte> pointer, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = pointer[i];
            }
            return bytes;
        }

        private static void Append(MD5 md5, byte[] bytes)
        {
            md5.TransformBlock(bytes, 0, bytes.Length, null, 0);
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] bytes = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, bytes, 0, first.Length);
            Buffer.BlockCopy(second, 0, bytes, first.Length, second.Length);
            return bytes;
        }

        private static byte[] Md5(byte[] first, byte[] second, byte[] third)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Concat(Concat(first, second), third));
            }
        }

        private static void To64(StringBuilder text, int value, int count)
        {
            // Writes the lowest 6 bits first, so a value of 1 with count 2 gives "/.".
            while (count-- > 0)
            {
                text.Append(Itoa64[value & 0x3f]);
                value >>= 6;
            }
        }
    }
}
