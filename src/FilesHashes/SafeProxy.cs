/*
 * Computes a CRC-32 style checksum with lookup tables, taking 16 bytes per step and then finishing
 * byte by byte. Append can be chained by passing each result back in as crc, starting from 0.
 */
using System;

namespace FilesHashes
{
    class SafeProxy
    {
        private const UInt32 Poly = 0xEDB88320u;
        private static readonly UInt32[] _table = new UInt32[16*256];

        static SafeProxy()
        {
            // Row t holds byte i's remainder after 8*(t+1) bit shifts, so row 0 is the one-byte
            // table and row t covers a byte followed by t more bytes.
            for(UInt32 i = 0; i < 256; i++)
            {
                UInt32 res = i;
                for(int t = 0; t < 16; t++)
                {
                    for(int k = 0; k < 8; k++) res = (res & 1) == 1 ? Poly ^ (res >> 1) : (res >> 1);
                    _table[t * 256 + i] = res;
                }
            }
        }

        public UInt32 Append(UInt32 crc, Byte[] input, Int32 offset, Int32 length)
        {
            var crcLocal = uint.MaxValue ^ crc;

            var table = _table;
            while(length >= 16)
            {
                // Byte j of the block uses row 15-j to carry it past the bytes after it, and only
                // the first four bytes mix with the 32-bit running value.
                crcLocal = table[(15 * 256) + ((crcLocal ^ input[offset]) & 0xFFu)]
                    ^ table[(14 * 256) + (((crcLocal >> 8) ^ input[offset + 1]) & 0xFFu)]
                    ^ table[(13 * 256) + (((crcLocal >> 16) ^ input[offset + 2]) & 0xFFu)]
                    ^ table[(12 * 256) + (((crcLocal >> 24) ^ input[offset + 3]) & 0xFFu)]
                    ^ table[(11 * 256) + input[offset + 4]]
                    ^ table[(10 * 256) + input[offset + 5]]
                    ^ table[(9 * 256) + input[offset + 6]]
                    ^ table[(8 * 256) + input[offset + 7]]
                    ^ table[(7 * 256) + input[offset + 8]]
                    ^ table[(6 * 256) + input[offset + 9]]
                    ^ table[(5 * 256) + input[offset + 10]]
                    ^ table[(4 * 256) + input[offset + 11]]
                    ^ table[(3 * 256) + input[offset + 12]]
                    ^ table[(2 * 256) + input[offset + 13]]
                    ^ table[(1 * 256) + input[offset + 14]]
                    ^ table[(0 * 256) + input[offset + 15]];

                offset += 16;
                length -= 16;
            }

            while(--length >= 0) crcLocal = table[(crcLocal ^ input[offset++]) & 0xFFu] ^ (crcLocal >> 8);

            return crcLocal ^ uint.MaxValue;
        }
    }
}
