/*
 * Encodes a label layout with a 0x6C-byte payload in which a 4-byte identifier from the project's
 * ProjectCode sits at payload offset 0, followed directly by the timestamp at offset 4. Checksums
 * are CRC16 values over several separate sections grouped by memory bank. The PDF cell shows the
 * output current read low byte first.
 */
using iTextSharp.text.pdf;
using System;
using lantetra.lib.ecg_setting;
using lantetra.lib.controller;
using iTextSharp.text;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    class EcgLabel_B : EcgLabel
    {
        public EcgLabel_B(EcgController pController)
            : base(pController)
        {
            _payloadSizeInByte = 0x6C;
            // Same position that writeGuid uses below: the first 4 payload bytes.
            _projectCodeOffset = 0;
            _projectCodeLengthInBytes = 4;
        }

        protected override byte[] generateGuid()
        {
            string projectCode = _controller.getEcgProject().ProjectCode;
            Byte[] guid = new Byte[] { 0xff, 0xff, 0xff, 0xff };

            if (projectCode == String.Empty)
            {
            }
            else
            {
                // use content of projectCode string
                try
                {
                    guid = _velrobex.lib.utilities.Utilities.convertHexStringToByteArray(projectCode);
                }
                catch (Exception)
                {
                    guid = new Byte[] { 0xff, 0xff, 0xff, 0xff };
                }
            }
            return guid;
        }

        protected override void writeChecksum(ref Byte[] pEnc, Endianness pEndianness)
        {
            // MEMBNK0
            writeSectionChecksum(ref pEnc, 0, 0x13, ChecksumType.CRC16, pEndianness);
            // Each call passes a start and a length within the payload. Going by start plus
            // length, bytes such as 0x13 and 0x14 between the first and second sections fall in no
            // section, so this list has to follow the layout whenever a field moves.
            writeSectionChecksum(ref pEnc, 0x15, 2, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x19, 8, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x23, 3, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x28, 0x18, ChecksumType.CRC16, pEndianness);
            // MEMBNK3
            writeSectionChecksum(ref pEnc, 0x42, 0x17, ChecksumType.CRC16, pEndianness);
            // MEMBNK7
            writeSectionChecksum(ref pEnc, 0x5B, 1, ChecksumType.CRC16, pEndianness);
            writeSectionChecksum(ref pEnc, 0x5E, 0x0C, ChecksumType.CRC16, pEndianness);
        }

        protected override void writeGuid(ref byte[] pEnc)
        {
            Byte[] enc = generateGuid();
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8], enc);
        }

        protected override void writeTimestamp(ref byte[] pEnc)
        {
            // Offset 4 places the timestamp directly after the 4-byte identifier written by
            // writeGuid.
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + 4, Timestamp);
        }

        /// <returns>PdfPCell to be added to a PdfPTable </returns>
        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCurrentSetting = null;

            outputCurrentSetting = _controller.getSetting(3, 0x15, 2);
            int outputCurrent = -1;
            Byte[] currentValues = outputCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                // Low byte first: 0xF4, 0x01 gives 500 mA, and a value that is not exactly two
                // bytes prints -1.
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
