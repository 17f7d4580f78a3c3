using System;

namespace Selnorel.lib.crc
{
    public static class Crc32
    {
        /// <summary>
        /// CRC-32 (IEEE 802.3: reflected, polynomial 0x04C11DB7, initial value and final XOR
        /// 0xFFFFFFFF) over all bytes; the bootloader's variant is not in the sources, so this is an assumption.
        /// </summary>
        public static UInt32 computeChecksum(byte[] bytes)
        {
            return System.IO.Hashing.Crc32.HashToUInt32(bytes);
        }
    }
}
