using System;
using System.Collections.Generic;
using System.Text;
using System.Management;

using _velrobex.lib.parameter;
using _velrobex.lib.protocol;
using _velrobex.lib.enums;

using System.Text.RegularExpressions;
using _velrobex.lib.def;

namespace _velrobex.lib.utilities
{
    public static class Utilities
    {
        /// <summary>
        /// This method generates an unique id - based on the type 4 guid.
        /// The method assures that the id ist not a formally valid guid.
        /// </summary>
        /// <returns>generated unique id</returns>
        public static string generateUniqueId()
        {
            String uniqueId = String.Empty;

            bool isOk = false;
            do
            {
                uniqueId = System.Guid.NewGuid().ToString("N");
                byte[] bytes = convertHexStringToByteArray(uniqueId);

                // the uniqueId may not be formally a valid guid.
                if (bytes.Length == 16)
                {
                    // Rejects IDs whose first four bytes are all 0xFF; any other Guid-derived
                    // string is accepted on the first pass.
                    isOk = !(((bytes[0] == 0xFF) && (bytes[1] == 0xFF) && (bytes[2] == 0xFF)) && (bytes[3] == 0xFF));
                }
            }
            while (!isOk);

            return uniqueId;
        }

        /// <summary>
        /// Returns 0 for null, non-numeric, overflowing or negative input, so 0 cannot be told
        /// apart from a failed parse.
        /// </summary>
        public static int stringToPosInt(string pString)
        {
            int result = 0;
            if (Int32.TryParse(pString, out result))
            {
                if (result < 0)
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Returns the SHA-256 of the password as 64 lowercase hex characters, two per byte with a
        /// leading zero pad.
        /// </summary>
        public static string getEncryptedPassword(string pPassword)
        {
            System.Security.Cryptography.SHA256 shaM = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            byte[] data = shaM.ComputeHash(Def.ENCODING.GetBytes(pPassword));
            string sb = "";
            for (int i = 0; i < data.Length; i++)
            {
                string helper = System.Convert.ToString(data[i], 16);
                if (helper.Length == 1)
                {
                    helper = String.Format("0{0}", helper);
                }
                sb += helper;
            }

            return sb;
        }

        public static bool validateParameterPassword(string pPassword)
        {
            bool result = false;

            if (pPassword != null)
            {
                // Empty and whitespace-only passwords pass because the pattern allows zero
                // characters and the input is trimmed first.
                Regex regex = new Regex("^[0-9a-zA-Z]{0,8}$");
                Match match = regex.Match(pPassword.Trim());
                result = match.Success;
            }

            return result;
        }

        public static bool validateComPort(string pComPort)
        {
            bool result = false;

            if (pComPort != null)
            {
                // Case-sensitive, so "com3" is rejected, and the name must be "COM" followed only
                // by digits.
                Regex regex = new Regex("^COM\\d+$");
                Match match = regex.Match(pComPort);
                result = match.Success;
            }

            return result;
        }

        /// <summary>
        /// Returns the requested range, or the whole input unchanged when the input ends before the
        /// range does. For example ("abcdef", 1, 3) gives "bcd", ("abcdef", 3, 3) gives "def" and
        /// ("ab", 0, 25) gives "ab".
        /// </summary>
        public static string substring(string pStr, int pStartIndex, int pLength)
        {
            string result = pStr;

            if ((pStr.Length) >= (pStartIndex + pLength))
            {
                result = pStr.Substring(pStartIndex, pLength);
            }

            return result;
        }

        /// <summary>
        /// Reads the array big-endian, so {0x01, 0x02} gives 0x0102. Only the last four bytes
        /// contribute, because the higher bytes are shifted out of the 32-bit result. A null array
        /// gives 0.
        /// </summary>
        public static uint byteArrayToUint(byte[] pArray)
        {
            uint result = 0;
            if (pArray != null)
            {
                for (int i = 0; i < pArray.Length; i++)
                {
                    result |= ((uint)pArray[i] << (8 * (pArray.Length - 1 - i)));
                }
            }
            return result;
        }

        public static long calcByteArraySum(byte[] pArray)
        {
            long result = 0;
            foreach (byte item in pArray)
            {
                result += (long)item;
            }

            return result;
        }

        /// <summary>
        /// Expects an already sorted array; for an empty array it returns 0. Even length averages
        /// the two middle values, so {1, 2, 3, 4} gives 2.5.
        /// </summary>
        public static double calcMedian(double[] pArray)
        {
            double result = 0;
            int mid = 0;
            int length = pArray.Length;
            if (length > 0)
            {
                if (length % 2 == 0)
                {
                    mid = length / 2;
                    result = (pArray[mid - 1] + pArray[mid]) / 2;
                }
                else
                {
                    mid = (length - 1) / 2;
                    result = pArray[mid];
                }
            }

            return result;
        }

        /// <summary>
        /// This methods returns an array of COM ports which are assigned to specifc velrobex or Welvera Boards
        /// The limitation serves to find the velrobex or Welvera board since the Welvera Bag has two CP2104 chip with assigned COM ports
        /// </summary>
        /// <param name="pDeviceName">Name of the device which houses the wanted uart devices (target devices)</param>
        /// <param name="pNum">Maxmum number of COM ports returned</param>
        /// <returns>Der Array der gefundenen COM Ports</returns>
        public static string[] getBagComPort(string pDeviceName, int pNum = 0)
        {
            List<string> result = new List<string>();

            // Only devices bound to the silabser driver are listed; the description filter below
            // narrows them further.
            string qry = "Select Description, Name from Win32_PnPEntity WHERE Service = 'silabser'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(qry);
            ManagementObjectCollection coll = searcher.Get();

            foreach (ManagementObject device in coll)
            {
                try
                {
                    string description = device["Description"].ToString();

                    if (description.Contains(pDeviceName))
                    {
                        int pIndex = device["Name"].ToString().IndexOf("COM");

                        char replaceChar = ')';
                        char replaceCharWith = '(';

                        // Turns ')' into '(' so that splitting on '(' puts the text inside the
                        // parentheses, such as "COM5", at index 1.
                        string helper = device["Name"].ToString().Replace(replaceChar, replaceCharWith);

                        string[] strArray = helper.Split(replaceCharWith);
                        result.Add(strArray[1]);
                        // With pNum at 0 or below, every matching port is returned.
                        if (pNum > 0)
                        {
                            if (result.Count >= pNum)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Die Zugriffsrechte für ein Device sind nicht gegeben -> Das Device wird nicht beachtet
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Each char is reduced to its UTF-16 code unit; a code above 0xFF throws an
        /// OverflowException in Convert.ToByte.
        /// </summary>
        public static byte[] convertAsciiStringToByteArray(string pData)
        {
            byte[] result = new byte[pData.Length];
            for (int i = 0; i < pData.Length; i++)
            {
                string hexValAsString = String.Format("{0:X2}", Convert.ToInt32(pData[i]));
                result[i] = Convert.ToByte(hexValAsString, 16);
            }

            return result;
        }

        /// <summary>
        /// Throws for odd lengths; a non-hex pair throws a FormatException from Convert.ToByte.
        /// </summary>
        public static byte[] convertHexStringToByteArray(string pData)
        {
            if (pData.Length % 2 != 0)
            {
                throw new InvalidLengthException();
            }
            byte[] result = new byte[pData.Length / 2];
            for (int i = 0; i < pData.Length; i += 2)
            {
                string temp = "" + pData[i] + pData[i + 1];
                result[i / 2] = Convert.ToByte(temp, 16);
            }

            return result;
        }

        /// <summary>
        /// This methods deletes a file from the file system.
        /// </summary>
        /// <param name="pFile">File which shall be deleted</param>
        public static void deleteFile(string pFile)
        {
            try
            {
                if (pFile != null)
                {
                    if (System.IO.File.Exists(pFile))
                    {
                        System.IO.File.Delete(pFile);
                    }
                }
            }
            catch (Exception)
            {
                // Egal - dann halt nicht.
            }
        }

        /// <summary>
        /// Throws if index plus length runs past the end of the source array.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        private class InvalidLengthException : System.Exception
        {
            public InvalidLengthException()
            {
            }
        }
    }
}
