using lantetra.lib.exception;
using System;
using System.Collections.Generic;
using lantetra.lib.controller;
using iTextSharp.text.pdf;
using lantetra.lib.project;
using lantetra.lib.ecg_setting;
using iTextSharp.text;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    /// <summary>
    /// Label covering memory bank 3 followed by memory bank 7: 141 + 56 = 197 payload bytes.
    /// </summary>
    class EcgLabel_D : EcgLabel_C
    {
        // The payload size in bytes of the add-on memory bank is 141 byte long, so the paylod is
        // memBNK3 body + memBNK3 CRC + memBNK7 body + memBNK7 CRC
        const byte _payloadSizeInByte_memoryBank_3 = 141;
        const byte _payloadSizeInByte_memoryBank_7 = 56;

        public EcgLabel_D(EcgController pController)
            : base(pController)
        {
            _payloadSizeInByte = 197;
            // the project code is a different one, so uuid and timestamp offsets are different
        }

        protected override void writeGuid(ref byte[] pEnc)
        {
            Byte[] enc = generateGuid();
            // The options guid starts after the last byte of the
            // memBNK3 body and memBNK3 CRC byte array
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + _payloadSizeInByte_memoryBank_3 - UUID_OFFSET_FROM_PAYLOAD_END, enc);
        }

        protected override void writeTimestamp(ref byte[] pEnc)
        {
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + _payloadSizeInByte_memoryBank_3 - TIMESTAMP_OFFSET_FROM_PAYLOAD_END, Timestamp);
        }

        protected override void writeChecksum(ref byte[] pEnc, Endianness pEndianness)
        {
            // for memory bank 3 calculate the 'normal' way
            writeSectionChecksum(ref pEnc, 0, _payloadSizeInByte_memoryBank_3 - 2, ChecksumType.MINUS, pEndianness);
            // for memory bank 7 do not include space between the first payload field and the second payload field
            int optionsOffset = _payloadSizeInByte_memoryBank_3;
            // size of memory bank 7 is _payloadSizeInByte_memoryBank_7 but the checksum is calculated of
            // the B - _payloadSizeInByte_memoryBank_7 - 2 byte array elements
            writeSectionChecksum(ref pEnc, optionsOffset, _payloadSizeInByte_memoryBank_7 - 2, ChecksumType.MINUS, pEndianness);
        }

        protected override void writeSettings(ref byte[] pEnc)
        {
            EcgProject ecgProject = _controller.getEcgProject();

            // Blacklist mit Schlüsseln der auszulesenden Einstellungen
            clearSettingBlacklist();
            // The blacklist is rebuilt on every call so earlier keys do not carry over.
            writeSettingBlacklist();

            List<EcgSetting> settings = ecgProject.getSettings();
            int newOffset = 0;

            // Einstellungen des ECG ergänzen
            foreach (EcgSetting iter in settings)
            {
                if (!settingIsBlacklisted(iter) && !iter.isDummySetting())
                {
                    // For memBNK 7, all the offset must pe added by 141, as the
                    // options memory bank memBNK 7 body starts after memBNK 3 body + memBNK 3 CRC length
                    if (iter.MemBnkNum == 7)
                    {
                        // Bank 7 offset 2 lands at payload byte 143, right after the 141 bytes of
                        // bank 3.
                        newOffset = iter.DataOffset + _payloadSizeInByte_memoryBank_3;
                    }
                    else
                    {
                        newOffset = iter.DataOffset;
                    }
                    // 9 + pEnc[8] skips the header and the variable-length field whose size is
                    // held in byte 8.
                    writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + newOffset, iter.Values.ToArray());
                }
            }
        }


        protected override void decodeSettings(List<EcgSetting> pSettings, byte[] pDataBytes, byte pCustomerNumberOffset)
        {
            List<EcgSetting> settingsNew = pSettings;
            int newOffset = 0;

            for (int i = 0; i < settingsNew.Count; i++)
            {
                EcgSetting settingNew = settingsNew[i];
                // For memBNK 7, all the offset must be added by 141, as the
                // options memory bank memBNK 7 body starts after memBNK 3 body + memBNK 3 CRC length
                if (settingNew.MemBnkNum == 7)
                {
                    newOffset = settingNew.DataOffset + _payloadSizeInByte_memoryBank_3;
                }
                else
                {
                    newOffset = settingNew.DataOffset;
                }

                // The customer number offset is passed in rather than read from the byte array.
                List<Byte> values = new List<byte>(this.getSettingValuesFromLabelCode(pDataBytes, NUM_PROTOCOL_SPEC_BYTES + pCustomerNumberOffset + newOffset, settingNew.DataLen));
                // Endianness is taken from each setting here, unlike the programmer, which takes
                // it as a parameter.
                if (Endianness.LITTLE_ENDIAN == settingNew.Endianness && settingNew.IsMultiByteValue)
                {
                    values.Reverse();
                }

                settingNew.Values = values;

                _controller.setSetting(settingNew);
            }
        }

        /// <returns>PdfPCell to be added to a PdfPTable </returns>
        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCWCurrentSetting = null;
            EcgSetting outputWWCurrentSetting = null;
            Byte[] currentValues = null;

            outputCWCurrentSetting = _controller.getSetting(3, 1, 2);
            int currentCW = -1;
            currentValues = outputCWCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                // High byte first, as in EcgLabel_A: bytes {0x01, 0xF4} give 500 mA.
                currentCW = currentValues[0] << 8 | currentValues[1];
            }
            String currentCWString = String.Concat("Iout CW = ", currentCW, " mA");

            Paragraph currentCWParagraph = new Paragraph(4, currentCWString, _font);
            currentCWParagraph.SpacingBefore = 0;
            cell.AddElement(currentCWParagraph);

            outputWWCurrentSetting = _controller.getSetting(3, 0x0B, 2);
            int currentWW = -1;
            currentValues = outputWWCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                currentWW = currentValues[0] << 8 | currentValues[1];
            }
            String currentWWString = String.Concat("Iout WW = ", currentWW, " mA");

            Paragraph currentWWParagraph = new Paragraph(4, currentWWString, _font);
            currentWWParagraph.SpacingBefore = 0;
            cell.AddElement(currentWWParagraph);
            return cell;
        }
    }
}
