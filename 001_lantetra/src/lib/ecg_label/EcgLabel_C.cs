/*
 * Reuses EcgLabel_A's identifier, timestamp and MINUS checksum logic for a 0x8D-byte payload. It
 * replaces the PDF text with two output currents, one per channel, each decoded high byte first.
 */
using System;
using iTextSharp.text.pdf;
using lantetra.lib.ecg_setting;
using iTextSharp.text;
using lantetra.lib.enums;

namespace lantetra.lib.ecg_label
{
    class EcgLabel_C : EcgLabel_A
    {
        public EcgLabel_C(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
            // With 0x8D (141) bytes, EcgLabel_A's distances place the identifier at payload byte
            // 141 − 23 = 118 (0x76), the same as _projectCodeOffset, and the timestamp at byte
            // 134.
            _payloadSizeInByte = 0x8D;
            _projectCodeOffset = 0x76;
            // the project code is a different one, so uuid and timestamp offsets are different
        }

        /// <returns>PdfPCell to be added to a a PdfPTable </returns>
        protected override PdfPCell generateEcgLabelSettings()
        {
            PdfPCell cell = new PdfPCell();
            EcgSetting outputCurrentCH1Setting = null;
            EcgSetting outputCurrentCH2Setting = null;
            Byte[] currentValues = null;

            // The channel 1 and channel 2 currents are fetched with second arguments 1 and 0x0B.
            // Each falls back to -1 on its own if its value is not two bytes; for example, 0x00,
            // 0x96 gives 150.
            outputCurrentCH1Setting = _controller.getSetting(3, 1, 2);
            int currentCH1 = -1;
            currentValues = outputCurrentCH1Setting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                currentCH1 = currentValues[0] << 8 | currentValues[1];
            }
            String currentCH1String = String.Concat("Iout CH1 = ", currentCH1, " mA");

            Paragraph currentCH1Paragraph = new Paragraph(4, currentCH1String, _font);
            currentCH1Paragraph.SpacingBefore = 0;
            cell.AddElement(currentCH1Paragraph);

            outputCurrentCH2Setting = _controller.getSetting(3, 0x0B, 2);
            int currentCH2 = -1;
            currentValues = outputCurrentCH2Setting.Values.ToArray();
            if (currentValues != null && 2 == currentValues.Length)
            {
                currentCH2 = currentValues[0] << 8 | currentValues[1];
            }
            String currentCH2String = String.Concat("Iout CH2 = ", currentCH2, " mA");

            Paragraph currentCH2Paragraph = new Paragraph(4, currentCH2String, _font);
            currentCH2Paragraph.SpacingBefore = 0;
            cell.AddElement(currentCH2Paragraph);
            return cell;
        }
    }
}
