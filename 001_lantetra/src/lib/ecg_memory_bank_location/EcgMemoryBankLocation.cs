/*
 * Plain data holder for where a value lives on the device: an ID plus memory bank number, offset
 * within that bank and data length. All four are unsigned 32-bit values, zero until set, and the
 * properties read and write their backing fields with no checks.
 */
using System;

namespace lantetra.lib.ecg_memory_bank_location
{
    public class EcgMemoryBankLocation
    {
        private UInt32 _id = 0;
        private UInt32 _memory_bank_number = 0;
        private UInt32 _memory_bank_data_offset = 0;
        private UInt32 _memory_bank_data_length = 0;

        public EcgMemoryBankLocation()
        {
        }

        public UInt32 ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }


        public UInt32 MemoryBankNumber
        {
            get
            {
                return _memory_bank_number;
            }
            set
            {
                _memory_bank_number = value;
            }
        }

        /// <summary>
        /// Backed by the data offset field, with no range check against the length or the bank.
        /// </summary>
        public UInt32 MemoryBankOffset
        {
            get
            {
                return _memory_bank_data_offset;
            }
            set
            {
                _memory_bank_data_offset = value;
            }
        }

        public UInt32 MemoryBankDataLength
        {
            get
            {
                return _memory_bank_data_length;
            }
            set
            {
                _memory_bank_data_length = value;
            }
        }
    }
}
