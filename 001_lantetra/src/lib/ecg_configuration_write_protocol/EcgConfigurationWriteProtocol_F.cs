using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.exception;

using Selnorel.lib.crc;

using _velrobex.lib.enums;

using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    // FUTURA ECG
    // 
    class EcgConfigurationWriteProtocol_F : EcgConfigurationWriteProtocol
    {
        // default constructor
        public EcgConfigurationWriteProtocol_F(EcgController pController)
            : base(pController)
        {
            // memory bank configuration infos

            _memoryBankNumberGuid = 3;
            // F stores a 4-byte GUID at bank 3 offset 0, followed by the 5-byte timestamp at
            // offset 4.
            _memoryBankOffsetGuid = 0;
            _memoryBankLengthGuid = 4;


            _memoryBankNumberTimestamp = 3;
            _memoryBankOffsetTimestamp = 4;


            _memoryBankNumberExecuteCommand = 4;
            _memoryBankOffsetExecuteCommand = 0;

            return;
        }


        // Generates the devices guid.
        // 
        // A 4-byte array containing the project code is returned.
        // 
        protected override byte[] generateGuid()
        {
            string projectCode = _controller.getEcgProject().ProjectCode;
            // 0xFF bytes stand for "no project code".
            byte[] guid = new byte[] { 0xff, 0xff, 0xff, 0xff };

            // if project code is empty, return empty project code bytes
            if (projectCode == string.Empty)
            {
                return guid;
            }

            // generate project code byte[] from passed project code string
            try
            {
                // On a parse error the 0xFF default is kept; a short hex string gives a shorter
                // array.
                guid = _velrobex.lib.utilities.Utilities.convertHexStringToByteArray(projectCode);
            }
            catch (Exception)
            {
            }

            return guid;
        }


        // Writes GUID guiding values and timestamp.
        // 
        protected override void writeHeader(Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, List<EcgSetting> pSettings, ProgrammingMode pProgrammingMode)
        {
            // generate GUID and Timestamp values
            byte[] guid = generateGuid();       // 4 bytes, fixed length
            // Both arrays are copied into a fixed 19-byte header, so longer arrays throw and
            // shorter ones leave zero bytes.
            byte[] timestamp = generateTimestamp(); // 5 bytes, fixed length

            // guid (4), timestamp (5), power on level (2) and material number (8)
            byte[] guidAndTimestamp = new byte[19];

            // get power on level setting
            EcgSetting powerOnLevelParameter = EcgSetting.getSettingFromList(pSettings, 3, 9, 2);

            // get customer material number setting
            EcgSetting materialNumberSetting = EcgSetting.getSettingFromList(pSettings, 3, 11, 8);

            // concatenate guid and timestamp bytes into a single array
            Array.Copy(guid, 0, guidAndTimestamp, 0, guid.Length);
            Array.Copy(timestamp, 0, guidAndTimestamp, guid.Length, timestamp.Length);
            // Setting offsets are used as indexes into the header, so power on level sits at 9-10
            // and the material number at 11-18.
            Array.Copy(powerOnLevelParameter.Values.ToArray(), 0, guidAndTimestamp, powerOnLevelParameter.DataOffset, powerOnLevelParameter.DataLen);
            Array.Copy(materialNumberSetting.Values.ToArray(), 0, guidAndTimestamp, materialNumberSetting.DataOffset, materialNumberSetting.DataLen);


            // start performance measurements
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // write guid, timestamp and parameter protection header information to memory bank 3, offset 0
            writeBytes(guidAndTimestamp,
                        pAddress,
                        pDaliEdition,
                        3,
                        0,
                        pProgrammingMode);

            // stop performance measurements and print milliseconds
            Debug.WriteLine("--> header write bytes: " + sw.ElapsedMilliseconds);
            sw.Restart();


            // calculation and write header related crc16
            ushort crc16 = Crc16.computeChecksum(guidAndTimestamp);

            if (pEndianness == Endianness.LITTLE_ENDIAN)
            {
                // Each checksum byte is written with repeat count 5.
                writeByteRepeatedly(_memoryBankOffsetChecksum,
                                    pAddress,
                                    (byte)(crc16 & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

                writeByteRepeatedly((byte)(_memoryBankOffsetChecksum + 1),
                                    pAddress,
                                    (byte)((crc16 >> 8) & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);
            }
            else // endianness == MOTOROLA
            {
                writeByteRepeatedly(_memoryBankOffsetChecksum,
                                    pAddress,
                                    (byte)((crc16 >> 8) & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);

                writeByteRepeatedly((byte)(_memoryBankOffsetChecksum + 1),
                                    pAddress,
                                    (byte)(crc16 & 0xff),
                                    pDaliEdition,
                                    NUM_WRITE_REPEATS,
                                    pProgrammingMode);
            }


            // stop performance measurements and print milliseconds
            Debug.WriteLine("--> header CRC: " + sw.ElapsedMilliseconds);


            // remove unnecessary parameters
            pSettings.Remove(powerOnLevelParameter);
            pSettings.Remove(materialNumberSetting);


            // add crc16 to checksum list
            addSectionChecksumCrc(0x15,
                                    0x02,
                                    pSettings);

            addSectionChecksumCrc(0x19,
                                    0x03,
                                    pSettings);

            addSectionChecksumCrc(0x1e,
                                    0x18,
                                    pSettings);

            addSectionChecksumCrc(0x38,
                                    0x17,
                                    pSettings);

            addSectionChecksumCrc(0x51,
                                    0x01,
                                    pSettings);


            // sort settings in order to ensure correct order of checksum settings
            EcgSetting.sortListByOffset(pSettings);

            _controller.raiseNoIdleEvent();
            return;
        }


        // Adds a specific setting which represents the crc16 of a settings block
        // which is specified by a beginning offset and a length.
        // 
        protected void addSectionChecksumCrc(byte pOffset, byte pLength, List<EcgSetting> pSettings)
        {
            // Sections reaching past offset 255 cannot be addressed with byte offsets.
            if (pOffset + pLength > 0xff)
            {
                throw new InvalidLengthException();
            }
            else if (pSettings == null)
            {
                throw new ArgumentException();
            }

            byte[] sectionBytes = getSettingSectionBytes(pSettings, pOffset, pLength);
            ushort crc16 = Crc16.computeChecksum(sectionBytes);

            // The CRC is always stored least significant byte first, regardless of the endianness
            // parameter.
            EcgSetting crc16Setting = new EcgSetting(3, (byte)(pOffset + pLength), 2);
            crc16Setting.Values = new List<byte>(new byte[] { (byte)(crc16 & 0xff), (byte)((crc16 >> 8) & 0xff) });

            pSettings.Add(crc16Setting);
        }


        // Returns an byte array which represents the settings of a given section
        // which is specified by a beginning offset and a length.
        // 
        // This method is valid until section length equals 255!
        // 
        protected byte[] getSettingSectionBytes(List<EcgSetting> pSettings, byte pSectionOffset, byte pSectionLength)
        {
            if (pSectionOffset + pSectionLength > 0xff)
            {
                throw new InvalidLengthException();
            }
            else if (pSettings == null)
            {
                throw new ArgumentException();
            }

            // get default settings for product from controller
            List<EcgSetting> defSettings = _controller.getEcgDefaultSettings();

            // Gaps between settings in the section stay zero.
            byte[] sectionBytes = new byte[pSectionLength];

            int sectionDataOffset = pSectionOffset;
            int sectionSettingsCount = pSettings.Count;
            for (int sectionSettingsIt = 0; sectionSettingsIt < sectionSettingsCount; sectionSettingsIt++)
            {
                EcgSetting setting = pSettings[sectionSettingsIt];

                // The loop expects the list sorted by offset, as it stops at the first setting
                // past the section.
                if (setting.DataOffset >= (pSectionOffset + pSectionLength))
                {
                    break;
                }
                else if (setting.DataOffset >= sectionDataOffset)
                {
                    sectionDataOffset = setting.DataOffset;

                    foreach (byte value in setting.Values)
                    {
                         sectionBytes[sectionDataOffset - pSectionOffset] = value;

                        sectionDataOffset++;
                    }
                }
            }
            return sectionBytes;
        }
    }
}
