/*
 * Keeps the list of DALI control gear found on the bus and runs long bus operations on background
 * threads. These are: scanning short addresses 0–63, addressing gear by a binary search over
 * 24-bit random addresses, detecting and resolving duplicate short addresses, and starting
 * firmware updates by GTIN. All state except the debug flag is static, so every instance shares
 * one device list, one set of progress values and one firmware protocol. Starters return at once,
 * and callers poll the Running flags, the progress values and FwUpdateCompleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Selnorel.lib.file_reader;
using Selnorel.lib.protocol;
using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.firmware_update_protocol;
using _velrobex.lib.firmware_update_protocol_factory;
using Selnorel.lib.logger;
using System.Linq;
using System.IO;

namespace Selnorel.lib.device_manager
{
    class DeviceManager
    {
        /// <summary>
        /// Maximum number of programming rounds per found device; the loop also stops as soon as a
        /// round is marked verified.
        /// </summary>
        private const byte NUM_MAX_TRIES_PROGRAM_SHORT_ADDRESS = 3;

        /// <summary>
        /// Shared by every instance and by the worker threads. Scans use it to skip known
        /// addresses, addressing uses it to find free ones, and firmware updates use it to select
        /// devices by GTIN.
        /// </summary>
        static List<Device> _devices = new List<Device>();
        static Thread _addressDevicesThread = null;
        static Thread _scanDevicesThread = null;
        static Thread _resolveDuplicateAddressesThread = null;

        static Logger _logger = new MuteLogger();

        static byte _scanProgressInPercent = 0;
        static byte _fwUpdateProgressInPercent = 0;

        static bool _duplicatesFound = false;

        static bool _addressingRunning = false;
        static bool _resolvingRunning = false;
        static bool _duplicateAddressDetectionRunning = false;

        /// <summary>
        /// Current midpoint of the random-address search, exposed through getCompareAddress while
        /// addressing runs.
        /// </summary>
        static uint _compareAddress = 0;

        /// <summary>
        /// Protocol of the latest firmware update; stays null until an update with matching devices
        /// has been started.
        /// </summary>
        static Fup _protocol = null;

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("dev_mng");
        }

        /// <summary>
        /// Progress callback for the firmware protocol. Values above 100 are clamped, so 130 is
        /// stored as 100.
        /// </summary>
        private void setFirmwareUpdateProgress(byte pProgress)
        {
            if (pProgress > 100)
            {
                _fwUpdateProgressInPercent = 100;
            }
            else
            {
                _fwUpdateProgressInPercent = pProgress;
            }
        }

        public DeviceManager()
        {

        }

        public bool DuplicatesFound
        {
            get
            {
                return _duplicatesFound;
            }
        }

        public byte scanProgressInPercent
        {
            get
            {
                return _scanProgressInPercent;
            }
        }

        public bool AddressingRunning
        {
            get
            {
                return _addressingRunning;
            }
        }

        public bool ResolvingRunning
        {
            get
            {
                return _resolvingRunning;
            }
        }

        public bool DuplicateAddressDetectionRunning
        {
            get
            {
                return _duplicateAddressDetectionRunning;
            }
        }

        /// <summary>
        /// True when no update has been started; otherwise it is whatever the current protocol
        /// reports.
        /// </summary>
        public bool FwUpdateCompleted
        {
            get
            {
                bool completed = true;
                if (_protocol != null)
                {
                    completed = _protocol.FwUpdateCompleted;
                }
                return completed;
            }
        }

        public byte FwUpdateProgressInPercent
        {
            get
            {
                return _fwUpdateProgressInPercent;
            }
        }

        public double FwUpdateRemainingDurationInSeconds
        {
            get
            {
                return Fup.RemainingDurationInSeconds;
            }
        }

        /// <summary>
        /// The setter replaces the shared list for all instances, and worker threads use the new
        /// list on their next access.
        /// </summary>
        public List<Device> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                _devices = value;
            }
        }

        public void clearDevices()
        {
            _devices.Clear();
        }

        /// <summary>
        /// Returns the addresses in list order; an empty list gives an empty array.
        /// </summary>
        public byte[] getDeviceAddresses()
        {
            int deviceCount = _devices.Count;
            byte[] addresses = new byte[deviceCount];
            for (int i = 0; i < deviceCount; ++i)
            {
                addresses[i] = _devices[i].Address;
            } // for devices
            return addresses;
        }

        /// <summary>
        /// True only when pGtin has exactly six bytes and every stored device's GTIN equals it byte
        /// by byte. An empty device list with a six-byte GTIN gives true; a GTIN of any other
        /// length gives false.
        /// </summary>
        public bool verifyDevicesByGtin(byte[] pGtin)
        {
            bool result = true;
            if (pGtin != null && pGtin.Length == 6)
            {
                foreach (Device dev in _devices)
                {
                    if (!dev.Gtin.SequenceEqual(pGtin)) // this does a value-compare
                    {
                        result = false;
                        break;
                    }
                    else
                    { }
                } // for devices
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Starts thScan and returns without waiting for it to finish. With pClearDeviceList set to
        /// false, known addresses stay in the list and the scan skips them. No running flag is set.
        /// Progress reaches 100 only when address 63 is actually probed.
        /// </summary>
        public void scan(bool pClearDeviceList = true)
        {
            if (pClearDeviceList)
            {
                _devices.Clear();
            }
            else
            {
            }

            _scanProgressInPercent = 0;
            try
            {
                _scanDevicesThread = new Thread(thScan);
                _scanDevicesThread.IsBackground = true;
                _scanDevicesThread.Start();
                while (!_scanDevicesThread.IsAlive && (_scanDevicesThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception exc)
            {
                _logger.log(exc.Message);
            }
        }

        /// <summary>
        /// Sets the running flag before the worker starts. The worker clears it when done, and the
        /// catch clears it if the thread cannot be started.
        /// </summary>
        public void detectDuplicates()
        {
            try
            {
                _duplicateAddressDetectionRunning = true;
                Thread dupDet = new Thread(thDetectDuplicateShortAddresses);
                dupDet.IsBackground = true;
                dupDet.Start();
                while (!dupDet.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception exc)
            {
                _duplicateAddressDetectionRunning = false;
                _logger.log(exc.Message);
            }
        }

        /// <summary>
        /// Resolving reports through the scan progress value, so that value is reset to 0 here.
        /// </summary>
        public void resolve()
        {
            try
            {
                _resolvingRunning = true;
                _scanProgressInPercent = 0;
                _resolveDuplicateAddressesThread = new Thread(thResolveDuplicateShortAddresses);
                _resolveDuplicateAddressesThread.IsBackground = true;
                _resolveDuplicateAddressesThread.Start();
                while (!_resolveDuplicateAddressesThread.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception exc)
            {
                _resolvingRunning = false;
                _logger.log(exc.Message);
            }
        }

        /// <summary>
        /// pNum limits how many gear this run addresses; 0 means no limit. AddressingRunning is
        /// cleared by the worker's finally block, or here if the thread cannot be started.
        /// </summary>
        public void address(byte pNum = 0)
        {
            try
            {
                _addressingRunning = true;
                _addressDevicesThread = new Thread(() => thSearch(pNum));
                _addressDevicesThread.IsBackground = true;
                _addressDevicesThread.Start();
                while (!_addressDevicesThread.IsAlive && (_addressDevicesThread.ThreadState & System.Threading.ThreadState.Unstarted) != 0)
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception exc)
            {
                _addressingRunning = false;
                _logger.log(exc.Message);
            }
        }

        /// <summary>
        /// Sends a query to every short address not yet in the list. A valid frame whose DALI
        /// answer byte is 0xFF stores the device, which also reads its GTIN. If no access key is
        /// granted, nothing is probed and progress stays 0.
        /// </summary>
        private void thScan()
        {
            string key = CommandManager.requestAccess();
            if (key != null)
            {
                byte[] resp = null;
                for (byte ba = 0; ba < 64; ++ba) // search for all short addresses (64 devices per DALI line)
                {
                    if (!deviceExistsInList(ba))
                    {
                        resp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_QUERY_CONTROL_GEAR, ba, 0xFF, key);
                        if (FrameManager.frameIsValid(resp) && FrameManager.getDaliAnswerByte(resp) == 0xFF)
                        {
                            storeDevice(ba, key);
                        }
                        else
                        {

                        }
                        // Integer progress over the range 0..63. Address 31 gives 100*31/63 = 49,
                        // and address 63 gives 100. Addresses that are skipped leave the value
                        // unchanged.
                        _scanProgressInPercent = (byte)(100 * ba / 63);
                        _logger.log("Scanning... " + _scanProgressInPercent.ToString() + "%");
                        Thread.Sleep(1);
                    }
                    else
                    {

                    }
                }
                CommandManager.releaseAccess(key);
            }
            else
            {
            }
        }

        /// <summary>
        /// Retries every 10 ms until it gets the access key. Then it reads 12 memory locations from
        /// each listed device and stops at the first device whose reads fail, which marks
        /// duplicates as found. The device list is not changed.
        /// </summary>
        private void thDetectDuplicateShortAddresses()
        {
            _duplicatesFound = false;
            string key = null;
            do
            {
                key = CommandManager.requestAccess();
                Thread.Sleep(10);
            }
            while (key == null);

            for (int i = 0; i < _devices.Count; ++i)
            {
                byte deviceShortAddress = _devices[i].Address;

                // 0 and 3 are passed as DTR1 and DTR0 for the bank selection, followed by 12
                // reads.
                if (!memoryBankIsReadableWithoutFramingError(deviceShortAddress, 0, 3, 12, key))
                {
                    _duplicatesFound = true;
                    break;
                }
            }

            CommandManager.releaseAccess(key);
            _duplicateAddressDetectionRunning = false;
        }

        /// <summary>
        /// Runs the same check as detection, but each failing device is removed from the list and
        /// its short address erased, and the loop continues with the remaining devices.
        /// </summary>
        private void thResolveDuplicateShortAddresses()
        {
            _duplicatesFound = false;
            string key = null;
            do
            {
                key = CommandManager.requestAccess();
                Thread.Sleep(10);
            }
            while (key == null);

            for (int i = 0; i < _devices.Count; ++i)
            {
                // Progress uses the current count, which shrinks as devices are removed. With 4
                // devices, index 0 gives 25%.
                _scanProgressInPercent = (byte)(100.0 * (float)(i + 1.0) / _devices.Count);

                byte deviceShortAddress = _devices[i].Address;

                if (!memoryBankIsReadableWithoutFramingError(deviceShortAddress, 0, 3, 12, key))
                {
                    _devices.RemoveAt(i);
                    CommandManager.eraseShortAddress(deviceShortAddress, key); // don't release key
                    _duplicatesFound = true;
                    // RemoveAt shifts the next device into index i, so stepping back makes the
                    // loop check that device instead of skipping it.
                    --i;
                }
                else
                {

                }
            }

            CommandManager.releaseAccess(key);
            _resolvingRunning = false;
        }

        public uint getCompareAddress()
        {
            return _compareAddress;
        }

        #region addressing_process
        /// <summary>
        /// After broadcasting Initialise and Randomise, each round halves the range from
        /// startAddress to endAddress with a compare command. A yes answer moves endAddress down
        /// and a no answer moves startAddress up, so the search converges on the lowest answering
        /// random address. The loop ends when startAddress reaches 0x1000000 or pNum gear have been
        /// addressed.
        /// </summary>
        private void thSearch(byte pNum = 0)
        {
            string key = CommandManager.requestAccess();
            try
            {
                if (key != null)
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    uint startAddress = 0;
                    // Exclusive upper bound of the 24-bit search space. When startAddress reaches
                    // it, no gear answered anywhere above.
                    uint endAddress = 0x1000000;
                    _compareAddress = 0;

                    byte newShortAddress = 0;
                    byte[] resp = new byte[3];

                    CommandManager.dali_Initialise(0xFF, key);
                    CommandManager.dali_Randomise(key);
                    CommandManager.waitForEmptyCommandQueue(); // we observed problems specifically in this command sequence !?!?!

                    byte numDevicesAddressed = 0;

                    do
                    {
                        // When set, the candidate restarts at 3 each round; the free-address
                        // search below can still move it past addresses already in use.
                        if (DEBUG_WRITE_IDENTICAL_SHORT_ADDRESS)
                        {
                            newShortAddress = 3; 
                        }
                        else  { }

                        // In the first round the midpoint is (0 + 0x1000000) / 2 = 0x800000.
                        updateCompareAddress(ref _compareAddress, startAddress, endAddress, key);
                        _logger.log("Search address: " + _compareAddress);

                        do
                        {
                            // The compare is resent until a reply without a framing error arrives;
                            // only such a reply decides which half is kept.
                            resp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_COMPARE, 0xFF, 0xFF, key);
                        } while (FrameManager.framingErrorOccurred(resp));

                        // Byte 3 of the reply is the answer, and 0xFF counts as yes. Example: with
                        // start 0 and end 0x1000000, the compare address is 0x800000. A yes sets
                        // end to 0x800000; a no sets start to 0x800001.
                        if (resp[3] == 0xFF)
                        {
                            endAddress = _compareAddress;
                        }
                        else
                        {
                            // After the last gear is withdrawn, every round answers no until start
                            // reaches 0x1000000. For example, start 0xFFFFFF and end 0x1000000
                            // give compare 0xFFFFFF, and a no raises start to 0x1000000, which
                            // ends the loop.
                            startAddress = _compareAddress + 1;
                        }

                        // The bounds can cross only if answers contradict earlier ones. The throw
                        // goes to the catch below, which clears the device list and terminates
                        // addressing.
                        if(endAddress < startAddress)
                        {
                            throw new Exception("[exception] Hard fault during dali addressing process: end address < start address! Probably the addressing process has been disturbed by any other application creating traffic on the dali bus!");
                        }

                        // A device is found when the range has narrowed to a single address and
                        // that address still answers yes.
                        if ((resp[3] == 0xFF) && (startAddress == endAddress) && (startAddress < 0x1000000))
                        {
                            /* device found: */
                            _logger.log("----------------- Device found!");

                            /* get new short address: */
                            while (deviceExistsInList(newShortAddress))
                            {
                                // The candidate is not reset between devices, so addresses are
                                // assigned upward from the last one. If it passes 63, storeDevice
                                // throws and the catch ends the run.
                                ++newShortAddress;
                            }

                            /* program short address: */
                            byte numTries = 0;
                            bool verified = false;
                            do
                            {
                                _logger.log("----------------- Programming short address " + newShortAddress + "...");

                                // Waits for the queue to drain, then programs with the byte
                                // (address << 1) + 1. For example, address 5 gives 11 (0x0B).
                                CommandManager.waitForEmptyCommandQueue();

                                // program new address three times:
                                CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DALI_PROGRAM_SHORT_ADDRESS, 0, (byte)((newShortAddress << 1) + 1), key);
                                CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DALI_PROGRAM_SHORT_ADDRESS, 0, (byte)((newShortAddress << 1) + 1), key);
                                CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DALI_PROGRAM_SHORT_ADDRESS, 0, (byte)((newShortAddress << 1) + 1), key);

                                ++numTries;

                                verified = true;
                                if (verified)
                                {
                                    // Withdraw takes the found gear out of later compares.
                                    // endAddress is reset while startAddress stays, so the next
                                    // rounds search the range above the found address.
                                    CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DALI_WITHDRAW, 0xFF, 0xFF, key);
                                    _logger.log("----------------- Verified!");
                                    endAddress = 0x1000000;

                                    storeDevice(newShortAddress, key);
                                    ++numDevicesAddressed;
                                }
                                else
                                {
                                    _logger.log("----------------- NOT verified! Retry...");
                                }
                            }
                            while (!verified && numTries < NUM_MAX_TRIES_PROGRAM_SHORT_ADDRESS);
                        }
                        else
                        {
                        }

                        // With pNum set to 0 the loop has no count limit; with pNum set to 2, for
                        // example, it stops after the second stored device.
                        Thread.Sleep(1);
                    }
                    while (startAddress < 0x1000000 && ((numDevicesAddressed < pNum) || (pNum == 0)));

                    /* finish addressing process: */
                    CommandManager.dali_Terminate(key);

                    watch.Stop();
                    _logger.log("");
                    _logger.log("Time elapsed: " + watch.Elapsed);
                    CommandManager.releaseAccess(key);
                }
                else
                {
                }
            }
            catch (Exception)
            {
                // Any exception discards the whole device list, ends the addressing mode and
                // releases the key. The finally block clears AddressingRunning in every case,
                // including when no key was granted.
                _devices.Clear();
                CommandManager.dali_Terminate(key);
                CommandManager.releaseAccess(key);
            }
            finally
            {
                _addressingRunning = false;
            }
        }

        /// <summary>
        /// Broadcast query; this method and isSingleDeviceConnected differ only in checking the
        /// reply with answerReceived versus validAnswerReceived.
        /// </summary>
        public bool isAnyDeviceConnected(string pKey)
        {
            byte[] resp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_QUERY_CONTROL_GEAR, 0xFF, 0xFF, pKey);
            return FrameManager.answerReceived(resp);
        }

        public bool isSingleDeviceConnected(string pKey)
        {
            byte[] resp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_QUERY_CONTROL_GEAR, 0xFF, 0xFF, pKey);
            return FrameManager.validAnswerReceived(resp);
        }
        #endregion

        /// <summary>
        /// Linear lookup by short address; scans use it to skip known addresses, and addressing
        /// uses it to find free ones.
        /// </summary>
        private bool deviceExistsInList(byte pAddress)
        {
            Device dev = _devices.Find(x => x.Address == pAddress);
            return dev != null; 
        }

        /// <summary>
        /// Removes only the first device with the given address and returns false if there is none.
        /// </summary>
        public bool removeDevice(byte pAddress)
        {
            bool found = false;
            Device dev = _devices.Find(x => x.Address == pAddress);
            if (dev != null)
            {
                _devices.Remove(dev);
                found = true;
            }
            else { }
            return found;
        }

        /// <summary>
        /// Accepts only short addresses 0..63; 64 or more throws. There is no duplicate check, so
        /// the same address can be added twice.
        /// </summary>
        public void storeDevice(byte pAddress, byte[] pGtin)
        {
            if (pAddress < 64)
            {
                _devices.Add(new Device(pAddress, pGtin));
            }
            else
            {
                throw new Exception("[exception] Invalid dali device address (> 63)!");
            }
        }

        /// <summary>
        /// Reads the GTIN from the gear itself through readMemoryLocation(address, 0, 3, 6, key);
        /// the workers pass in the key they already hold.
        /// </summary>
        public void storeDevice(byte pAddress, string pKey = null)
        {
            if (pAddress < 64)
            {
                byte[] devGtin = CommandManager.readMemoryLocation(pAddress, 0, 3, 6, pKey);
                _devices.Add(new Device(pAddress, devGtin));
            }
            else
            {
                throw new Exception("[exception] Invalid dali device address (> 63)!");
            }
        }

        /// <summary>
        /// Sets the midpoint and sends it split into three bytes. For example, start 0x800001 and
        /// end 0x1000000 give 0x1800001 / 2 = 0xC00000, sent as 0xC0, 0x00, 0x00. The sum never
        /// exceeds 0x2000000, so the uint cannot overflow and each masked byte fits Convert.ToByte.
        /// </summary>
        private void updateCompareAddress(ref uint compareAddress, uint startAddress, uint endAddress, string pKey = null)
        {
            compareAddress = ((startAddress + endAddress) / 2);
            byte LSB = Convert.ToByte(compareAddress & 0x000000FF);
            byte byte2 = Convert.ToByte((compareAddress >> 8) & 0x000000FF);
            byte MSB = Convert.ToByte((compareAddress >> 16) & 0x000000FF);
            CommandManager.sendSearchAddress(MSB, byte2, LSB, false, pKey);
        }

        /// <summary>
        /// Returns false only when bank selection succeeded and one of the pLength reads gives no
        /// valid answer. An address of 64 or more, or a failed selection, returns true, so such
        /// devices are not counted as duplicates.
        /// </summary>
        private bool memoryBankIsReadableWithoutFramingError(byte pAddress, byte pDtr1, byte pDtr0, byte pLength, string pKey = null)
        {
            bool result = true;
            if (pAddress < 64)
            {
                bool selectMemoryBankSuccessful = CommandManager.selectMemoryBank(pAddress, pDtr1, pDtr0, pKey);
                if (selectMemoryBankSuccessful)
                {
                    byte[] resp = null;
                    for (byte i = 0; i < pLength;++i)
                    {
                        resp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_READ_MEMORY_LOCATION, pAddress, 0xFF, pKey);
                        if (!FrameManager.validAnswerReceived(resp))
                        {
                            result = false;
                            break;
                        }
                        else
                        { }
                        Thread.Sleep(1);
                    }
                }
                else
                { }
            }            
            else
            { }
            return result;
        }

        /// <summary>
        /// Returns the devices whose GTIN equals pGtin byte by byte. Devices without a GTIN are
        /// skipped, and a null pGtin or one that is not six bytes long gives an empty list.
        /// </summary>
        private List<Device> getDeviceListByGtin(byte[] pGtin)
        {
            List<Device> devices = new List<Device>();
            if (pGtin != null && pGtin.Length == 6)
            {
                foreach (Device dev in _devices)
                {
                    byte[] gtin = dev.Gtin;
                    if (gtin != null && gtin.SequenceEqual(pGtin))
                    {
                        devices.Add(dev);
                    }
                    else
                    { }
                }
            }
            else
            { }
            return devices;
        }

        /// <summary>
        /// Chooses the reader by file extension, ignoring case: .hex or .bin. Any other extension,
        /// including none, throws before anything is read.
        /// </summary>
        public void updateFirmware(byte[] pGtin, uint pProtocolId, string pPathToUpdateFile)
        {
            FileReader reader = null;
            string fileType = Path.GetExtension(pPathToUpdateFile);
            switch (fileType.ToLower())
            {
                case ".hex":
                    reader = new FileReader_Hex();
                    break;
                case ".bin":
                    reader = new FileReader_Bin();
                    break;
                default:
                    break;
            }

            if (reader != null)
            {
                reader.read(pPathToUpdateFile);
                byte[] file = reader.getFileContent();
                updateFirmware(pGtin, pProtocolId, file);
            }
            else
            {
                throw new Exception("Invalid FW image file extension! Allowed formats: .bin, .hex!");
            }
        }

        /// <summary>
        /// Returns 0 until a firmware update has been started.
        /// </summary>
        public int getNumDevicesBeingUpdated()
        {
            int numDevices = 0;
            if (_protocol != null)
            {
                numDevices = _protocol.getNumDevices();
            }
            return numDevices;
        }

        /// <summary>
        /// Selects devices by GTIN and, if any match, builds a protocol through the factory; an
        /// unknown protocol is only logged. Progress is reset to 0, then the update runs on a
        /// background thread and this method returns at once. With no matching devices nothing
        /// changes, including _protocol.
        /// </summary>
        public void updateFirmware(byte[] pGtin, uint pProtocolId, byte[] pFirmwareData)
        {
            List<Device> devices = getDeviceListByGtin(pGtin);
            _logger.log(devices.Count.ToString() + " device(s) found that will be updated!");

            if (devices.Count > 0)
            {
                FirmwareUpdateProtocolFactory protocolFactory = new FirmwareUpdateProtocolFactory();
                _protocol = protocolFactory.produceProtocol(pGtin, pProtocolId, pFirmwareData);

                if (!(_protocol is Fup_Unknown))
                {
                    _protocol.assignProgressEventHandler(setFirmwareUpdateProgress);
                    _protocol.assignLogger(_logger);
                    setFirmwareUpdateProgress(0);

                    Thread thFirmwareUpdate = new Thread(() => _protocol.execute(devices));
                    thFirmwareUpdate.IsBackground = true;
                    thFirmwareUpdate.Start();
                }
                else
                { 
                    _logger.log("No update protocol found to update the firmware!");
                }
            }
            else
            { }
        }

        /// <summary>
        /// Sets progress to 100 first, then asks the current protocol, if there is one, to abort.
        /// </summary>
        public void abortFirmwareUpdate()
        { 
            setFirmwareUpdateProgress(100);
            if (_protocol != null)
            {
                _protocol.abort();
            }
        }

        /// <summary>
        /// Unlike the rest of the state this is an instance field, read by thSearch on the instance
        /// that called address.
        /// </summary>
        public bool DEBUG_WRITE_IDENTICAL_SHORT_ADDRESS = false;
    }
}
