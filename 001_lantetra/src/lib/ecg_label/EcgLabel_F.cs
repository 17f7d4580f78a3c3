/*
 * Variant of EcgLabel_B with a shorter 0x54-byte payload. It keeps B's 4-byte identifier at offset
 * 0, the timestamp at offset 4 and the same low-byte-first current text, and differs in its CRC16
 * section list.
 */
using iTextSharp.text.pdf;
using System;
using lantetra.lib.ecg_setting;
using lantetra.lib.controller;
using iTextSharp.text;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    class EcgLabel_F : EcgLabel_B
    {
        public EcgLabel_F(EcgController pController)
            : base(pController)
        {
            _payloadSizeInByte = 0x54;
            _projectCodeOffset = 0;
            _projectCodeLengthInBytes = 4;
        }

        protected override void writeChecksum(ref Byte[] pEnc, Endianness pEndianness)
        {
            // MEMBNK0
            writeSectionChecksum(ref pEnc, 0, 0x13, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x15, 2, ChecksumType.CRC16, pEndianness);
            // This matches EcgLabel_B's list with B's 8-byte section at 0x19 left out and every
            // later section moved 10 bytes earlier (0x23→0x19, 0x28→0x1E, 0x42→0x38, 0x5B→0x51).
            // B's last section at 0x5E has no counterpart.
            writeSectionChecksum(ref pEnc, 0x19, 3, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x1E, 0x18, ChecksumType.CRC16, pEndianness);
            // MEMBNK3
            writeSectionChecksum(ref pEnc, 0x38, 0x17, ChecksumType.CRC16, pEndianness);
            // MEMBNK7
            writeSectionChecksum(ref pEnc, 0x51, 0x01, ChecksumType.CRC16, pEndianness);
        }

        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCurrentSetting = null;

            outputCurrentSetting = _controller.getSetting(3, 0x15, 2);
            int outputCurrent = -1;
            Byte[] currentValues = outputCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                outputCurrent = currentValues[1] << 8 | currentValues[0];
            }
            String current = String.Concat("Iout = ", outputCurrent, " mA");

            Paragraph currentParagraph = new Paragraph(4, current, _font);
            currentParagraph.SpacingBefore = 0;
            cell.AddElement(currentParagraph);
            return cell;
        }
    }
}
