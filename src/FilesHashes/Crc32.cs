/*
 * Plugs a CRC-32 into .NET's HashAlgorithm. HashCore feeds each block and the running value to
 * SafeProxy.Append, and HashFinal returns that value as four bytes.
 */
using System;
using System.Security.Cryptography;

namespace FilesHashes
{
    /// <summary>
    /// CRC-32 over SafeProxy; the result is the 4 bytes big-endian.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private readonly SafeProxy m_Proxy = new SafeProxy();
        private UInt32 m_Crc;

        public Crc32()
        {
            HashSizeValue = 32;
        }

        public override void Initialize()
        {
            m_Crc = 0;
        }

        protected override void HashCore(Byte[] array, Int32 ibStart, Int32 cbSize)
        {
            m_Crc = m_Proxy.Append(m_Crc, array, ibStart, cbSize);
        }

        protected override Byte[] HashFinal()
        {
            // For example, 0x1234ABCD becomes the bytes 12 34 AB CD.
            return new[] { (Byte)(m_Crc >> 24), (Byte)(m_Crc >> 16), (Byte)(m_Crc >> 8), (Byte)m_Crc };
        }
    }
}
