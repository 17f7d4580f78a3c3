/*
 * Writes the device header into DALI memory bank 3 at this variant's offsets. writeHeader stores
 * the GUID and the timestamp, then builds a negated 16-bit sum over all setting bytes, the GUID
 * and the timestamp. The sum goes to a 2-byte checksum location after DTR1, DTR0 and
 * enableWriteMemory have selected the bank and offset. A subclass reuses these offsets and
 * generateGuid.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;

using _velrobex.lib.enums;

using System;
using System.Collections.Generic;
using System.Linq;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    // Class representing the standard firmware version.
    // 
    class EcgConfigurationWriteProtocol_C : EcgConfigurationWriteProtocol
    {
        // default constructor
        public EcgConfigurationWriteProtocol_C(EcgController pController)
            : base(pController)
        {
            // memory bank configuration infos

            _memoryBankNumberChecksum = 3;
            // The checksum occupies offsets 139 and 140, because the low byte is written at this
            // offset plus one.
            _memoryBankOffsetChecksum = 139;


            _memoryBankNumberGuid = 3;
            // A 16-byte GUID spans offsets 118 to 133, which is directly followed by the timestamp
            // at 134.
            _memoryBankOffsetGuid = 118;


            _memoryBankNumberTimestamp = 3;
            _memoryBankOffsetTimestamp = 134;


            _memoryBankNumberExecuteCommand = 4;
            _memoryBankOffsetExecuteCommand = 0;

            return;
        }


        // Generates the devices guid.
        // 
        // A 16-byte array containing the project code is returned.
        // 
        protected override byte[] generateGuid()
        {
            string projectCode = _controller.getEcgProject().ProjectCodeEntire;
            // This all-0xff array stays the result for an empty project code or a conversion that
            // throws. Any successful conversion replaces it, whatever its length.
            byte[] guid = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

            // if project code is empty, return empty project code bytes
            if (projectCode == string.Empty)
            {
                return guid;
            }

            // generate project code byte[] from passed project code string
            try
            {
                guid = _velrobex.lib.utilities.Utilities.convertHexStringToByteArray(projectCode);
            }
            catch (Exception)
            {
            }

            return guid;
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

            int settingsCount = pSettings.Count;
            // Every setting in the list contributes, regardless of its memory bank.
            for (int i = 0; i < settingsCount; i++)
            {
                foreach (byte value in pSettings[i].Values)
                {
                    // The short wraps on underflow in the default unchecked context. For example,
                    // bytes 0x01, 0x02 and 0xFF sum to 0x102, so the checksum is -0x102, stored as
                    // 0xFEFE. Both written bytes are then 0xFE.
                    checksum -= value;
                }
            }
            foreach (byte value in guid)
            {
                checksum -= value;
            }
            foreach (byte value in timestamp)
            {
                checksum -= value;
            }


            // write to memory location 139 on Memory Bank 3 (0x03)
            _controller.raiseNoIdleEvent();
            // The memory bank number and the offset must be in DTR1 and DTR0 before
            // enableWriteMemory, so that the writes below target bank 3, offset 139.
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
            // The low byte follows at offset 140. The high-then-low order does not depend on
            // pEndianness.
            writeByteRepeatedly((byte)(_memoryBankOffsetChecksum + 1),
                                    pAddress,
                                    (byte)(checksum & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

            // comit
            _controller.raiseNoIdleEvent();
        }
    }
}
