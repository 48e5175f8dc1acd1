/*
 * Static helpers for SHA-1 hashing of UTF-8 text and for Base64 encoding and decoding. Decoding
 * first checks the string against a strict pattern and returns null when it fails. The Try methods
 * turn a null result or an exception into false, with a null out value.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace VALMEBEX
{
    public class Crypto
    {
        public Crypto()
        { }

        public static byte[] Sha1Hash(string s)
        {
            // SHA-1 always yields a 20-byte digest, whatever the input length.
            return new System.Security.Cryptography.SHA1Managed().ComputeHash(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Matches only whole 4-character groups from the standard alphabet, with one or two =
        /// signs allowed only in the last group. Whitespace, line breaks and URL-safe characters
        /// fail, and the empty string matches.
        /// </summary>
        private static readonly Regex Base64Regex = new Regex(@"^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=)?$");

        public static string Base64Encode(byte[] b)
        {
            if (b == null)
                return null;
            return Convert.ToBase64String(b);
        }

        public static byte[] Base64Decode(string s)
        {
            if (s == null)
                return null;
            if (!Base64Regex.IsMatch(s))
                return null;
            return Convert.FromBase64String(s);
        }

        public static bool TryBase64Encode(byte[] b, out string encoded)
        {
            try
            {
                encoded = Base64Encode(b);
                if (encoded == null)
                    return false;
                return true;
            }
            catch (Exception)
            {
                encoded = null;
                return false;
            }
        }

        public static bool TryBase64Decode(string s, out byte[] decoded)
        {
            try
            {
                decoded = Base64Decode(s);
                if (decoded == null)
                    return false;
                return true;
            }
            catch (Exception)
            {
                decoded = null;
                return false;
            }
        }
    }
}
