/*
 * Builds the label encoding for a layout whose payload is 0x69 bytes. It places a 16-byte
 * identifier, taken from the project's ProjectCodeEntire hex string, and the timestamp at fixed
 * distances back from the payload end. It writes one MINUS checksum over the payload and renders
 * the stored output current as a line in a PDF cell. Each write position is
 * NUM_PROTOCOL_SPEC_BYTES plus the value already held in byte 8 of the buffer plus a
 * payload-relative offset.
 */
using iTextSharp.text.pdf;
using System;
using lantetra.lib.ecg_setting;
using lantetra.lib.controller;
using iTextSharp.text;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    class EcgLabel_A : EcgLabel
    {
        /// <summary>
        /// Distances are counted back from the payload end: with 0x69 (105) bytes the identifier
        /// starts at payload byte 82 and the timestamp at payload byte 98. A subclass that changes
        /// _payloadSizeInByte moves both positions with it.
        /// </summary>
        protected const byte UUID_OFFSET_FROM_PAYLOAD_END = 23;
        protected const byte TIMESTAMP_OFFSET_FROM_PAYLOAD_END = 7;

        public EcgLabel_A(EcgController pController)
            : base(pController)
        {
            _payloadSizeInByte = 0x69;
            // the project code is a different one, so uuid and timestamp offsets are different
        }

        protected override void writeChecksum(ref Byte[] pEnc, Endianness pEndianness)
        {
            writeSectionChecksum(ref pEnc, 0, _payloadSizeInByte - 2, ChecksumType.MINUS, pEndianness);
        }

        protected override byte[] generateGuid()
        {
            string projectCode = _controller.getEcgProject().ProjectCodeEntire;
            Byte[] guid = new Byte[] { 
                0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 
                0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff 
            };

            // An empty project code keeps the 16 bytes of 0xFF, and a code the hex converter
            // rejects with any exception gets the same fallback.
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
                    guid = new Byte[] { 
                        0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 
                        0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff 
                    };
                }
            }
            return guid;
        }

        protected override void writeGuid(ref byte[] pEnc)
        {
            Byte[] enc = generateGuid();
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + _payloadSizeInByte - UUID_OFFSET_FROM_PAYLOAD_END, enc);
        }

        protected override void writeTimestamp(ref byte[] pEnc)
        {
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + _payloadSizeInByte - TIMESTAMP_OFFSET_FROM_PAYLOAD_END, Timestamp);
        }

        /// <returns>PdfPCell to be added to a a PdfPTable </returns>
        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCurrentSetting = _controller.getSetting(3, 0, 2);
            int outputCurrent = -1;
            Byte[] currentValues = outputCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                // The two bytes are read high byte first, so 0x01, 0xF4 gives 500; any other
                // length leaves -1 in the printed text.
                outputCurrent = currentValues[0] << 8 | currentValues[1];
            }
            String current = String.Concat("Iout = ", outputCurrent, " mA");

            Paragraph currentParagraph = new Paragraph(4, current, _font);
            currentParagraph.SpacingBefore = 0;
            cell.AddElement(currentParagraph);
            return cell;
        }
    }
}
