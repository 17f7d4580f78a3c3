/*
 * Encodes a short 34-byte payload layout with a 4-byte identifier from the project's ProjectCode
 * at payload offset 28, no timestamp and one MINUS checksum. The PDF cell shows the output current
 * after it passes through a transformator that the factory picks from the setting's memory bank,
 * offset and length.
 */
using iTextSharp.text.pdf;
using System;
using lantetra.lib.ecg_setting;
using lantetra.lib.controller;
using iTextSharp.text;
using lantetra.lib.factory;
using lantetra.lib.interfaces;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    class EcgLabel_E : EcgLabel
    {
        public EcgLabel_E(EcgController pController)
            : base(pController)
        {
            _payloadSizeInByte = 0x22; // 34 byte
            _projectCodeOffset = 28;
            // Bytes 28 to 31 hold the project code, so the identifier ends two bytes before the
            // end of the 34-byte payload.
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

        protected override void writeGuid(ref byte[] pEnc)
        {
            Byte[] enc = generateGuid();
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + _projectCodeOffset, enc);
        }

        /// <summary>
        /// This layout has no timestamp field, so the buffer is left unchanged here.
        /// </summary>
        protected override void writeTimestamp(ref byte[] pEnc)
        {
            //nothing to be written
        }

        protected override void writeChecksum(ref Byte[] pEnc, Endianness pEndianness)
        {
            // The length argument works out to 32 for the 34-byte payload.
            writeSectionChecksum(ref pEnc, 0, _payloadSizeInByte - 2, ChecksumType.MINUS, pEndianness);
        }

        /// <returns>PdfPCell to be added to a a PdfPTable </returns>
        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCurrentSetting = _controller.getSetting(3, 24, 2);

            TransformatorFactory transformatorProducer = new TransformatorFactory(_controller);
            ITransformator transformator =
                transformatorProducer.produceTransformator(outputCurrentSetting.MemBnkNum, outputCurrentSetting.DataOffset, outputCurrentSetting.DataLen, "");

            int outputCurrent = -1;
            Byte[] currentValues = outputCurrentSetting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                outputCurrent = currentValues[0] << 8 | currentValues[1];
            }

            // The transform is applied in place to the decoded value, including the -1 used when
            // the setting is not exactly two bytes, so in that case the printed number is whatever
            // the transformator makes of -1.
            transformator.transform(ref outputCurrent);

            String current = String.Concat("Iout = ", outputCurrent, " mA");

            Paragraph currentParagraph = new Paragraph(4, current, _font);
            currentParagraph.SpacingBefore = 0;
            cell.AddElement(currentParagraph);
            return cell;
        }
    }
}
