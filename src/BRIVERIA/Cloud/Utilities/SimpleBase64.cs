using System;
using System.Text;

namespace BRIVERIA.Cloud.Utilities
{

    /// <summary>
    /// Simple encoding and decoding using the Base64 algorithm
    /// </summary>
    public static class SimpleBase64
    {
        /// <summary>
        /// Encodes the specified string using the Base64 algorithm
        /// </summary>
        /// <param name="WEStr">The string to encode</param>
        /// <returns>The base64 encoded string</returns>
        public static string Encode(string WEStr)
        {
            string encodedString = null;
            byte[] encodedStringBytes = null;
            try
            {
                encodedStringBytes = Encoding.UTF8.GetBytes(WEStr);
                encodedString = Convert.ToBase64String(encodedStringBytes, 0, encodedStringBytes.Length);
                if (!(encodedStringBytes == null) && encodedStringBytes.Length > 0)
                {
                    Array.Clear(encodedStringBytes, 0, encodedStringBytes.Length - 1);
                }
                encodedStringBytes = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                encodedStringBytes = null;
                encodedString = "";
            }
            return encodedString;
        }

        /// <summary>
        /// Decodes the specified string using the Base64 algorithm
        /// </summary>
        /// <param name="WEStr">The string to decode</param>
        /// <returns>The base64 decoded string</returns>
        public static string Decode(string WEStr)
        {
            string decodedStr = null;
            byte[] decodedStrBytes = null;
            try
            {
                decodedStrBytes = Convert.FromBase64String(WEStr);
                decodedStr = Encoding.UTF8.GetString(decodedStrBytes, 0, decodedStrBytes.Length);
                if (!(decodedStrBytes == null) && decodedStrBytes.Length > 0)
                {
                    Array.Clear(decodedStrBytes, 0, decodedStrBytes.Length - 1);
                }
                decodedStrBytes = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                decodedStrBytes = null;
                decodedStr = "";
            }
            return decodedStr;
        }
    }
}
