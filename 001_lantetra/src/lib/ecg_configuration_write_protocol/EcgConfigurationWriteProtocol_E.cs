using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;

using _velrobex.lib.enums;

using System.Collections.Generic;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    // Bank 3 holds the settings at 0-27, the 4-byte GUID at 28 and a minus-sum checksum over
    // bytes 0-31 at 32-33 (EcgLabel_E); there is no timestamp. The 4-byte GUID is made as F makes it.
    // 
    class EcgConfigurationWriteProtocol_E : EcgConfigurationWriteProtocol_F
    {
        // default constructor
        public EcgConfigurationWriteProtocol_E(EcgController pController)
            : base(pController)
        {
            _memoryBankNumberChecksum = 3;
            _memoryBankOffsetChecksum = 32;

            _memoryBankOffsetGuid = 28;
        }


        protected override void writeHeader(Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, List<EcgSetting> pSettings, ProgrammingMode pProgrammingMode)
        {
            byte[] guid = generateGuid();
            writeBytes(guid, pAddress, pDaliEdition, _memoryBankNumberGuid, _memoryBankOffsetGuid, pProgrammingMode);

            // wrapping 16-bit minus sum of the settings and the GUID
            short checksum = 0;
            foreach (EcgSetting setting in pSettings)
            {
                foreach (byte value in setting.Values)
                {
                    checksum -= value;
                }
            }
            foreach (byte value in guid)
            {
                checksum -= value;
            }

            writeChecksum((ushort)checksum, pEndianness, pAddress, pDaliEdition, pProgrammingMode);
            _controller.raiseNoIdleEvent();
        }
    }
}
