/*
 * Writes a device header into DALI memory bank 3 for one firmware variant. The constructor fixes
 * where the GUID, the timestamp and a 2-byte checksum are stored, and writeHeader fills those
 * places. writeHeader writes the GUID and the timestamp through the inherited writeBytes. It then
 * subtracts every setting byte, GUID byte and timestamp byte from a 16-bit sum and writes that sum
 * to the checksum location.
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
    // Class representing the first, business case firmware version.
    // 
    class EcgConfigurationWriteProtocol_A : EcgConfigurationWriteProtocol
    {
        // default constructor
        public EcgConfigurationWriteProtocol_A(EcgController pController)
            : base(pController)
        {
            // memory bank configuration infos

            _memoryBankNumberChecksum = 3;
            // The checksum takes offsets 103 and 104, because writeHeader also writes to this
            // offset plus one.
            _memoryBankOffsetChecksum = 103;


            _memoryBankNumberGuid = 3;
            // A 16-byte GUID written here covers offsets 82 to 97, which ends just before the
            // timestamp at 98.
            _memoryBankOffsetGuid = 82;


            _memoryBankNumberTimestamp = 3;
            _memoryBankOffsetTimestamp = 98;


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
            // This array of sixteen 0xff bytes is returned when the project code is empty. It is
            // also kept when the conversion below throws.
            byte[] guid = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

            // if project code is empty, return empty project code bytes
            if (projectCode == string.Empty)
            {
                return guid;
            }

            // generate project code byte[] from passed project code string
            try
            {
                // The converted array replaces the default. Its length, not a fixed 16, decides
                // how many bytes writeBytes writes and how many bytes the checksum covers.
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
            // Settings are summed in list order whatever their memory bank, and every value byte
            // of every setting counts.
            for (int i = 0; i < settingsCount; i++)
            {
                foreach (byte value in pSettings[i].Values)
                {

                    // Each byte is subtracted from a short, which wraps in the default unchecked
                    // context. For example, bytes 0x10 and 0x20 give -0x30, stored as 0xFFD0, so
                    // 0xFF is written first and 0xD0 second.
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


            // write to memory location 103 on Memory Bank 3 (0x03)
            _controller.raiseNoIdleEvent();
            // The bank goes into DTR1 and the start offset into DTR0, ahead of enableWriteMemory
            // for the addressed device.
            _controller.writeDtr1(_memoryBankNumberChecksum);


            // write DTRO acessing Memory Location 103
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
            // The low byte goes to offset 104. pEndianness is not consulted, so the order is high
            // byte, then low byte.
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
