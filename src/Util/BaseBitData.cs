/*
 * Holds a set of integer indexes as bits in a growable byte list, with index i at bit i%8 of byte
 * i/8. The whole set is exposed as a Base64 string for storage.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    class BaseBitData
    {
        private readonly List<byte> _bytes = new List<byte>();

        public BaseBitData()
        {
        }

        public string BitString
        {
            get { return Convert.ToBase64String(_bytes.ToArray()); }
            set
            {
                _bytes.Clear();
                // The list is cleared before decoding, so text that is not valid Base64 leaves an
                // empty set, because the exception is swallowed.
                if (value.Length > 0)
                {
                    try
                    {
                        _bytes.AddRange(Convert.FromBase64String(value));
                    }
                    catch (Exception)
                    {
                    }

                }
            }
        }

        public bool IsContainIndex(int inIndex)
        {
            int charIndex = inIndex / 8;
            if (charIndex >= _bytes.Count)
            {
                return false;
            }

            int bitValue = 1 << inIndex % 8;
            return (_bytes[charIndex] & bitValue) > 0;
        }

        public void SetIndex(int inIndex)
        {
            int charIndex = inIndex / 8;
            // Pads with zero bytes: setting index 20 on an empty set adds three bytes and sets bit
            // 4 of byte 2.
            while (charIndex >= _bytes.Count)
            {
                _bytes.Add(0);
            }

            byte bitValue = (byte)(1 << inIndex % 8);
            _bytes[charIndex] |= bitValue;
        }
    }
}
