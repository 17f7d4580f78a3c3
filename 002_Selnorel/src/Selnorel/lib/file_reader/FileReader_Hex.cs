/*
 * Reads a text file of Intel HEX style records line by line and appends the data bytes of every
 * type 0 record to the shared list. Records of other types are skipped.
 */
using System;
using System.Globalization;
using System.IO;

namespace Selnorel.lib.file_reader
{
    class FileReader_Hex : FileReader
    {
        public override void read(string pFile)
        {
            if (File.Exists(pFile))
            {
                string[] lines = System.IO.File.ReadAllLines(pFile);

                // Any parse error ends reading without a message, for example a line too short for
                // its byte count or a non-hex digit. Bytes taken from earlier lines stay in the
                // list.
                try
                {
                    byte byteCount, recordType;
                    string data;

                    foreach (string line in lines)
                    {
                        byteCount = byte.Parse(line.Substring(1, 2), NumberStyles.HexNumber);
                        recordType = byte.Parse(line.Substring(7, 2), NumberStyles.HexNumber);
                        // The address at characters 3–6 and the trailing checksum are not read, so
                        // data is appended in file order. For example, ":02000000ABCD86" gives
                        // count 2 and type 0, and adds 0xAB and 0xCD.
                        data = line.Substring(9, (((byteCount) * 2)));

                        if (recordType == 0)
                        {
                            for (int j = 0; j < data.Length; j += 2)
                            {
                                _fileContent.Add(byte.Parse(data.Substring(j, 2), NumberStyles.HexNumber));
                            }
                        }
                        else
                        {
                            // nothing
                        }
                    }
                }
                catch (Exception)
                {
                    //nothing
                }

            }
            else
            {
                // nothing
            }
        }
    }
}
