/*
 * Drives a firmware update of devices over the command manager: execute obtains an access key,
 * executeUpdate unlocks the update memory bank, writes the image chunk by chunk as CRC32-protected
 * frames, and finishes with a commit frame. Each frame is first written into memory bank
 * FW_UPDATE_MEMORY_BANK and then started by writing the trigger value. Each device's answer byte
 * is then polled, and the frame is resent to that device until it reports OK or the update is
 * aborted. Key, watchdog, progress, abort and completion flags are static, so every instance
 * shares them, including one created inside another's update. Each constructor starts a background
 * thread that re-acquires access whenever the progress watchdog has not been fed for 30 seconds.
 * Subclasses change the protocol by overriding the constants, frame builders and steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.utilities;
using _exeliqo.lib.watchdog;
using _velrobex.lib.enums;
using _velrobex.lib.protocol;
using System.Timers;
using Selnorel.lib.firmware;
using Selnorel.lib.crc;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;


namespace _velrobex.lib.firmware_update_protocol
{
    abstract class Fup : ILogCapable
    {
        /// <summary>
        /// Access key from CommandManager.requestAccess, passed to every command; null means no
        /// access is held, which makes init request a new one.
        /// </summary>
        protected static string _key = null;
        /// <summary>
        /// Fed after every written frame; the key manager thread treats more than
        /// PROGRESS_TIMEOUT_IN_SECONDS without a feed as a stalled connection.
        /// </summary>
        protected static Watchdog _progressWatchdog = new Watchdog();
        private const uint PROGRESS_TIMEOUT_IN_SECONDS = 30;

        /// <summary>
        /// Loop condition of the key manager thread; cleared by deinit and by execute when it
        /// cannot start.
        /// </summary>
        private static bool _threadKeyManagerIsRunning = false;
        private static Thread _threadKeyManager = null;
        /// <summary>
        /// Estimated seconds left, recalculated by writeFirmware after each frame from the median
        /// frame duration.
        /// </summary>
        protected static uint _remainingDurationInSeconds = 0;
        /// <summary>
        /// Ranges from 0 to 100 during a normal update; execute sets it to 0xFF when the update
        /// fails with an exception.
        /// </summary>
        protected static byte _currentProgressInPercent = 0;
        /// <summary>
        /// Set by abort on any instance and cleared when execute starts; the write loops check it
        /// between frames and retries.
        /// </summary>
        protected static bool _aborted = false;
        private static int _numDevices = 0;
        /// <summary>
        /// Sum of per-frame write times in milliseconds, reported as the total duration at the end
        /// of writeFirmware.
        /// </summary>
        private static double _totalDuration = 0;
        /// <summary>
        /// Cleared by execute once access is granted; only a subclass sets it to true.
        /// </summary>
        protected static bool _fwUpdateComplete = false;

        #region FW-Update related values that are specfic for velrobex Slave ST_8_17 FW-Update-Protocol 
        /// <summary>
        /// Memory bank that receives command frames (written as DTR1) and that holds the trigger
        /// and answer bytes.
        /// </summary>
        protected virtual byte FW_UPDATE_MEMORY_BANK { get { return 0x0A; } }

        protected virtual byte FW_UPDATE_COMMAND_TRIGGER_MEMORY_MAP_OFFSET { get { return 0xF4; } }
        protected virtual byte FW_UPDATE_COMMAND_TRIGGER_VALUE { get { return 0x80; } }

        /// <summary>
        /// Only a first byte equal to the OK value counts as done; any other value, including NOK,
        /// or no answer at all makes writeVerifyFirmwareUpdateCommand retry.
        /// </summary>
        protected virtual byte FW_UPDATE_COMMAND_ANSWER_MEMORY_MAP_OFFSET { get { return 0xF6; } }
        protected virtual byte FW_UPDATE_COMMAND_ANSWER_OK_VALUE { get { return 0x80; } }
        protected virtual byte FW_UPDATE_COMMAND_ANSWER_NOK_VALUE { get { return 0x81; } }

        /// <summary>
        /// Public so another instance can read it; a write frame built without an explicit address
        /// starts here.
        /// </summary>
        public virtual uint FW_UPDATE_IMAGE_START_ADDRESS { get { return 0x08020000; } }
        /// <summary>
        /// Payload bytes per write frame; a shorter last chunk is padded with 0xFF up to this
        /// length.
        /// </summary>
        protected virtual uint FW_UPDATE_DATA_PACKAGE_LENGTH { get { return 0x80; } } // 128 Bytes

        protected virtual uint FLASH_PAGE_SIZE { get { return 0x800; } } // 2048 Bytes

        /// <summary>
        /// Command codes are stored little-endian in bytes 6 and 7 of each frame built by
        /// createFrame.
        /// </summary>
        protected virtual ushort FW_UPDATE_CMD_WRITEFLASH { get { return 0x0001; } }
        protected virtual ushort FW_UPDATE_CMD_ERASEFLASH { get { return 0x0003; } }
        protected virtual ushort FW_UPDATE_CMD_COMMITUPDATE { get { return 0x0007; } }
        #endregion


        #region Members
        protected Logger _logger = new MuteLogger();
        /// <summary>
        /// Bytes 3 to 5 form the memory bank unlock code, so the array needs at least 6 bytes; the
        /// constructor replaces this array with the caller's.
        /// </summary>
        protected byte[] _gtin = new byte[6];

        protected Firmware _firmware = null;

        protected ProgressEventHandler _progressEventHandler = null;

        /// <summary>
        /// Flash address for the next write frame; 0 means no image is in progress, so the next
        /// frame starts at FW_UPDATE_IMAGE_START_ADDRESS.
        /// </summary>
        protected uint _currentUpdateImageAddress = 0;
        #endregion
        #region Constructors / Destructors
        /// <summary>
        /// Each instance starts its own key manager thread and stores it in the shared static
        /// field, then starts the progress watchdog and clears the shared progress values.
        /// </summary>
        public Fup(byte[] pGtin)
        {
            _gtin = pGtin;

            _threadKeyManager = new Thread(thKeyManager);
            _threadKeyManagerIsRunning = true;
            _threadKeyManager.IsBackground = true;
            _threadKeyManager.Start();
            while (!_threadKeyManager.IsAlive)
            {
                Thread.Sleep(1);
            }

            _progressWatchdog.start();

            _currentProgressInPercent = 0;
            _remainingDurationInSeconds = 0;
        }
        #endregion

        /// <summary>
        /// Reads the static flag, so it reports the last update run by any instance.
        /// </summary>
        public bool FwUpdateCompleted
        {
            get
            {
                return _fwUpdateComplete;
            }
        }

        #region Public methods
        /// <summary>
        /// The logger is tagged with the caller name "fw_protocol" for the lines this update
        /// writes.
        /// </summary>
        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("fw_protocol");
        }

        public void assignProgressEventHandler(ProgressEventHandler pProgressEventHandler)
        {
            _progressEventHandler = pProgressEventHandler;
        }


        /// <summary>
        /// Receives the progress percentage after each frame, truncated to a byte.
        /// </summary>
        public delegate void ProgressEventHandler(byte pProgress);

        public static uint RemainingDurationInSeconds
        {
            get
            {
                return _remainingDurationInSeconds;
            }
        }

        public static byte CurrentProgress
        {
            get
            {
                return _currentProgressInPercent;
            }
        }
        #endregion

        /// <summary>
        /// Returns true when a key is already held, for example one re-acquired by the key manager
        /// thread; otherwise it asks the command manager for access and returns whether a key came
        /// back.
        /// </summary>
        private bool init()
        {
            bool result = false;

            if (_key != null)
            {
                result = true;
            }
            else
            {
                _key = CommandManager.requestAccess();
                if (_key != null)
                {
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Releases the key before clearing it, so the command manager gets back the key it handed
        /// out, and stops the key manager loop; this instance does not restart the thread.
        /// </summary>
        private void deinit()
        {
            _numDevices = 0;

            CommandManager.releaseAccess(_key);

            _threadKeyManagerIsRunning = false;

            _key = null;
        }

        /// <summary>
        /// This method runs in its own thread and keeps the access to the velrobex command manager assigned to this FW update object instance.
        /// If the progress watchdog is not fed for more than 30 seconds, the connection is closed, a log message is written
        /// and the access to the command manager is requested again.
        /// </summary>
        private void thKeyManager()
        {
            while (_threadKeyManagerIsRunning)
            {
                // Example: 30 s times 1000 gives a limit of 30,000 ms since the last feed.
                if ((_progressWatchdog.ElapsedMilliseconds) > (PROGRESS_TIMEOUT_IN_SECONDS * 1000))    // seconds * 1000 = milliseconds
                {
                    CommandManager.closeConnection();
                    _logger.log("key manager watchdog timed out", 0xE2, true);

                    // Clearing the key first forces init to request new access instead of
                    // returning true on the old key.
                    _key = null;

                    // wait until this object has got the access on the command manager.
                    while (!init())
                    {
                        Thread.Sleep(10);
                    }

                    // Restarts the timeout from the moment access is back.
                    _progressWatchdog.feed();
                }
                // The watchdog is checked about every 100 ms.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Writes the trigger to address 0xFF once, then checks the devices one after another. A
        /// device whose answer is not OK gets the unlock code, the frame and its own trigger again
        /// every 10 ms until it answers OK or the update is aborted, so the next device waits until
        /// then.
        /// </summary>
        protected void writeVerifyFirmwareUpdateCommand(ref List<Device> pDevices, byte[] pFrame)
        {
            CommandManager.writeMemoryLocation(0xFF, FW_UPDATE_MEMORY_BANK, FW_UPDATE_COMMAND_TRIGGER_MEMORY_MAP_OFFSET,
                                               FW_UPDATE_COMMAND_TRIGGER_VALUE, _key, DaliEdition.DALI_II);

            foreach (Device dev in pDevices)
            {
                while ((!_aborted) && (!firmwareUpdateCommandExecuted(dev.Address)))
                {
                    Thread.Sleep(10);
                    unlockFirmwareUpdateMemoryBank();
                    sendFirmwareUpdateImageData(FW_UPDATE_MEMORY_BANK, 0x00, pFrame);
                    CommandManager.writeMemoryLocation(dev.Address, FW_UPDATE_MEMORY_BANK, FW_UPDATE_COMMAND_TRIGGER_MEMORY_MAP_OFFSET,
                                                       FW_UPDATE_COMMAND_TRIGGER_VALUE, _key, DaliEdition.DALI_II);

                }
            }
        }

        /// <summary>
        /// The erase frame carries the page count; like every command, it is written into the bank
        /// first and then triggered and verified per device.
        /// </summary>
        protected void eraseFlashPages(ref List<Device> pDevices, uint pAddress, byte pNumPages)
        {
            byte[] frame = getEraseFlashCommandFrame(pNumPages, pAddress);
            sendFirmwareUpdateImageData(FW_UPDATE_MEMORY_BANK, 0x00, frame);

            writeVerifyFirmwareUpdateCommand(ref pDevices, frame);
        }

        /// <summary>
        /// A null or empty reply counts as not executed.
        /// </summary>
        private bool firmwareUpdateCommandExecuted(byte pAddress)
        {
            byte[] answer = CommandManager.readMemoryLocation(pAddress, FW_UPDATE_MEMORY_BANK, FW_UPDATE_COMMAND_ANSWER_MEMORY_MAP_OFFSET, 1, _key);

            bool result = ((answer != null) && (answer.Length > 0) && (answer[0] == FW_UPDATE_COMMAND_ANSWER_OK_VALUE));

            return result;
        }

        /// <summary>
        /// DTR0 selects the offset and DTR1 the bank; both are set before writing is enabled for
        /// address 0xFF, and each byte is then sent without waiting for a reply.
        /// </summary>
        protected virtual void sendFirmwareUpdateImageData(byte pDtr1, byte pDtr0, byte[] pValues)
        {
            CommandManager.dali_WriteDtr0(pDtr0, _key);
            CommandManager.dali_WriteDtr1(pDtr1, _key);
            CommandManager.dali_EnableWriteMemory(0xFF, _key);
            foreach (byte b in pValues)
            {
                CommandManager.dali_WriteMemoryLocationNoReply(b, _key);
            }
        }

        /// <summary>
        /// Takes up to FW_UPDATE_DATA_PACKAGE_LENGTH bytes from the front of firmware, shortens
        /// firmware through the ref parameter (to null when used up) and advances the address by
        /// the bytes copied. Example: a 300-byte image from 0x08020000 gives frames at 0x08020000
        /// and 0x08020080 with 128 bytes each, then one at 0x08020100 with 44 bytes plus 84 bytes
        /// of 0xFF; after the third, the address goes back to 0.
        /// </summary>
        protected virtual byte[] getWriteFlashCommandFrame(ref byte[] firmware, uint pAddress = 0)
        {
            // A nonzero pAddress starts a new sequence there; 0 continues from the stored address,
            // or from the image start when none is stored.
            if (pAddress != 0)
            {
                _currentUpdateImageAddress = pAddress;
            }
            else
            {
                if (_currentUpdateImageAddress == 0)
                {
                    _currentUpdateImageAddress = FW_UPDATE_IMAGE_START_ADDRESS;
                }
            }
            byte[] frame = null;
            uint copyLength = (uint)firmware.Length;
            uint startAddress = 0;

            frame = new byte[FW_UPDATE_DATA_PACKAGE_LENGTH];

            /*
             * Falls im FW-Block weniger als 128 Bytes enthalten sind, erweitere den FW-Block auf 128 Bytes mit 0xff
             * Sonst muss das Array nicht erweitert werden, da dann "FW_UPDATE_DATA_PACKAGE_LENGTH" Bytes in den Frame kopiert werden.
             */
            if (FW_UPDATE_DATA_PACKAGE_LENGTH > copyLength)
            {
                for (uint fillIndex = copyLength; fillIndex < FW_UPDATE_DATA_PACKAGE_LENGTH; fillIndex++)
                {
                    frame[fillIndex] = 0xFF;
                }
            }
            else
            {
                copyLength = FW_UPDATE_DATA_PACKAGE_LENGTH;
            }

            /*
             * Verwende den aufnahmemerkers "_currentFwUpdateImageStartAddress" um die richtige Startaddresse für das Frame zu bestimmen.
             */
            Array.Copy(firmware, 0, frame, 0, copyLength);
            // The frame uses the address before it is advanced below.
            startAddress = _currentUpdateImageAddress;

            /*
             * Erhöhe das Merkal für die Addresse    
             */
            _currentUpdateImageAddress = _currentUpdateImageAddress + copyLength;

            /*
             * Entferne das kopierte Fw-Image   
             */
            byte[] remainingFirmwareNow = new byte[firmware.Length - copyLength];
            if (remainingFirmwareNow.Length > 0)
            {
                Array.Copy(firmware, copyLength, remainingFirmwareNow, 0, remainingFirmwareNow.Length);
                firmware = remainingFirmwareNow;
            }
            else
            {
                // Resetting to 0 lets the next image start again at FW_UPDATE_IMAGE_START_ADDRESS
                // or at an explicit address.
                _currentUpdateImageAddress = 0;
                firmware = null;
            }

            return createFrame(FW_UPDATE_CMD_WRITEFLASH, frame, startAddress);
        }

        protected virtual byte[] getEraseFlashCommandFrame(byte numPagesToErase, uint pAddress)
        {
            // The single data byte is the number of pages to erase.
            return createFrame(FW_UPDATE_CMD_ERASEFLASH, new byte[] { numPagesToErase }, pAddress);
        }
        protected virtual byte[] getCommitUpdateCommandFrame(uint pAddress)
        {
            // The commit frame carries a single zero data byte.
            return createFrame(FW_UPDATE_CMD_COMMITUPDATE, new byte[1], pAddress);
        }

        /// <summary>
        /// Sets the start address directly, unlike the reset to 0 when an image is used up.
        /// </summary>
        protected void resetCurrentUpdateImageAddress()
        {
            _currentUpdateImageAddress = FW_UPDATE_IMAGE_START_ADDRESS;
        }

        /// <summary>
        /// Frame layout, all little-endian: bytes 0-3 hold a CRC32 over bytes 4 to the end, 4-5 the
        /// length, 6-7 the command, 8-11 the address, and data follows from byte 12. The length
        /// counts the 8 header bytes after the CRC plus the data. Example: 128 data bytes give
        /// length 136 (0x88, 0x00) and a 140-byte frame; an erase frame with one data byte gives
        /// length 9 and 13 bytes.
        /// </summary>
        protected virtual byte[] createFrame(ushort pCommand, byte[] pData, uint pStartAddress)
        {
            byte[] result = null;
            ushort length = 0;

            length = (ushort)(8 + pData.Length);

            result = new byte[4 + length];
            result[4] = (byte)(length & 0x00ff);
            result[5] = (byte)((length & 0xff00) >> 8);
            result[7] = (byte)((pCommand & 0xff00) >> 8);
            result[6] = (byte)(pCommand & 0x00ff);

            result[11] = (byte)(((pStartAddress & 0xFF000000) >> 24));
            result[10] = (byte)(((pStartAddress & 0x00FF0000) >> 16));
            result[9] = (byte)(((pStartAddress & 0x0000FF00) >> 8));
            result[8] = (byte)((pStartAddress & 0x000000FF));

            Array.Copy(pData, 0, result, 12, pData.Length);
            // The CRC field itself is excluded from the checksum input.
            byte[] dataForChecksumCalculation = new byte[result.Length - 4];
            Array.Copy(result, 4, dataForChecksumCalculation, 0, dataForChecksumCalculation.Length);
            uint checksum = Crc32.computeChecksum(dataForChecksumCalculation);

            result[3] = (byte)(((checksum & 0xFF000000) >> 24));
            result[2] = (byte)(((checksum & 0x00FF0000) >> 16));
            result[1] = (byte)(((checksum & 0x0000FF00) >> 8));
            result[0] = (byte)((checksum & 0x000000FF));

            return result;
        }

        /// <summary>
        /// Consumes the next chunk of pFirmware, writes its frame into the bank and waits until
        /// every device has executed it.
        /// </summary>
        protected virtual void writeFrame(ref List<Device> pDevices, ref byte[] pFirmware)
        {
            byte[] frame = getWriteFlashCommandFrame(ref pFirmware);

            /*
             * Schicke den Frame an das Slave
             */
            sendFirmwareUpdateImageData(FW_UPDATE_MEMORY_BANK, 0x00, frame);
            writeVerifyFirmwareUpdateCommand(ref pDevices, frame);
        }

        /// <summary>
        /// Takes effect at the next check in the write loops; a frame already being sent finishes
        /// sending first.
        /// </summary>
        public void abort()
        {
            _aborted = true;
        }

        /// <summary>
        /// Writes frames until the image is used up, the update is aborted or the device list is
        /// empty. Each frame is timed to update progress, the remaining-time estimate and the log,
        /// and the watchdog is fed so the key manager does not reconnect.
        /// </summary>
        protected void writeFirmware(ref List<Device> pDevices)
        {
            Queue<double> durationList = new Queue<double>();

            byte[] firmware = _firmware.getImageData();

            if ((firmware != null) && firmware.Length > 0)
            {
                float progress = 0;
                // Percent per frame; example: a 1280-byte image gives 128 * 100 / 1280 = 10.
                float progressDelta = (float)(((FW_UPDATE_DATA_PACKAGE_LENGTH * 100.0 / firmware.Length)));
                int seconds = 0;
                int minutes = 0;
                long duration = 0;
                Stopwatch sw = new Stopwatch();
                sw.Start();
                while (!_aborted && (firmware != null) && (firmware.Length > 0) && (pDevices.Count > 0))
                {
                    writeFrame(ref pDevices, ref firmware);

                    sw.Stop();
                    duration = sw.ElapsedMilliseconds;
                    sw.Restart();

                    _progressWatchdog.feed();

                    _totalDuration += (uint)duration;

                    progress += progressDelta;
                    /*
                     * Callback aufrufen falls vorhanden
                     */
                    if (_progressEventHandler != null)
                    {
                        _progressEventHandler((byte)progress);
                    }

                    // Once the image is used up or the sum reaches 100, progress is pinned at 100
                    // and the remaining time shown is 0.
                    if (progress < 100 && firmware != null)
                    {
                        /*
                         * Berechne die Übertragungszeit unter Verwendung des Medians - Median von bereits 20 Messungen
                         */
                        if (durationList.Count > 21)
                        {
                            // The queue is trimmed before adding, so it holds at most 22 samples.
                            durationList.Dequeue();
                        }
                        durationList.Enqueue(((double)duration / 1000.0));
                        double[] arrayOfMeasurements = durationList.ToArray();
                        // calcMedian takes the middle of the array as given, so the array must be
                        // sorted first.
                        Array.Sort(arrayOfMeasurements);
                        double medianDurationInSeconds = Utilities.calcMedian(arrayOfMeasurements);
                        // Frames left times the median frame time; example: progress 40, delta 10
                        // and a median of 0.5 s give 6 * 0.5 = 3 s.
                        double remainingDurationInSeconds = (float)((100.0 - progress) / progressDelta * medianDurationInSeconds);
                        _remainingDurationInSeconds = (uint)remainingDurationInSeconds;

                        seconds = (int)(remainingDurationInSeconds % 60);
                        minutes = (int)(remainingDurationInSeconds / 60);
                    }
                    else
                    {
                        progress = 100;
                        minutes = 0;
                        seconds = 0;
                    }

                    // This clamped value is what CurrentProgress reports.
                    _currentProgressInPercent = (byte)progress;
                    _logger.log("Firmware update... " + ((uint)progress).ToString() + "%", 0x236, true);
                    _logger.log("Time remaining... " + minutes.ToString() + "m " + seconds.ToString() + "s", 0x237, true);
                }
                sw.Stop();
                // Example: 125,000 ms gives 2 m 5 s.
                seconds = (int)((_totalDuration / 1000.0) % 60);
                minutes = (int)((_totalDuration / 1000.0) / 60);
                _logger.log("Total duration: " + minutes.ToString() + "m " + seconds.ToString() + "s", 0x23C, true);
            }
        }

        protected virtual void unlockFirmwareUpdateMemoryBank()
        {
            // Builds a 24-bit code from GTIN bytes 3, 4 and 5, highest first; example: 0x12, 0x34
            // and 0x56 give 0x123456.
            uint unlockCode = ((uint)_gtin[3]) << 16 | ((uint)_gtin[4]) << 8 | ((uint)_gtin[5]);

            CommandManager.sendMemoryBankUnlockKey(unlockCode, _key);
        }

        public int getNumDevices()
        {
            return _numDevices;
        }

        /// <summary>
        /// Runs the whole update on the caller's thread; on an exception it releases access, sets
        /// progress to 0xFF and logs the message instead of rethrowing.
        /// </summary>
        public void execute(List<Device> pDevices)
        {
            try
            {
                // Only stops the key-manager thread when the device list is null or access cannot
                // be obtained. The complete flag is cleared only after init succeeds.
                if ((pDevices != null) && (init()))
                {
                    _fwUpdateComplete = false;

                    _numDevices = pDevices.Count;
                    _aborted = false;
                    executeUpdate(ref pDevices);
                    // Releases access and stops the key manager thread after the update returns.
                    deinit();
                }
                else
                {
                    _threadKeyManagerIsRunning = false;
                }
            }
            catch (Exception e)
            {
                deinit();
                _currentProgressInPercent = 0xFF;
                _logger.log(e.Message, 0x26C, true);
            }
        }

        /// <summary>
        /// Default order: unlock, reset the start address, write all frames, then send a commit
        /// frame for the image start address, verified per device like every other frame.
        /// </summary>
        protected virtual void executeUpdate(ref List<Device> pDevices)
        {
            unlockFirmwareUpdateMemoryBank();
            resetCurrentUpdateImageAddress();
            writeFirmware(ref pDevices);
            byte[] frame = getCommitUpdateCommandFrame(FW_UPDATE_IMAGE_START_ADDRESS);
            sendFirmwareUpdateImageData(FW_UPDATE_MEMORY_BANK, 0x00, frame);
            writeVerifyFirmwareUpdateCommand(ref pDevices, frame);
        }
    }
}
