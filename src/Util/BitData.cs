/*
 * Holds a set of integer indexes in a hex-digit string, four flags per character. Index i sits at
 * bit i%4 of the digit at position i/4, so index 5 is bit 1 of character 1.
 */
using System;
using System.Text;

namespace Util
{
    class BitData
    {
        private StringBuilder _bitString = new StringBuilder(string.Empty);

        public BitData()
        {
        }

        public BitData(string inBitString)
        {
            this.BitString = inBitString;
        }

        public string BitString
        {
            get
            { return _bitString.ToString(); }
            set
            { _bitString = new StringBuilder(value); }
        }

        public bool IsContainIndex(int inIndex)
        {
            int charIndex = inIndex / 4;
            if (charIndex >= _bitString.Length)
            {
                return false;
            }

            int bitValue = 1 << inIndex % 4;
            // A character that is not a hex digit makes Convert.ToInt32 throw FormatException.
            int fromString = Convert.ToInt32(_bitString[charIndex].ToString(), 16);
            return (bitValue & fromString) > 0;
        }

        public void SetIndex(int inIndex)
        {
            int charIndex = inIndex / 4;
            while (charIndex >= _bitString.Length)
            {
                _bitString.Append('0');
            }

            int bitValue = 1 << inIndex % 4;
            int fromString = Convert.ToInt32(_bitString[charIndex].ToString(), 16);
            fromString |= bitValue;

            // Writes back one uppercase hex digit. The value stays within 0–15 because only bits
            // 0–3 are ever ORed into a parsed digit.
            _bitString[charIndex] = fromString.ToString("X")[0];
        }
    }
}
