using System;
using System.Text;

namespace Torritix.Client.SecurityTools
{
    /// <summary>
    /// Base32 encoding of RFC 4648 with a choice of padding, case sensitivity, white space handling
    /// and alphabet. Without padding a 3-byte blob is 5 characters and a 15-byte blob is 24.
    /// </summary>
    public class Base32Url
    {
        public const string StandardAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        private const char PadChar = '=';

        private bool _padding;
        private bool _caseSensitive;
        private bool _ignoreWhiteSpaceWhenDecoding;
        private string _alphabet;

        public Base32Url(bool padding, bool caseSensitive, bool ignoreWhiteSpaceWhenDecoding)
            : this(padding, caseSensitive, ignoreWhiteSpaceWhenDecoding, StandardAlphabet) { }

        public Base32Url(bool padding, bool caseSensitive, bool ignoreWhiteSpaceWhenDecoding, string alphabet)
        {
            _padding = padding;
            _caseSensitive = caseSensitive;
            _ignoreWhiteSpaceWhenDecoding = ignoreWhiteSpaceWhenDecoding;
            _alphabet = alphabet;
        }

        /// <summary>
        /// Five bits a character, the last character filled up with zero bits; with padding the
        /// result is filled up with "=" to a multiple of 8 characters.
        /// </summary>
        /// <param name="data"></param>
        public string Encode(byte[] data)
        {
            StringBuilder working = new StringBuilder((data.Length + 4) / 5 * 8);
            int buffer = 0;
            int bits = 0;

            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    working.Append(_alphabet[(buffer >> bits) & 0x1F]);
                }
                buffer &= (1 << bits) - 1;
            }

            if (bits > 0)
            {
                working.Append(_alphabet[(buffer << (5 - bits)) & 0x1F]);
            }

            if (_padding)
            {
                while (working.Length % 8 != 0)
                {
                    working.Append(PadChar);
                }
            }

            return working.ToString();
        }

        /// <summary>
        /// The bits left over after the last whole byte are dropped. A character outside the
        /// alphabet throws ArgumentException.
        /// </summary>
        /// <param name="data"></param>
        public byte[] Decode(string data)
        {
            StringBuilder working = new StringBuilder(data.Length);
            foreach (char c in data)
            {
                if (!(_ignoreWhiteSpaceWhenDecoding && char.IsWhiteSpace(c)))
                {
                    working.Append(c);
                }
            }

            string input = working.ToString();
            string alphabet = _alphabet;
            if (_padding)
            {
                input = input.TrimEnd(PadChar);
            }
            if (!_caseSensitive)
            {
                input = input.ToUpperInvariant();
                alphabet = alphabet.ToUpperInvariant();
            }

            byte[] result = new byte[input.Length * 5 / 8];
            int buffer = 0;
            int bits = 0;
            int index = 0;

            foreach (char c in input)
            {
                int value = alphabet.IndexOf(c);
                if (value < 0)
                {
                    throw new ArgumentException(string.Format("Character '{0}' is not base32.", c), "data");
                }

                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[index++] = (byte)(buffer >> bits);
                    buffer &= (1 << bits) - 1;
                }
            }

            return result;
        }
    }
}
