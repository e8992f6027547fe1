/*
 * Computes the checksum through the HashAlgorithm pipeline. A static 256-entry table is built
 * once, HashCore folds each byte into the running register mCrc, HashFinal inverts it, and
 * Initialize resets it to the start value.
 */
using System.Security.Cryptography;

namespace eQSLMaster
{
    /// <summary>
    /// CRC-32 as PNG chunks carry it (polynomial 0xEDB88320, reflected), returned most significant
    /// byte first.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private static readonly uint[] mTable = CreateTable();
        private uint mCrc;

        public Crc32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        public override void Initialize()
        {
            mCrc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
            {
                mCrc = mTable[(mCrc ^ array[i]) & 0xFF] ^ (mCrc >> 8);
            }
        }

        protected override byte[] HashFinal()
        {
            uint crc = mCrc ^ 0xFFFFFFFF;
            // For the check input "123456789" the CRC is 0xCBF43926, returned as the bytes CB F4
            // 39 26.
            return new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    // Shifts the value right eight times and XORs in the polynomial whenever the
                    // bit shifted out is set; for n = 128 only the last shift does so, giving
                    // 0xEDB88320.
                    c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                table[n] = c;
            }
            return table;
        }
    }
}
