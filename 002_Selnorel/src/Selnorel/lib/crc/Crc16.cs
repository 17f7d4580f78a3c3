/*
 * Computes a 16-bit CRC over a byte array, most significant bit first, with polynomial 0x1021,
 * start value 0xFFFF and no final XOR or bit reflection. An empty array returns 0xFFFF.
 */
using System;

namespace Selnorel.lib.crc
{
    public static class Crc16
    {
        public static UInt16 computeChecksum(byte[] bytes)
        {
            UInt16 crc = 0;
            const UInt32 poly = 0x1021; // 4129;
            const UInt32 crcStart = 0xFFFF;

            UInt32 crcDag = crcStart;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte is XORed into the upper half of the 16-bit register and shifted out
                // over eight steps. The register is 32-bit, so the final mask drops the bits
                // shifted past bit 15.
                crcDag ^= (UInt32)bytes[i] << 8;
                for (byte j = 0; j < 8; ++j)
                {
                    if ((crcDag & 0x8000) == 0x8000) //Bit 15 (0x8000) high?
                    {
                        crcDag = (crcDag << 1) ^ poly;
                    }
                    else //Shift MSB Bits first
                    {
                        crcDag = (crcDag << 1);
                    }
                }//shift 8 times
            } //for all bytes
            crcDag &= 0xFFFF;
            crc = (UInt16)crcDag;
            return crc;
        }
    }
}
