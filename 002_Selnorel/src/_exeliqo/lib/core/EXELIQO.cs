/*
 * Defines an abstract command layer over an interface device. Each public method picks a command
 * id, builds a small byte payload and passes it to one of two abstract send methods that
 * subclasses implement. Methods that use sendCommandReceiveAnswer read only the answer's first
 * byte, or up to four bytes for the firmware duration. A null or empty answer becomes false or 0,
 * so callers cannot tell it apart from a real negative or zero reply. A few payloads are JSON text
 * encoded with Def.ENCODING instead of raw bytes. All instances share one static logger.
 */
using _velrobex.lib.command_manager;
using _velrobex.lib.def;
using _velrobex.lib.enums;
using _velrobex.lib.firmware;
using _velrobex.lib.parameter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;
using Newtonsoft.Json;

namespace _exeliqo.lib.core
{
    public abstract class Exeliqo : ILogCapable
    {
        /// <summary>
        /// Ids below 0x200 sit next to DALI command names, 0x36x–0x37x are interface management,
        /// 0x4xx covers firmware and raw bytes, 0x5xx the HED commands, and 0xE000 marks an error.
        /// </summary>
        public enum EExeliqoCommands
        {
            CMD_EXELIQO_DALI_OFF = 0x0000,
            CMD_EXELIQO_DALI_ENABLE_WRITE_MEMORY = 0x0081,
            CMD_EXELIQO_DALI_QUERY_LAMP_POWER_ON = 0x0093,
            CMD_EXELIQO_DALI_QUERY_VERSION_NUMBER = 0x0097,
            CMD_EXELIQO_DALI_READ_MEMORY_LOCATION = 0x00C5,
            CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_0 = 0x0101,
            CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_1 = 0x0111,
            CMD_EXELIQO_QUERY_CONTENT_DTR0 = 0x0098/*QUERY_CONTENT*/,

            CMD_EXELIQO_OK = 0x360,
            CMD_EXELIQO_SCAN_DALI_BUS = 0x363,
            CMD_EXELIQO_ADDRESS_DEVICES = 0x364,
            CMD_EXELIQO_ERASE_SHORT_ADDRESS = 0x365,
            CMD_EXELIQO_GET_SCAN_PROCESS_IN_PERCENT = 0x366,
            CMD_EXELIQO_IS_INTERFACE_CONNECTED = 0x367,
            CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED = 0x368,
            CMD_EXELIQO_ADDRESSING_IS_RUNNING = 0x369,
            CMD_EXELIQO_ADD_DEVICE = 0x36A,
            CMD_EXELIQO_REMOVE_DEVICE = 0x36B,
            CMD_EXELIQO_FIRMWARE_UPDATE_REMAINING_DURATION_IN_SECONDS = 0x36C,
            CMD_EXELIQO_FIRMWARE_UPDATE_PROGRESS_IN_PERCENT = 0x36D,
            CMD_EXELIQO_GET_NUM_CONNECTED_DEVICES = 0x36E,
            CMD_EXELIQO_CLEAR_DEVICES = 0x36F,
            CMD_EXELIQO_RESOLVE_DUPLICATE_ADDRESSES = 0x370,
            CMD_EXELIQO_IS_ADDRESS_RESOLVING_RUNNING = 0x371,
            CMD_EXELIQO_DUPLICATE_ADDRESS_FOUND = 0x372,
            CMD_EXELIQO_SEND_MEMORY_BANK_UNLOCK_KEY = 0x373,
            CMD_EXELIQO_WRITE_MEMORY_LOCATION = 0x374,
            CMD_EXELIQO_GET_DEVICE_ADDRESSES = 0x376,
            CMD_EXELIQO_DETECT_DUPLICATE_SHORT_ADDRESSES = 0x377,
            CMD_EXELIQO_IS_DUPLICATE_ADDRESS_DETECTION_RUNNING = 0x378,
            CMD_EXELIQO_SET_COMMUNICATOR = 0x37A,
            CMD_EXELIQO_SET_BAG_DALI_BAUD = 0x37B,
            CMD_EXELIQO_DAPC = 0x37C,
            CMD_EXELIQO_IS_SINGLE_DEVICE_CONNECTED = 0x37D,

            CMD_EXELIQO_UPDATE_FIRMWARE = 0x400,
			CMD_EXELIQO_SEND_BYTES = 0x404,

            CMD_EXELIQO_HED_START = 0x500,
            CMD_EXELIQO_HED_RESET = 0x501,

            CMD_EXELIQO_ERROR = 0xE000
        };

        /// <summary>
        /// OK and TRUE are both 0xFF, while BUSY, ERROR and FALSE all share 0x00. A check against
        /// OK therefore equals a check against TRUE, and a zero answer carries the same value for
        /// all three zero names.
        /// </summary>
        public enum ECommandAnswer
        {
            OK = 0xFF
           ,BUSY = 0x00
           ,ERROR = 0x00
           ,TRUE = 0xff
           ,FALSE = 0x00
        };

        /// <summary>
        /// Logger shared by all instances of exeliqo!
        /// </summary>
        protected static Logger _logger = new MuteLogger();

        /// <summary>
        /// Subclasses supply the transport: the first sends without reading a reply, and the second
        /// returns answer bytes, which the methods below treat as "no answer" when null or empty.
        /// </summary>
        protected abstract void sendCommandIgnoreAnswer(EExeliqoCommands pId, byte[] pData = null);
        protected abstract byte[] sendCommandReceiveAnswer(EExeliqoCommands pId, byte[] pData = null);

        #region <<ILogcapable>>

        /// <summary>
        /// Because _logger is static, this replaces the logger for every Exeliqo instance, and each
        /// newly assigned logger gets the caller name.
        /// </summary>
        public virtual void assignLogger(Logger _pLogger)
        {
            _logger = _pLogger;
            _logger.setCallerName("exeliqo");
        }
        #endregion

        /// <summary>
        /// Sends the baud enum as a one-byte payload and succeeds only when the first answer byte
        /// is 0xFF.
        /// </summary>
        public virtual bool setBagDaliBaud(DaliBaud pDaliBaud)
        {
            Boolean success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_SET_BAG_DALI_BAUD,new byte[]{(byte)pDaliBaud});

            if (null != answer && answer.Length > 0)
            {
                if ((byte)ECommandAnswer.OK == answer[0])
                {
                    success = true;
                }
            }

            return success;
        }

        public virtual byte[] sendBytes(byte[] pBytes)
        {
            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_SEND_BYTES, pBytes);
            return answer;
        }

        /// <summary>
        /// Returns true only for an answer starting with 0xFF; a missing answer and a "no" both
        /// give false.
        /// </summary>
        public virtual bool queryLampPowerOn(byte pAddress)
        {
            Boolean success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_LAMP_POWER_ON,new byte[]{pAddress});

            if (null != answer && answer.Length > 0) 
            {
                if ((byte)ECommandAnswer.OK == answer[0])
                {
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// The payload is the address then the light output; no answer is read, so this call cannot
        /// report failure.
        /// </summary>
        public virtual void dapc(byte pAddress, byte pLightOutput)
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_DAPC, new byte[] { pAddress, pLightOutput});
        }

        /// <summary>
        /// Wraps the type and optional parameters in a CommunicatorSetup, serializes it to JSON and
        /// encodes the text with Def.ENCODING as the payload.
        /// </summary>
        public virtual void setCommunicator(CommunicatorType pType, List<Parameter> pParameter = null)
        {
            var setup_data = new CommandManager.CommunicatorSetup(pType, pParameter);
            var payload = Def.ENCODING.GetBytes(JsonConvert.SerializeObject(setup_data));

         
            sendCommandIgnoreAnswer(
                 EExeliqoCommands.CMD_EXELIQO_SET_COMMUNICATOR,
                 payload
                );
        }

        /// <summary>
        /// Reads Def.GTIN_LENGTH_IN_BYTES bytes from memory bank 0 at the GTIN offset and compares
        /// them with pGtin. It returns false on a null or wrong-length pGtin, a null read, a short
        /// read or any differing byte.
        /// </summary>
        public virtual bool identifyDeviceByAddress(byte pAddress, byte[] pGtin)
        {
            bool success = false;

            if (null != pGtin && Def.GTIN_LENGTH_IN_BYTES == pGtin.Length)
            {
                byte[] read_gtin = this.readMemoryLocation(pAddress, 0, Def.GTIN_POS_IN_MEMORY_BANK_0, Def.GTIN_LENGTH_IN_BYTES); //! requires answer

                if (null != read_gtin)
                {
                    int count_loaded_bytes = read_gtin.Length;
                    if (Def.GTIN_LENGTH_IN_BYTES == count_loaded_bytes)
                    {
                        //! Compare and assign GTIN for that device!
                        success = true; //! assume everything would all right!
                        // Stops at the first differing byte; identical arrays leave success true.
                        for (int i = 0; i < Def.GTIN_LENGTH_IN_BYTES; i++)
                        {
                            if (read_gtin[i] != pGtin[i])
                            {
                                success = false;
                                break;
                            }
                            
                        }
                    }
                }
            }

            return success;
        }

       /// <summary>
       /// Returns the answer exactly as received, which may be null.
       /// </summary>
       public virtual byte[] getDeviceAddresses()
        {
            byte[] device_addresses = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_GET_DEVICE_ADDRESSES, null);

            return device_addresses;
        }

        /// <summary>
        /// Same pattern as the other yes/no queries: only a first answer byte of 0xFF counts as
        /// connected.
        /// </summary>
        public virtual bool isInterfaceConnected()
        {
            Boolean success = false;

            byte[] iif_protocol_connected = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_IS_INTERFACE_CONNECTED, null);

            if (null != iif_protocol_connected && iif_protocol_connected.Length > 0)
            {
                if ((byte)ECommandAnswer.OK == iif_protocol_connected[0])
                {
                    success = true;
                }
            }
            
            return success;
        }

        public virtual bool isAnyDeviceConnected()
        {
            Boolean success = false;

            byte[] any_device_connected = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED, null);

            if (null != any_device_connected && any_device_connected.Length > 0)
            {
                if ((byte)ECommandAnswer.OK == any_device_connected[0])
                {
                    success = true;
                }
            }
            
            return success;
        }

        public virtual bool isSingleDeviceConnected()
        {
            Boolean success = false;
            
            byte[] single_device_connected = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_IS_SINGLE_DEVICE_CONNECTED, null);

            if (null != single_device_connected && single_device_connected.Length > 0)
            {
                if ((byte)ECommandAnswer.OK == single_device_connected[0])
                {
                    success = true;
                }
            }
            
            return success;
        }

        public virtual void detectDuplicateShortAddresses()
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_DETECT_DUPLICATE_SHORT_ADDRESSES, null);
        }

        /// <summary>
        /// Returns 0 when there is no answer, which a caller cannot tell apart from a reported
        /// version 0.
        /// </summary>
        public virtual byte queryVersionNumber(byte pAddress)
        {
            byte value = 0;

            byte[] allocated_bytes = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_VERSION_NUMBER, new byte[] { pAddress });

            if (null != allocated_bytes && allocated_bytes.Length > 0)
            {
                value = allocated_bytes[0];
            }


            return value;
        }

        /// <summary>
        /// The payload has three bytes: the value, the edition cast to a byte, then 1 or 0 for
        /// pSingleEcg. Success needs a first answer byte of 0xFF.
        /// </summary>
        public virtual bool writeMemoryLocation(byte pValue, DaliEdition pDaliEdition, bool pSingleEcg = false)
        {
            bool success = false;
            byte[] value_array = new byte[]{pValue, (byte)pDaliEdition, (byte)(pSingleEcg?1:0)}; //! <- 8 bit value

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_WRITE_MEMORY_LOCATION, value_array);

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE==answer[0]);
            }


            return success;
        }

        /// <summary>
        /// Not virtual, so subclasses cannot override it. The GTIN, protocol id and file path are
        /// serialized to JSON and sent without reading an answer, so progress must be polled
        /// separately.
        /// </summary>
        public void updateFirmware(byte[] pGtin, byte pProtocolId, string pPathToUpdateFile)
        {

            /* 
             * 
             * STEP 1: Create a dataset containing the relevant data to send. 
             *  Use Protocol Id, Device ID and the path to the update file 
             *  to generate a firmware update dataset of type firmware_info_t
             *  
             */

            FirmwareInfo_t data_set = new FirmwareInfo_t(
                pGtin,
                pProtocolId,
                pPathToUpdateFile);

            /*
             * STEP 2: Generate a json object from the dataset.
             */

            var payload = Def.ENCODING.GetBytes(JsonConvert.SerializeObject(data_set));

            /*
             * STEP 3:
             * 
             * Finally, send your firmware update command!
             */
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_UPDATE_FIRMWARE, payload);
        }


        /// <summary>
        /// Uses the answering send, but the returned bytes are discarded.
        /// </summary>
        public virtual void enableWriteMemory(byte pAddress)
        {
            sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_ENABLE_WRITE_MEMORY, new byte[]{pAddress});
        }

        public virtual void writeDtr0(byte pValue)
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_0, new byte[] { pValue });
        }

        public virtual byte[] readDtr0(byte pAddress)
        {
            byte[] dtr0 = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_QUERY_CONTENT_DTR0, new byte[]{pAddress});

            return dtr0;
        }

        public virtual void writeDtr1(byte pValue)
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_1, new byte[] { pValue });
        }

        /// <summary>
        /// The payload order is address, memory bank, offset, length; the answer is returned as
        /// received and may be null or shorter than pLength.
        /// </summary>
        public virtual byte[] readMemoryLocation(byte pAddress, byte pMemoryBank, byte pOffset, byte pLength)
        {
            byte[] read_memory = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, new byte[] { pAddress, pMemoryBank, pOffset, pLength});

            return read_memory;
        }

        /// <summary>
        /// The three search-address bytes go out high, middle, low, and any answer is discarded.
        /// </summary>
        public virtual void sendMemoryBankUnlockKey(byte pSearchAddrH, byte pSearchAddrM, byte pSearchAddrL)
        {
            sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_SEND_MEMORY_BANK_UNLOCK_KEY, new byte[] { pSearchAddrH, pSearchAddrM, pSearchAddrL });
        }

        public virtual void scan()
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_SCAN_DALI_BUS, null);
        }

        /// <summary>
        /// A count above Def.NUM_MAX_CONNECTED_ECGS sends nothing and gives no signal to the
        /// caller.
        /// </summary>
        public virtual void addressDevices(byte pNum = 0)
        {
            if (pNum <= Def.NUM_MAX_CONNECTED_ECGS)
            {
                sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_ADDRESS_DEVICES, new byte[]{ pNum});
            }
        }

        /// <summary>
        /// Returns 0 when there is no answer, so an early poll and a failed one look the same.
        /// </summary>
        public virtual byte getScanProgressInPercent()
        {
            byte scan_progress_in_percent = 0x00;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_GET_SCAN_PROCESS_IN_PERCENT, null);

            if (null != answer && answer.Length > 0)
            {
                scan_progress_in_percent = answer[0];
            }

            return scan_progress_in_percent;
        }

        /// <summary>
        /// Checks against TRUE, which is 0xFF; any other first byte, or no answer, reads as not
        /// running.
        /// </summary>
        public virtual bool isDuplicateAddressDetectionRunning()
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_IS_DUPLICATE_ADDRESS_DETECTION_RUNNING, null);
            
            if (null != answer && answer.Length > 0)
            {
                success = (byte)ECommandAnswer.TRUE == answer[0];
            }

            return success;
        }

        public virtual bool isAddressingRunning()
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_ADDRESSING_IS_RUNNING, null);

            if (null != answer && answer.Length > 0)
            {
                success = (byte)ECommandAnswer.TRUE == answer[0];
            }

            return success;
        }

        public virtual bool duplicateAddressFound()
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DUPLICATE_ADDRESS_FOUND, null);

            if (null != answer && answer.Length > 0)
            {
                success = (byte)ECommandAnswer.TRUE == answer[0];
            }

            return success;
        }

        public virtual bool isAddressResolvingRunning()
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_IS_ADDRESS_RESOLVING_RUNNING, null);

            if (null != answer && answer.Length > 0)
            {
                success = (byte)ECommandAnswer.TRUE == answer[0];
            }

            return success;
        }

        public virtual void resolveDuplicateAddresses()
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_RESOLVE_DUPLICATE_ADDRESSES, null);
        }

        /// <summary>
        /// Builds a seven-byte payload: the address followed by GTIN bytes 0 to 5. It is sent only
        /// after pGtin passes the null and length check.
        /// </summary>
        public virtual bool addDevice(byte pAddress, byte[] pGtin)
        {
            bool success = false;

            if (null != pGtin && Def.GTIN_LENGTH_IN_BYTES == pGtin.Length)
            {
                byte[] value_array = new byte[]{pAddress, pGtin[0], pGtin[1],  pGtin[2],  pGtin[3],  pGtin[4], pGtin[5]};

                byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_ADD_DEVICE, value_array);

                if (null != answer && answer.Length > 0)
                {
                    success = ((byte)ECommandAnswer.TRUE == answer[0]);
                }
            }
            return success;
        }

        public virtual bool removeDevice(byte pAddress)
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_REMOVE_DEVICE, new byte[]{pAddress});

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE == answer[0]);
            }

            return success;
        }

        /// <summary>
        /// Without an argument the address byte is 0xFF; success needs a first answer byte of 0xFF.
        /// </summary>
        public virtual bool eraseShortAddress(byte pAddress = 0xFF)
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_ERASE_SHORT_ADDRESS, new byte[] { pAddress});

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE == answer[0]);
            }

            return success;
        }

        /// <summary>
        /// Sends command id 0x0000 with the address byte and reads success the same way as the
        /// other TRUE checks.
        /// </summary>
        public virtual bool daliOff(byte pAddress = 0xFF)
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_DALI_OFF, new byte[]{pAddress});

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE == answer[0]);
            }

            return success;
        }

        /// <summary>
        /// Sends the address byte, 0xFF by default, under CMD_EXELIQO_HED_START and returns true
        /// only for a first answer byte of 0xFF.
        /// </summary>
        public virtual bool hedCmdStart(byte pAddress = 0xFF)
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_HED_START, new byte[]{pAddress});

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE == answer[0]);
            }

            return success;
        }

        public virtual bool hedCmdReset(byte pAddress = 0xFF)
        {
            bool success = false;

            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_HED_RESET, new byte[] { pAddress });

            if (null != answer && answer.Length > 0)
            {
                success = ((byte)ECommandAnswer.TRUE == answer[0]);
            }

            return success;
        }

        /// <summary>
        /// Fire and forget: nothing confirms that the device list was cleared.
        /// </summary>
        public virtual void clearDevices()
        {
            sendCommandIgnoreAnswer(EExeliqoCommands.CMD_EXELIQO_CLEAR_DEVICES, null);
        }

        /// <summary>
        /// Returns the first answer byte as the count, or 0 when there is no answer.
        /// </summary>
        public virtual byte getNumConnectedDevices()
        {
            byte num_connected_devices = 0x00;
            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_GET_NUM_CONNECTED_DEVICES, null);

            if (null != answer && answer.Length > 0)
            {
                num_connected_devices = answer[0];
            }


            return num_connected_devices;
        }

        /// <summary>
        /// Returns the first answer byte unchanged, so any value up to 255 passes through.
        /// </summary>
        public virtual byte getFirmwareUpdateProgressInPercent()
        {
            byte progress_in_percent = 0x00;
            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_PROGRESS_IN_PERCENT, null);

            if (null != answer && answer.Length > 0)
            {
                progress_in_percent = answer[0];
            }


            return progress_in_percent;
        }

        /// <summary>
        /// Builds the duration from up to four answer bytes, low byte first, and ignores the rest.
        /// For example, [0x10, 0x0E] gives 0x10 + 0x0E × 256 = 3600 seconds. A null or empty answer
        /// gives 0.
        /// </summary>
        public virtual uint getFirmwareUpdateRemainingDurationInSeconds()
        {
            uint remaining_duration_in_seconds = 0x00;
            byte[] answer = sendCommandReceiveAnswer(EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_REMAINING_DURATION_IN_SECONDS, null);

            if (null != answer)
            {
                for (int i = 0; i < answer.Length && i < 4; i++)
                {
                    // The shift happens on an int, and the cast to uint keeps the bit pattern, so
                    // a top byte of 0x80 or more still lands in bits 24 to 31.
                    remaining_duration_in_seconds |= (uint)(answer[i] << (8*i));

                }
            }

            return remaining_duration_in_seconds;
        }
    }
}
