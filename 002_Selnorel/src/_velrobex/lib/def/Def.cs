/*
 * Shared constants for DALI addressing, the device count limit, the memory bank 0 offsets and
 * lengths of GTIN and firmware fields, and the flash empty value. ENCODING returns code page 28591
 * (ISO-8859-1), a single-byte encoding.
 */
using System.Text;

namespace _velrobex.lib.def
{
    public static class Def
    {
        public const byte DALI_BROADCAST_ADDRESS = 0xFF;

        public const byte NUM_MAX_CONNECTED_ECGS = 64;

        public const byte DALI_MEMORY_BANK_UNLOCK_BYTE = 0x55;

        public const int CMD_SEND_INTERVAL_IN_MS = 1;

        public const byte GTIN_LENGTH_IN_BYTES = 6;

        public const byte GTIN_POS_IN_MEMORY_BANK_0 = 0x03;

        public const byte FW_POS_IN_MEMORY_BANK_0 = 0x09;

        public const byte FW_LENGTH_IN_BYTES = 0x02;

        public const byte FLASH_EMPTY = 0xFF;

        public static Encoding ENCODING
        {
            get
            {
                return Encoding.GetEncoding(28591);
            }
        }
    }
}
