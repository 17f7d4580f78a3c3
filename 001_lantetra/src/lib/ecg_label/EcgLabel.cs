using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.exception;
using lantetra.lib._2dcode;
using lantetra.lib.project;

using Selnorel.lib.crc;

using Utilities = _velrobex.lib.utilities.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace lantetra.lib.ecg_label
{
    // Abstract class representing an EXELIQO label.
    // 
    public abstract class EcgLabel
    {
        /// <summary>
        /// Bytes 0-3 order number, 4 compatibility pattern, 5-6 firmware version, 7 code version, 8
        /// CMN length; the CMN text follows directly, so every setting offset is shifted by 9 plus
        /// byte 8.
        /// </summary>
        protected const int NUM_PROTOCOL_SPEC_BYTES = 9;

        protected EcgController _controller = null;

        /// <summary>
        /// Size of the settings payload after the header and CMN; decodeLabelCode accepts codes two
        /// bytes shorter than this.
        /// </summary>
        protected byte _payloadSizeInByte = 100;

        /// <summary>
        /// Offset of the project code within the payload, counted after the header and CMN bytes.
        /// </summary>
        protected byte _projectCodeOffset = 82;

        protected byte _projectCodeLengthInBytes = 16;


        // font on the printed label
        protected Font _font = FontFactory.GetFont("Arial", 4f, BaseColor.Black);

        /// <summary>
        /// Settings listed here are skipped by writeSettings; rebuilt on every encode.
        /// </summary>
        protected List<EcgSetting> _ecgLabelSettingBlacklist = new List<EcgSetting>();

        protected enum ChecksumType
        {
            CRC16,

            MINUS
        }


        // Generates the GUID bytes of the label (product specific).
        protected abstract byte[] generateGuid();


        // Writes the GUID bytes to the specified label code byte array (product specific).
        protected abstract void writeGuid(ref byte[] pEnc);


        // Writes the timestamp bytes to the specified label code byte array (product specific).
        protected abstract void writeTimestamp(ref byte[] pEnc);


        // Writes the checksum bytes to the specified label code byte array (product specific).
        protected abstract void writeChecksum(ref byte[] pEnc, Endianness pEndianness);


        // Generates the cell holding the product specific label settings.
        protected abstract PdfPCell generateEcgLabelSettings();


        // default constructor
        public EcgLabel(EcgController pController)
        {
            // The controller supplies the project, its settings, the endianness and the feature
            // flags for every encode and decode.
            _controller = pController;
        }


        // Adds the specified setting to the label setting blacklist so that this setting will not be
        // included in the 2D label code.
        protected void addSettingToBlacklist(EcgSetting pSetting)
        {
            _ecgLabelSettingBlacklist.Add(pSetting);
        }


        // Checks if the specified setting is blacklisted (and will not be included in the 2D label code).
        protected bool settingIsBlacklisted(EcgSetting pSetting)
        {
            return pSetting.settingIsListed(this._ecgLabelSettingBlacklist);
        }


        // Clears the blacklist of ECG label settings.
        protected void clearSettingBlacklist()
        {
            _ecgLabelSettingBlacklist.Clear();
        }


        // Writes the byte array representing the firmware version (specified as string) to the 
        // specified label code byte array. If the specified firmware version is not formatted as
        // "auto*decimal*" (with "*" being the dot separator), an exception is thrown.
        // 
        // Valid format: "123.45"
        //               where both values (123 and 45) have to lie within a range of 0x00 to 0xff.
        //     
        private void writeFirmwareVersion(ref byte[] pEnc, string pFirmwareVersion)
        {
            // byte.Parse throws for values above 255 or non-numeric parts, so "256.1" fails with
            // an exception from byte.Parse, not InvalidFirmwareException.
            char dotSeparator = '.';

            // split firmware version into major and minor number
            string[] fwVersionNumbers = pFirmwareVersion.Split(new char[] { dotSeparator });

            // check for valid firmware string
            if (fwVersionNumbers.Length != 2)
            {
                // Both "1" and "1.2.3" land here, as any count of parts other than two is
                // rejected.
                throw new InvalidFirmwareException();
            }
            else
            {
                // write the major ("auto") firmware version number to the label code
                pEnc[5] = byte.Parse(fwVersionNumbers[0]);

                // write the minor ("decimal") firmware version number to the label code
                pEnc[6] = byte.Parse(fwVersionNumbers[1]);

                return;
            }
        }


        // Writes the compatibility pattern to the specified label code byte array.
        private void writeCompatibilityPattern(ref byte[] pEnc)
        {
            // write the compatibility pattern (always have value 0xff) to the label code array
            pEnc[4] = 0xff;
        }


        // Writes the code version to the specified label code byte array.
        // 
        // The code version value is only of importance when deciding on whether or not the ECG
        // supports the customer material number feature. If supported, the code version MUST be
        // set at all times, regardless of whether or not the customer material number is set by
        // the user. It is therefore assigned in the parent-most method writeCustomerMaterialNumber,
        // and not in the method for parsing product specific settings, because some products
        // might not support the CMN feature (e.g., Futura, Evo).
        private void writeCodeVersion(ref byte[] pEnc)
        {
            // Decoding reads the CMN only when this byte is 0, so it must be written even when the
            // CMN is empty.
            pEnc[7] = 0;
        }


        // Writes the specified customer material number (CMN) string to the specified label code
        // byte array.
        private void writeCustomerMaterialNumber(ref byte[] pEnc, string pCustomerMaterialNumber)
        {

            // write the length of the customer material number string to the label code array
            pEnc[8] = (byte)pCustomerMaterialNumber.Length;

            // convert ASCII string to byte array
            byte[] customerMaterialNumberBytes = Utilities.convertAsciiStringToByteArray(pCustomerMaterialNumber);

            // write CMN string to the label code array
            for (int i = 0; i < customerMaterialNumberBytes.Length; i++)
            {
                // The CMN starts right after the 9 protocol bytes; its length must match byte 8 or
                // all later offsets shift.
                pEnc[i + NUM_PROTOCOL_SPEC_BYTES] = customerMaterialNumberBytes[i];
            }
        }


        // Writes the specified order number to the specified label code byte array.
        // 
        // The order number is written as four bytes, least significant byte first.
        // 
        private void writeOrderNumber(ref byte[] pEnc, uint pOrderNumber)
        {
            // Example: 0x01020304 gives bytes 04 03 02 01.
            pEnc[0] = (byte)(pOrderNumber & 0xff);
            pEnc[1] = (byte)((pOrderNumber >> 8) & 0xff);
            pEnc[2] = (byte)((pOrderNumber >> 16) & 0xff);
            pEnc[3] = (byte)((pOrderNumber >> 24) & 0xff);
        }


        // Writes the specified array of values to the specified offset of the specified 
        // ECG label code byte array
        protected void writeValues(ref byte[] pEnc, int pOffset, byte[] pValues)
        {
            // Checked before any byte is written, so a failing call leaves pEnc unchanged.
            if (pOffset + pValues.Length > pEnc.Length)
            {
                throw new OutOfBoundException();
            }

            foreach (byte value in pValues)
            {
                pEnc[pOffset] = value;
                pOffset++;
            }
        }


        // Write the section checksum (providing the specified checksum type and endianness)
        // to the specified ECG label code byte array.
        // 
        protected void writeSectionChecksum(ref byte[] pEnc, int pOffset, int pSectionLength, ChecksumType pChecksumType, Endianness pEndianness)
        {
            // allocate array for byte representatoin of 2-byte checksum
            byte[] checksumBytes = new byte[2];

            // copy section bytes of parameter settings
            byte[] sectionBytes = new byte[pSectionLength];
            // The section start is shifted by the CMN length in byte 8, so the CMN must be written
            // before any checksum.
            Array.Copy(pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + pOffset, sectionBytes, 0, pSectionLength);
            
            switch (pChecksumType)
            {
                // checksum = CRC16 byte representation
                case ChecksumType.CRC16:
                    // Only the bytes of the section enter the CRC; the checksum is written right
                    // after the section.
                    ushort crc16 = Crc16.computeChecksum(sectionBytes);

                    if (pEndianness == Endianness.LITTLE_ENDIAN)
                    {
                        checksumBytes[0] = (byte)(crc16 & 0xff);
                        checksumBytes[1] = (byte)((crc16 >> 8) & 0xff);
                    }
                    else // endianness == MOTOROLA
                    {
                        checksumBytes[0] = (byte)((crc16 >> 8) & 0xff);
                        checksumBytes[1] = (byte)(crc16 & 0xff);
                    }
                    break;

                // checksum = - byte addition
                case ChecksumType.MINUS:
                    // The short wraps on overflow: summing bytes 0x10 and 0x20 gives -0x30,
                    // written as 0xFFD0.
                    short checksum = 0;
                    foreach (byte sectionByte in sectionBytes)
                    {
                        checksum -= sectionByte;
                    }

                    if (pEndianness == Endianness.LITTLE_ENDIAN)
                    {
                        checksumBytes[0] = (byte)(checksum & 0xff);
                        checksumBytes[1] = (byte)((checksum >> 8) & 0xff);
                    }
                    else // endianness == MOTOROLA
                    {
                        checksumBytes[0] = (byte)((checksum >> 8) & 0xff);
                        checksumBytes[1] = (byte)(checksum & 0xff);
                    }
                    break;
            }
            // The two checksum bytes follow the section directly and must fit in the array, or
            // OutOfBoundException is thrown.
            writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + pOffset + pSectionLength, checksumBytes);
        }


        // Returns a byte array containing the setting values from the specified ECG label code bytes pData.
        protected byte[] getSettingValuesFromLabelCode(byte[] pData, int pOffset, int pLength)
        {
            // Throws instead of returning a shorter array when the code ends early.
            if (pOffset + pLength > pData.Length)
            {
                throw new OutOfBoundException();
            }

            byte[] settingValues = new byte[pLength];

            for (int settingValuesIdx = 0, dataIdx = pOffset; dataIdx < pOffset + pLength; dataIdx++, settingValuesIdx++)
            {
                settingValues[settingValuesIdx] = pData[dataIdx];
            }

            return settingValues;
        }


        // Getter for the current timestamp.
        protected byte[] Timestamp
        {
            get
            {
                // Each part is a two-digit decimal value (year without century, month, day, hour,
                // minute), so every byte stays below 100.
                byte[] timestamp = new byte[] { 
											  Convert.ToByte(DateTime.Now.ToString("yy")),
											  Convert.ToByte(DateTime.Now.ToString("MM")),
											  Convert.ToByte(DateTime.Now.ToString("dd")),
											  Convert.ToByte(DateTime.Now.ToString("HH")),
											  Convert.ToByte(DateTime.Now.ToString("mm"))
											};
                return timestamp;
            }
        }


        // Fetches the ECG order number and firmware id from the specified ECG 2D code.
        // 
        // pData: 2D ECG code to be parsed.
        // pOrderNumber: reference variable for the found order number of type uint.
        // pFwVersionId: reference variable for the found firmware id of type string.
        // 
        // An exception is thrown should the specified ECG code be too short.
        // 
        public static void fetchEcgInfoFromLabelCode(string pData, ref uint pOrderNumber, ref string pFwVersionId)
        {
            // The exception is passed on unchanged; callers must handle it.
            try
            {
                byte[] dataBytes = Utilities.convertHexStringToByteArray(pData);

                // Only the 9 header bytes are needed here; a shorter code throws
                // InvalidLengthException.
                if (dataBytes.Length >= NUM_PROTOCOL_SPEC_BYTES)
                {
                    // fetch order number
                    pOrderNumber = ((uint)dataBytes[3] << 24 |
                                    (uint)dataBytes[2] << 16 |
                                    (uint)dataBytes[1] << 8 |
                                    (uint)dataBytes[0]);

                    // fetch firmware version
                    pFwVersionId = dataBytes[5] + "." + dataBytes[6];
                }
                else
                {
                    throw new InvalidLengthException();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        // Decodes the specified settings from the specified byte array.
        // 
        protected virtual void decodeSettings(List<EcgSetting> pSettings, byte[] pDataBytes, byte pCustomerNumberOffset)
        {
            // Each setting offset is relative to the end of the header plus the CMN length given
            // by the caller.
            for (int settingIdx = 0; settingIdx < pSettings.Count; settingIdx++)
            {
                EcgSetting setting = pSettings[settingIdx];

                // get setting values as byte[]
                List<byte> settingDataValues = new List<byte>(getSettingValuesFromLabelCode(pDataBytes,
                                                                                            NUM_PROTOCOL_SPEC_BYTES + pCustomerNumberOffset + setting.DataOffset,
                                                                                            setting.DataLen));

                // reverse if little endian report (lsb sent first -> byte order should be a[n], a[n-1], ..., a[0])
                if ((setting.Endianness == Endianness.LITTLE_ENDIAN) &&
                    (setting.IsMultiByteValue))
                {
                    // Values are kept most significant byte first in memory, so little-endian
                    // multi-byte values are reversed.
                    settingDataValues.Reverse();
                }

                setting.Values = settingDataValues;
                // Every decoded setting is pushed to the controller directly, one at a time.
                _controller.setSetting(setting);
            }
        }


        // Decodes label code (2D code read from ECG via 2D scanner, or ECG label code read/assembled
        // via Configuration Development Tool) and populates ECG instance with corresponding
        // setting values
        // 
        // pData: string representation of label code (hexadecimal numbers encoded as ANSI strings)
        // 
        public void decodeLabelCode(string pData)
        {
            try
            {
                byte[] dataBytes = Utilities.convertHexStringToByteArray(pData);

                // The length check uses byte 8 from the code itself, so a corrupt CMN length
                // rejects the code before any setting is read.
                if ((dataBytes.Length >= NUM_PROTOCOL_SPEC_BYTES) &&
                    (dataBytes.Length >= (NUM_PROTOCOL_SPEC_BYTES + dataBytes[8] + _payloadSizeInByte - 2)))
                {
                    EcgProject instance = _controller.getEcgProject();

                    // start parsing settings according to offsets
                    string customerMaterialNumber = string.Empty;
                    byte customerNumberPayloadBytesSize = 0;
                    // For any other code version the CMN is skipped and settings are read as if
                    // its length were zero.
                    if (dataBytes[7] == 0)   // code version == 0
                    {
                        customerNumberPayloadBytesSize = dataBytes[8];
                        for (int i = 0; i < customerNumberPayloadBytesSize; i++)
                        {
                            // Each CMN byte is taken as a single character.
                            customerMaterialNumber += Convert.ToChar(dataBytes[NUM_PROTOCOL_SPEC_BYTES + i]).ToString();
                        }
                        instance.MaterialNumber = customerMaterialNumber;
                    }

                    // std. settings: construct setting items from new array
                    decodeSettings(instance.getSettings(), dataBytes, customerNumberPayloadBytesSize);

                    // project code bytes
                    string guidString = string.Empty;
                    for (int i = 0; i < _projectCodeLengthInBytes; i++)
                    {
                        // The project code is rebuilt as uppercase hex, two characters per byte.
                        guidString += string.Format("{0:X2}", dataBytes[NUM_PROTOCOL_SPEC_BYTES + customerNumberPayloadBytesSize + _projectCodeOffset + i]);
                    }

                    _controller.updateProjectCode(guidString);
                    // Set last, so the project counts as unchanged only after the whole code was
                    // read.
                    instance.HasUnsavedChanges = false;
                }
                else
                {
                    // reader datrix format invalid - could not decode device label
                    throw new InvalidLengthException();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        // Writes all necessary byte blacklist entries, if required.
        protected void writeSettingBlacklist()
        {
            // If the parameter protection feature is enabled, all parameter settings have to be
            // blacklisted.
            bool featureParameterProtection = _controller.hasFeatureParameterProtection();
            if (featureParameterProtection)
            {
                // Bank 3, offset 11, length 8, the same key as the material number setting in the
                // F write protocol.
                EcgSetting settingParameterCrcValue = new EcgSetting(3, 11, 8);
                addSettingToBlacklist(settingParameterCrcValue);                
            }
        }


        // Writes all setting items in the ECG label instance to the specified byte array
        // (overridden in child classes according to product specific label settings).
        protected virtual void writeSettings(ref byte[] pEnc)
        {
            EcgProject instance = _controller.getEcgProject();

            // Cleared first so repeated encodes don't keep entries from an earlier call.
            clearSettingBlacklist();
            writeSettingBlacklist();

            foreach (EcgSetting setting in instance.getSettings())
            {
                if (!settingIsBlacklisted(setting) && !setting.isDummySetting())
                {
                    // Offsets are shifted by header and CMN length; CMN must already be written.
                    writeValues(ref pEnc, NUM_PROTOCOL_SPEC_BYTES + pEnc[8] + setting.DataOffset, setting.Values.ToArray());
                }
            }
        }


        // Encodes all general ECG data (includes header (reference to EDGE configuration), settings
        // (find available settings in the specified EDGE ECG model type), parsing protocols with
        // projectcode, timestamp and checksum) into an ECG label code.
        // 
        public virtual string encodeSettings()
        {
            // grab settings
            EcgProject instance = _controller.getEcgProject();

            uint orderNumber = instance.OrderNumber;
            string firmwareVersion = instance.FirmwareVersion;

            string customerMaterialNumber = instance.MaterialNumber;

            // calculate size
            byte[] labelCode = new byte[NUM_PROTOCOL_SPEC_BYTES + customerMaterialNumber.Length + _payloadSizeInByte];

            try
            {
                // write the order number to bytes 0 - 3
                writeOrderNumber(ref labelCode, orderNumber);

                // write the fixed compatibility pattern to the 2D code
                writeCompatibilityPattern(ref labelCode);

                // write the firmware version bytes to the 2D code
                writeFirmwareVersion(ref labelCode, firmwareVersion);

                // write the code version byte to the 2D code
                writeCodeVersion(ref labelCode);

                // write the customer material number
                writeCustomerMaterialNumber(ref labelCode, customerMaterialNumber);


                // write all settings to the ECG label code
                writeSettings(ref labelCode);

                // write GUID bytes
                writeGuid(ref labelCode);

                // write Timestamp bytes
                writeTimestamp(ref labelCode);

                // write Checksum bytes
                writeChecksum(ref labelCode, _controller.getEndianness());
            }
            catch (Exception)
            {
                throw;
            }

            // convert byte array to string
            string encoded = string.Empty;
            // Each byte becomes two uppercase hex characters, the format decodeLabelCode reads
            // back.
            foreach (byte value in labelCode)
            {
                encoded += string.Format("{0:X2}", value);
            }

            return encoded;
        }


        // Generates a 2D code for the current ECG instance and writes it as a PDF label to the specified path.
        public virtual void generateEcgLabel(string pPath)
        {
            // generate 2D code from ECG instance

            _2Dcode codec = new DataMatrixCode();

            // The label content is built by encodeSettings, so every encoding exception happens
            // before the file is created.
            Image encodedData = codec.generate(encodeSettings());
            // Size in PDF points on a 120 x 58 point page.
            encodedData.ScaleAbsolute(54, 54);


            // create document with the specified label page size; all margins are set to 0 in order to allow the specification
            // of exact positions and sizes for the cells and label elements
            Document document = new Document(new Rectangle(120, 58), 0, 0, 0, 0);

            // get fully-qualified name for specified path
            FileStream fs = new FileStream(pPath, FileMode.Create);

            // create pdf label and assign label file path
            PdfWriter writer = PdfWriter.GetInstance(document, fs);
            // The stream is closed through document.Close at the end.
            document.Open();

            // create content object to add contents to the pdf document (e.g., text, images)
            PdfContentByte cb = writer.DirectContent;


            // create font base and assign font factory to allow for formatting of inserted texts (e.g., headline in bold)
            BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);


            // create table within which the individual label elements will be placed; invisible borders will be used to 
            // allow for exact alignment and spacing of inner table elements
            PdfPTable table = new PdfPTable(2);
            table.WidthPercentage = 100;
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.DefaultCell.Padding = 0;
            table.DefaultCell.PaddingLeft = 3;
            table.DefaultCell.PaddingRight = 3;
            table.SpacingAfter = 0;
            // Element.ALIGN_LEFT is 0, so this removes the cell borders.
            table.DefaultCell.Border = Element.ALIGN_LEFT;

            // create element (cell) for the individual ECG label settings
            PdfPCell cell1 = generateEcgLabelSettings();
            cell1.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            cell1.Padding = 3;


            // get ECG object instance
            EcgProject ecgProject = _controller.getEcgProject();

            // generate final paragraphs for both left and right cells
            cell1.AddElement(new Paragraph(3, "\n", _font));
            cell1.AddElement(new Paragraph(7, "Project code: " + ecgProject.ProjectCode, _font));

            // check if a valid CMN is specified
            string cmn = ecgProject.MaterialNumber;
            // Only a non-empty CMN gets a line on the label.
            if (cmn != string.Empty)
            {
                // add paragraph containing the CMN
                Paragraph paragraph = new Paragraph(7, "CMN: " + cmn + "\n", _font);
                cell1.AddElement(paragraph);
            }


            // generate parameter setting cell table and fill it with associated elements
            PdfPTable cell2Table = new PdfPTable(1);
            cell2Table.DefaultCell.Border = Element.ALIGN_LEFT;

            Paragraph paragraph2 = new Paragraph(7, "Parameter settings\n", _font);
            paragraph2.SpacingBefore = 0;

            cell2Table.AddCell(paragraph2);
            cell2Table.AddCell(cell1);


            // assemble full label table and add it to the container document
            table.AddCell(cell2Table);
            table.AddCell(encodedData);
            document.Add(table);

            // close document
            document.Close();
        }
    }
}
