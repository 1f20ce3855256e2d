using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace NorriVo
{
    /// <summary>
    /// Hex string form of an MD5 digest, suitable as a text fingerprint.
    /// </summary>
    public static class MyMD5
    {
        public static string getMd5Hash(string input)
        {
            // Create a new MD5 instance.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the result is always 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
