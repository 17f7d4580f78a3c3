/*
 * Updates devices through the HED command set instead of triggered memory bank frames.
 * executeUpdate checks the image length, prepares each device with DALI memory writes, sends the
 * start command and selects program memory. It then stores a CRC16 in the last two image bytes and
 * reuses the base writeFirmware loop, which calls the overridden writeFrame for every 128-byte
 * block. writeFrame broadcasts the block index and the data, then asks each device to save the
 * block with the byte sum as checksum, resending the block to a device until its save succeeds.
 * Per-device send failures are kept in _validationError by device address, and the block index
 * counts frames; executeUpdate resets both, and the devices are reset at the end.
 */
using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.utilities;
using System;
using System.Collections.Generic;
using Selnorel.lib.crc;
using Selnorel.lib.firmware;

namespace _velrobex.lib.firmware_update_protocol
{
    class Fup_HEDXX1 : Fup
    {
        /// <summary>
        /// Same 128 bytes as the base; executeUpdate rejects images whose length is not a multiple
        /// of it.
        /// </summary>
        protected override uint FW_UPDATE_DATA_PACKAGE_LENGTH
        {
            get
            {
                return 128;
            }
        }

        /// <summary>
        /// Index of the block being sent; it is incremented after each block is saved on all
        /// devices and, as a byte, wraps from 255 to 0.
        /// </summary>
        private byte _blockIndex = 0x00;

        /// <summary>
        /// Indexed by device address; true means the device failed a byte of the current block and
        /// needs the block again.
        /// </summary>
        private bool[] _validationError = new bool[CommandManager.HED_NUM_MAX_DEVICES];

        public Fup_HEDXX1(byte[] pGtin, byte[] pImageData)
            :base(pGtin)
        {
            _firmware = new HEDXX1Firmware(pImageData);
        }

        protected override void executeUpdate(ref List<Device> pDevices)
        {
            _blockIndex = 0x00;

            for(int i = 0; i < _validationError.Length; ++i)
            {
                _validationError[i] = false;
            }

            // Example: 1000 bytes leave 1000 % 128 = 104, so the update throws and execute logs it
            // with progress 0xFF.
            if (_firmware.getImageData().Length % FW_UPDATE_DATA_PACKAGE_LENGTH != 0)
            {
                throw new Exception("Invalid FW image length!");
            }

            enableFirmwareUpdate(pDevices);
            System.Threading.Thread.Sleep(2000);

            // Start update mode
            CommandManager.hed_sendStartCommand(CommandManager.HED_BROADCAST_ADDRESS, _key);
            System.Threading.Thread.Sleep(500);
            // Throws when any device fails to select program memory within 10 attempts spaced 10
            // ms apart.
            selectProgramMemory(ref pDevices);

            // The CRC16 covers every byte except the last two, which then receive it high byte
            // first; example: a 1024-byte image gets its checksum at offsets 1022 and 1023.
            int imageSize = _firmware.getImageData().Length;
            byte[] data = new byte[imageSize - 2];
            Array.Copy(_firmware.getImageData(), 0, data, 0, data.Length);
            ushort checksum = Crc16.computeChecksum(data);

            // Write checksum
            _firmware.writeByte(imageSize - 2, (byte) ((checksum & 0xFF00) >> 8));
            _firmware.writeByte(imageSize - 1, (byte) (checksum & 0x00FF));

            System.Threading.Thread.Sleep(500);
            // Fed so the key manager's 30-second limit counts from the start of the data transfer.
            _progressWatchdog.feed();
            writeFirmware(ref pDevices);

            System.Threading.Thread.Sleep(1000);
            // After a 1 s pause, the reset command goes to every device.
            sendResetCommand(pDevices);
        }

        /// <summary>
        /// Takes the next block through getFrame, shortening pFirmware, sends it byte by byte to
        /// pAddress and returns the block so the caller can form its save checksum.
        /// </summary>
        private byte[] sendFirmwareBytes(List<Device> pDevices, ref byte[] pFirmware, byte pAddress)
        {
            byte[] data = getFrame(ref pFirmware);
            _logger.log("Sending frame... (Address: " + pAddress + ")", ConsoleColor.Magenta, true);
            foreach (byte b in data)
            {
                // On broadcast, only 0x00 bytes are sent to each device individually with an
                // acknowledge; a device's first failure flags it, and the remaining devices still
                // get this byte.
                if ((pAddress == CommandManager.HED_BROADCAST_ADDRESS) && (b == 0x00) && pDevices != null)
                {
                    // For HED-devices, the 1st image data byte of data[1] needs an acknowledge for every device
                    foreach (Device dev in pDevices)
                    {
                        // Addresses at or above HED_NUM_MAX_DEVICES and devices already flagged
                        // are skipped for this byte.
                        if ((dev.Address < CommandManager.HED_NUM_MAX_DEVICES) && !_validationError[dev.Address])
                        {
                            if (!CommandManager.hed_sendFirmwareByte(dev.Address, b, _key))
                            {
                                _validationError[dev.Address] = true;
                                // A failed device does not feed the watchdog.
                                continue;
                            }

                            _progressWatchdog.feed();
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                    // Non-zero broadcast bytes go out once, without per-device checking.
                    if (pAddress == CommandManager.HED_BROADCAST_ADDRESS)
                    {
                        // For one device, no acknowledge is needed
                        CommandManager.hed_sendFirmwareByte(pAddress, b, _key);
                    }
                    else if (pAddress < CommandManager.HED_NUM_MAX_DEVICES)
                    {
                        // A failed byte for one device flags it and stops the rest of the block,
                        // so writeFrame sends it again.
                        if(!CommandManager.hed_sendFirmwareByte(pAddress, b, _key))
                        {
                            _validationError[pAddress] = true;
                            break;
                        }

                        if (b == 0x00)
                        {
                            _progressWatchdog.feed();
                        }
                    }
                    else
                    {
                        // An out-of-range single address gets nothing.
                        break;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Broadcasts the block index and the block. Then, for each device in range, it repeats a
        /// retry step until the device has no flagged failure and accepts the save command with the
        /// byte sum. The step clears the flag, resends the block index (repeating the start command
        /// until the index is accepted) and resends the same block to that device alone.
        /// </summary>
        protected override void writeFrame(ref List<Device> pDevices, ref byte[] pFirmware)
        {
            sendBlockIndex(CommandManager.HED_BROADCAST_ADDRESS, _blockIndex);

            byte[] frame = sendFirmwareBytes(pDevices, ref pFirmware, CommandManager.HED_BROADCAST_ADDRESS);

            _progressWatchdog.feed();

            // Example: a block of 128 bytes of 0xFF sums to 128 * 255 = 32640.
            long sum = Utilities.calcByteArraySum(frame);

            // Send frame to all valid devices
            foreach (Device dev in pDevices)
            {
                if (dev.Address < CommandManager.HED_NUM_MAX_DEVICES)
                {
                    while (_validationError[dev.Address] || !CommandManager.hed_sendSaveCommand(sum, dev.Address, _key))
                    {
                        _validationError[dev.Address] = false;
                        
                        while ( !sendBlockIndex(dev.Address, _blockIndex) )
                        {
                            while(!CommandManager.hed_sendStartCommand(dev.Address, _key))
                            {
                                System.Threading.Thread.Sleep(1);
                            }

                            System.Threading.Thread.Sleep(1);
                        }

                        // The block is exactly 128 bytes, so getFrame hands back the same array
                        // and frame keeps the same data for the next attempt.
                        frame = sendFirmwareBytes(new List<Device>(){ dev }, ref frame, dev.Address);
                    }
                }
                else
                {
                }

                _progressWatchdog.feed();
            }

            // Advanced only after every device in range has saved the block.
            _blockIndex++;
        }

        private bool sendBlockIndex(byte pAddress, byte pBlockIndex)
        {
            return CommandManager.hed_sendBlockIndex(pAddress, pBlockIndex, _key);
        }

        /// <summary>
        /// A remainder of exactly one block is returned as is, and pFirmware is set to null;
        /// otherwise up to 128 bytes are copied, padded with 0xFF, and pFirmware is shortened.
        /// Example: 384 bytes give two copied blocks, then the last block as the same array.
        /// </summary>
        private byte[] getFrame(ref byte[] pFirmware)
        {
            byte[] data = null;

            if (pFirmware.Length == FW_UPDATE_DATA_PACKAGE_LENGTH)
            {
                data = pFirmware;
                pFirmware = null;
            }
            else
            {
                uint remainFirmwareLength = (uint)pFirmware.Length;
                uint readFirmwareLength = 0;

                data = new byte[FW_UPDATE_DATA_PACKAGE_LENGTH];

                if (FW_UPDATE_DATA_PACKAGE_LENGTH <= remainFirmwareLength)
                {
                    readFirmwareLength = FW_UPDATE_DATA_PACKAGE_LENGTH;
                }
                else
                {
                    readFirmwareLength = remainFirmwareLength;

                    // Fill up rest of frame with 0xFF
                    for (uint i = readFirmwareLength; i < FW_UPDATE_DATA_PACKAGE_LENGTH; ++i)
                    {
                        data[i] = 0xFF;
                    }
                }

                Array.Copy(pFirmware, 0, data, 0, readFirmwareLength);

                byte[] remainFirmware = new byte[pFirmware.Length - readFirmwareLength];

                if (remainFirmware.Length != 0)
                {
                    Array.Copy(pFirmware, readFirmwareLength, remainFirmware, 0, remainFirmware.Length);
                    pFirmware = remainFirmware;
                }
                else
                {
                    pFirmware = null;
                }
            }

            return data;
        }

        /// <summary>
        /// Five rounds over all devices; the return value of each reset command is not checked.
        /// </summary>
        private void sendResetCommand(List<Device> pDevices)
        {
            for (int i = 0; i < 5; ++i)
            {
                foreach (Device dev in pDevices)
                {
                    CommandManager.hed_sendResetCommand(dev.Address, _key);
                }
            }
        }

        private void selectProgramMemory(ref List<Device> pDevices)
        {
            foreach (Device dev in pDevices)
            {
                uint cnt = 0;
                bool selected = false;

                do
                {
                    System.Threading.Thread.Sleep(10);
                    selected = CommandManager.hed_selectProgramMemory(dev.Address, _key);
                    cnt++;
                }
                while (!selected && cnt < 10);

                if (!selected)
                {
                    throw new Exception("Error select HED PROGRAM MEMORY command!");
                }
            }
        }

        /// <summary>
        /// Unlock, then the short address store, then the reset write, in this order.
        /// </summary>
        private void enableFirmwareUpdate(List<Device> pDevices)
        {
            unlockFirmwareUpdateMemoryBank();
            storeShortAddress(pDevices);
            resetDevices(pDevices);
        }

        protected override void unlockFirmwareUpdateMemoryBank()
        {
            // A fixed code; unlike the base class, this variant does not use the GTIN here.
            uint unlockKey = 0x474142;

            CommandManager.sendMemoryBankUnlockKey(unlockKey, _key);
        }
        
        /// <summary>
        /// Selects bank 0x5B, offset 0xF0 once via DTR1 and DTR0, then for each device enables
        /// writing and writes 0xFF followed by the device's own address.
        /// </summary>
        private void storeShortAddress(List<Device> pDevices)
        {
            CommandManager.dali_WriteDtr1(0x5B, _key);
            CommandManager.dali_WriteDtr0(0xF0, _key);

            foreach (Device dev in pDevices)
            {
                CommandManager.dali_EnableWriteMemory(dev.Address, _key);
                CommandManager.dali_WriteMemoryLocation(0xFF, _key);
                CommandManager.dali_WriteMemoryLocation(dev.Address, _key);
            }
        }

        /// <summary>
        /// Selects bank 0x49, offset 0xD1 once and writes 0x00 there for each device.
        /// </summary>
        private void resetDevices(List<Device> pDevices)
        {
            // New Reset Command
            CommandManager.dali_WriteDtr1(0x49, _key);
            CommandManager.dali_WriteDtr0(0xD1, _key);

            foreach (Device dev in pDevices)
            {
                CommandManager.dali_EnableWriteMemory(dev.Address, _key);
                CommandManager.dali_WriteMemoryLocation(0x00, _key);
            }
        }
    }
}
