/*
 * String helpers: one cuts a string into fixed-length pieces, the other forces it to an exact
 * width.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torritix.SeltaRen.Core.OTP
{
    public static class StringExtensions
    {
        /// <summary>
        /// As an iterator, its argument checks run only when enumeration starts, not at the call.
        /// </summary>
        public static IEnumerable<string> Split(this string s, int spliceLength)
        {
            if (s == null)
                throw new ArgumentNullException("s");

            if (spliceLength < 1)
                throw new ArgumentOutOfRangeException("spliceLength");

            if (s.Length == 0)
                yield break;

            var start = 0;
            // Loops only while another piece follows, so "abcdefg" with 3 yields "abc", "def",
            // "g", and "abcdef" yields no empty last piece.
            for (var end = spliceLength; end < s.Length; end += spliceLength)
            {
                yield return s.Substring(start, spliceLength);
                start = end;
            }

            yield return s.Substring(start);
        }

        public static string truncRight(this string sValue, int iMaxLength)
        {
            // Null or empty gives an empty string, not a padded one; at width 6, "1234567" gives
            // "234567" and "42" gives "000042".
            if (string.IsNullOrEmpty(sValue)) sValue = string.Empty;
            else if (sValue.Length > iMaxLength)
            {
                sValue = sValue.Substring(sValue.Length - iMaxLength, iMaxLength);
            }
            else if (sValue.Length < iMaxLength)
            {
                sValue = sValue.PadLeft(iMaxLength, '0');
            }
            return sValue;
        }
    }
}
