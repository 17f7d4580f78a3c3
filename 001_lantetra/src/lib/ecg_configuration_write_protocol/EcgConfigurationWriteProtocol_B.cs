using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;

using Selnorel.lib.crc;

using _velrobex.lib.enums;

using System;
using System.Collections.Generic;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    // Same 19-byte header with CRC16 as F, but with the section checksums of EcgLabel_B.
    // 
    class EcgConfigurationWriteProtocol_B : EcgConfigurationWriteProtocol_F
    {
        // section offset and length of each CRC16 protected settings block
        private static readonly byte[,] SECTIONS = { { 0x15, 0x02 }, { 0x19, 0x08 }, { 0x23, 0x03 }, { 0x28, 0x18 }, { 0x42, 0x17 }, { 0x5b, 0x01 }, { 0x5e, 0x0c } };

        // default constructor
        public EcgConfigurationWriteProtocol_B(EcgController pController)
            : base(pController)
        {
        }


        // Writes guid (4), timestamp (5), power on level (2) and material number (8) with their CRC16,
        // then replaces the two header settings by the section CRCs.
        // 
        protected override void writeHeader(Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, List<EcgSetting> pSettings, ProgrammingMode pProgrammingMode)
        {
            byte[] guid = generateGuid();
            byte[] timestamp = generateTimestamp();
            byte[] header = new byte[_memoryBankOffsetChecksum];

            EcgSetting powerOnLevelParameter = EcgSetting.getSettingFromList(pSettings, 3, 9, 2);
            EcgSetting materialNumberSetting = EcgSetting.getSettingFromList(pSettings, 3, 11, 8);

            Array.Copy(guid, 0, header, _memoryBankOffsetGuid, guid.Length);
            Array.Copy(timestamp, 0, header, _memoryBankOffsetTimestamp, timestamp.Length);
            Array.Copy(powerOnLevelParameter.Values.ToArray(), 0, header, powerOnLevelParameter.DataOffset, powerOnLevelParameter.DataLen);
            Array.Copy(materialNumberSetting.Values.ToArray(), 0, header, materialNumberSetting.DataOffset, materialNumberSetting.DataLen);

            writeBytes(header, pAddress, pDaliEdition, _memoryBankNumberGuid, _memoryBankOffsetGuid, pProgrammingMode);
            writeChecksum(Crc16.computeChecksum(header), pEndianness, pAddress, pDaliEdition, pProgrammingMode);

            pSettings.Remove(powerOnLevelParameter);
            pSettings.Remove(materialNumberSetting);

            for (int i = 0; i < SECTIONS.GetLength(0); i++)
            {
                addSectionChecksumCrc(SECTIONS[i, 0], SECTIONS[i, 1], pSettings);
            }

            // sort settings in order to ensure correct order of checksum settings
            EcgSetting.sortListByOffset(pSettings);

            _controller.raiseNoIdleEvent();
        }
    }
}
