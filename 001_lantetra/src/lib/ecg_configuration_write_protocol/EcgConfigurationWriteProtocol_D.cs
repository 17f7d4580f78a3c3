/*
 * Extends the previous variant's header write with a second checksum. The GUID, timestamp and bank
 * 3 offsets all come from the base constructor and generateGuid. The bank 3 checksum covers only
 * the leading run of bank 3 settings plus the GUID and timestamp. A separate negated sum over all
 * bank 7 settings is then written to bank 7 at offsets 0x36 and 0x37. Both checksums are stored
 * high byte first through the DTR1, DTR0 and enableWriteMemory sequence.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;

using _velrobex.lib.enums;

using System;
using System.Collections.Generic;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    // Class representing the default firmware version.
    // 
    class EcgConfigurationWriteProtocol_D : EcgConfigurationWriteProtocol_C
    {
        // default constructor
        public EcgConfigurationWriteProtocol_D(EcgController pController)
            : base(pController)
        {
            // The constructor adds nothing, so the GUID offset 118, the timestamp offset 134 and
            // the checksum offset 139 in bank 3 all apply unchanged.
            return;
        }


        protected override void writeHeader(Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, List<EcgSetting> pSettings, ProgrammingMode pProgrammingMode)
        {
            // write GUID information
            byte[] guid = generateGuid();
            writeBytes(guid,
                                    pAddress,
                                    pDaliEdition,
                                    _memoryBankNumberGuid,
                                    _memoryBankOffsetGuid,
                                    pProgrammingMode);

            // write timestamp
            byte[] timestamp = generateTimestamp();
            writeBytes(timestamp,
                                 pAddress,
                                 pDaliEdition,
                                 _memoryBankNumberTimestamp,
                                 _memoryBankOffsetTimestamp,
                                 pProgrammingMode);

            // calculate checksum

            short checksum = 0x00;

            // --> MemoryBank3 parameter 25 to 53
            int settingsCount = pSettings.Count;
            // The settings list must start with its bank 3 settings. Summing stops at the first
            // setting from another bank.
            for (int i = 0; i < settingsCount; i++)
            {
                if (pSettings[i].MemBnkNum != 3)
                {
                    // With banks ordered 3, 3, 7, 3, only the first two settings count, so a bank
                    // 3 setting placed after another bank is left out of this checksum.
                    break;
                }
                else
                {

                    foreach (byte value in pSettings[i].Values)
                    {
                        // Subtraction wraps in the short. For example, a single byte 0x05 gives
                        // 0xFFFB.
                        checksum -= value;
                    }
                }
            }

            // --> GUID
            foreach (byte value in guid)
            {
                checksum -= value;
            }

            // --> Timestamp
            foreach (byte value in timestamp)
            {
                checksum -= value;
            }

            // write DTR1 acessing MB3
            _controller.raiseNoIdleEvent();
            // This block writes the bank 3 checksum exactly as the base variant does, at offsets
            // 139 and 140.
            _controller.writeDtr1(_memoryBankNumberChecksum);


            // write DTR0 acessing Memory Location 139
            _controller.writeDtr0(_memoryBankOffsetChecksum);

            // controller enable write memory
            _controller.enableWriteMemory(pAddress);

            // write to memory bank
            writeByteRepeatedly(_memoryBankOffsetChecksum,
                                    pAddress,
                                    (byte)(checksum >> 8 & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

            writeByteRepeatedly((byte)(_memoryBankOffsetChecksum + 1),
                                    pAddress,
                                    (byte)(checksum & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

            // comit
            _controller.raiseNoIdleEvent();


            // write header PID checksum
            checksum = 0;
            // Unlike the bank 3 loop, this loop skips other banks with continue. Bank 7 settings
            // are therefore counted wherever they sit in the list.
            for (int i = 0; i < pSettings.Count; i++)
            {
                if (pSettings[i].MemBnkNum != 7)
                {
                    // Settings from any bank other than 7 are ignored here. The GUID and the
                    // timestamp are also left out of this sum.
                    continue;
                }
                else
                {
                    foreach (byte value in pSettings[i].Values)
                    {
                        checksum -= value;
                    }
                }
            }

            // write DTR1 acessing MB7
            _controller.writeDtr1(0x07);


            // write DTR0 acessing Memory Location 54
            _controller.writeDtr0(0x36);

            // controller enable write memory
            _controller.enableWriteMemory(pAddress);

            // write to memory bank
            writeByteRepeatedly(0x36,
                                    pAddress,
                                    (byte)(checksum >> 8 & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

            // The low byte of the bank 7 sum goes to offset 0x37, right after the high byte at
            // 0x36.
            writeByteRepeatedly(0x37,
                                    pAddress,
                                    (byte)(checksum & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

            // comit
            _controller.raiseNoIdleEvent();

            // Both checksum blocks have been committed, each closed by its own raiseNoIdleEvent
            // call.
            return;
        }
    }
}
