using System;
using System.Text;

namespace Torritix.Client.SecurityTools
{
    /// <summary>
    /// Custom base64 class that compresses away some characters not suitable for proper qrcode encoding/decoding or url communication.
    /// We replace "+" with "-" and "//" with "_" and we eliminate all pad characters "=".
    /// </summary>
    public class Base64Url
    {
        /// <summary>
        /// custom base64 encode dropping all "=", replacing "+" with "-" and "/" with "_".
        /// </summary>
        /// <param name="input"></param>
        public static string ToBase64ForUrlString(byte[] input)
        {
            // Trailing "=" padding is dropped, so 2 input bytes give 3 characters instead of
            // "xxx=".
            StringBuilder working = new StringBuilder(Convert.ToBase64String(input).TrimEnd('='));
            working.Replace('+', '-');
            working.Replace('/', '_');
            return working.ToString();
        }

        /// <summary>
        /// custom base64 decode reinserting the "=" needed to make a valid base64 string again, replacing "-"s with
        /// "+"s and "_"s with "/"s.
        /// </summary>
        /// <param name="base64ForUrlInput"></param>
        public static byte[] FromBase64ForUrlString(string base64ForUrlInput)
        {
            // Restores the "=" count from the length: 6 characters leaves remainder 2, so 2 pads
            // are added. A remainder of 1 gets three pads, which Convert.FromBase64String rejects
            // with a FormatException.
            int padding = base64ForUrlInput.Length % 4 == 0 ? 0 : 4 - base64ForUrlInput.Length % 4;
            // Capacity is preset to the final padded length.
            StringBuilder working = new StringBuilder(base64ForUrlInput, base64ForUrlInput.Length + padding);
            working.Append(String.Empty.PadRight(padding, '='));
            working.Replace('-', '+');
            working.Replace('_', '/');
            return Convert.FromBase64String(working.ToString());
        }
    }
}
