/*
 * Routes DALI, BAG and HED commands, built from registered command objects, through one queue that
 * a background thread drains, sending each frame over the shared communicator and waiting briefly
 * for its answer. A key-based lock lets one caller own the bus: callers call requestAccess, pass
 * the key to each command, then call releaseAccess, and commands without a valid key are dropped
 * while the lock is held. Methods that need a reply drain the queue, arm the one shared callback
 * handler, enqueue their frame and block until the callback fires or times out. A second
 * background thread reopens the communicator whenever it is down and queues a bus-power command
 * through a briefly broken lock. The higher-level methods chain these sends into DALI sequences
 * such as memory-bank selection, memory reads and writes, search addresses and firmware transfer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Selnorel.lib.callback_handler;
using Selnorel.lib.communicator;
using _velrobex.lib.enums;
using Selnorel.lib.logger;
using _velrobex.lib.parameter;
using Selnorel.lib.protocol;
using _velrobex.lib.command;
using _velrobex.lib.communicator.factory;
using _velrobex.lib.utilities;
using _exeliqo.lib.watchdog;

namespace _velrobex.lib.command_manager
{
    /// <summary>
    /// All state is static. The static constructor runs on first use of any member and starts both
    /// worker threads, so the first call blocks until they are running.
    /// </summary>
    class CommandManager
    {
        /// <summary>
        /// Timeout handed to the shared CallbackHandler when it is constructed.
        /// </summary>
        private const uint CALLBACK_HANDLER_TIMEOUT_IN_MS = 500;
        /// <summary>
        /// Total time dali_Compare keeps resending COMPARE while no valid frame comes back.
        /// </summary>
        private const uint DALI_COMPARE_CMD_TIMEOUT_IN_MS = 1000;
        /// <summary>
        /// Longest time sendFrame, through pollCommandAnswerStatus, waits for the communicator to
        /// leave ARMED after a send; the queue thread sends nothing else until this wait ends.
        /// </summary>
        private const uint CMD_RESPONSE_TIMEOUT_IN_MS = 300;
        /// <summary>
        /// Time budget for the write-and-read-back loop in selectMemoryBank for single addresses.
        /// </summary>
        private const uint SELECT_MEMORY_BANK_TIMEOUT_IN_MS = 1000;
        /// <summary>
        /// Addresses below this value count as single devices whose replies are awaited and checked
        /// by the hed_ methods.
        /// </summary>
        public const byte HED_NUM_MAX_DEVICES = 64;
        /// <summary>
        /// Commands sent to this address by the hed_ methods are queued without waiting for an
        /// answer and reported as successful.
        /// </summary>
        public const byte HED_BROADCAST_ADDRESS = 0xFF;

        /// <summary>
        /// Pairs a communicator type with its parameter list, the same two values setCommunicator
        /// takes.
        /// </summary>
        public struct CommunicatorSetup
        {
            /*==================================================*/
            private CommunicatorType _type;                     
            private List<Parameter> _parameter;                 
            /*==================================================*/
            public CommunicatorSetup(CommunicatorType pType, List<Parameter> pParameter)
            {
                this._type = pType;
                this._parameter = pParameter;
            }
            /*=================================================*/
            public CommunicatorType CommunicatorType       
            { 
                get
                {
                    return this._type;
                }

                set
                {
                    this._type = value;
                }
            }

            public List<Parameter> Parameter               
            { 
                get
                {
                    return this._parameter;
                }

                set
                {
                    this._parameter = value;
                }
            }
            /*=================================================*/ 
        }

        /// <summary>
        /// Current link. setCommunicator replaces it and the connection thread reopens it, both
        /// under _lockObject; it stays null until the factory produces one.
        /// </summary>
        private static Communicator _communicator = null;
        /// <summary>
        /// One handler shared by every reply-waiting call. Each such call first drains the queue,
        /// then arms it, before enqueuing its own frame.
        /// </summary>
        private static CallbackHandler _callbackHandler = new CallbackHandler(CALLBACK_HANDLER_TIMEOUT_IN_MS);
        private static object _lockObject = new object();

        /// <summary>
        /// Cache of the last search address sent, split into high, middle and low bytes, plus a
        /// flag that is false until sendSearchAddress has run once.
        /// </summary>
        private struct SearchAddress_t
        {
            private bool init;
            private byte searchAddressH;
            private byte searchAddressM;
            private byte searchAddressL;

            public SearchAddress_t(byte pSearchAddressH, byte pSearchAddressM, byte pSearchAddressL)
            {
                this.searchAddressH = pSearchAddressH;
                this.searchAddressM = pSearchAddressM;
                this.searchAddressL = pSearchAddressL;

                this.init = false;
            }

            public bool initialized { get => this.init; set => this.init = value; }
            public byte H { get => this.searchAddressH; set => this.searchAddressH = value; }
            public byte M { get => this.searchAddressM; set => this.searchAddressM = value; }
            public byte L { get => this.searchAddressL; set => this.searchAddressL = value; }
        }
        private static SearchAddress_t _searchAddress = new SearchAddress_t(0x00, 0x00, 0x00);     // save the last searchadress, to avoid re-writing same searchaddress

        /// <summary>
        /// Links a command id to the single command object registered for it; that object is
        /// reused, and for DALI commands given new address and data, on every send.
        /// </summary>
        private struct Command
        {
            private ECommands id;
            private Selnorel.lib.interfaces.IVelrobexCommand cmd;

            public Command(ECommands pId, Selnorel.lib.interfaces.IVelrobexCommand pCmd)
            {
                this.id = pId;
                this.cmd = pCmd;
            }

            public ECommands getId
            {
                get
                {
                    return this.id;
                }
            }

            public Selnorel.lib.interfaces.IVelrobexCommand getCommand
            {
                get
                {
                    return this.cmd;
                }
            }
        }
        /// <summary>
        /// Filled once by the static constructor and searched linearly by getCommandById.
        /// </summary>
        private static List<Command> commands = new List<Command>();

        /// <summary>
        /// One queued send: a finished frame and the callback to arm for its reply, null for
        /// fire-and-forget commands.
        /// </summary>
        private struct CommandQueueElement
        {
            private byte[] frame;
            private DataReceptionCallback callback;

            public CommandQueueElement(byte[] pFrame, DataReceptionCallback pCallback)
            {
                this.frame = pFrame;
                this.callback = pCallback;
            }

            public byte[] getFrame
            {
                get
                {
                    return this.frame;
                }
            }

            public DataReceptionCallback getCallback
            {
                get
                {
                    return this.callback;
                }
            }
        }
        /// <summary>
        /// Hand-off from any calling thread to processQueue, the single consumer, so frames go out
        /// in enqueue order.
        /// </summary>
        private static ConcurrentQueue<CommandQueueElement> commandQueue = new ConcurrentQueue<CommandQueueElement>();
        private static Thread processQueueThread = null;

        /// <summary>
        /// Single-owner lock over the bus. requestAccess hands out a generated key, accessGranted
        /// checks keys on every command, and a watchdog lets a later request take over a lock once
        /// more than ACCESS_LOCK_TIMEOUT_IN_MS have elapsed by its measure.
        /// </summary>
        private static class AccessManager
        {
            private enum AccessState
            {
                LOCKED,
                UNLOCKED
            }
            /// <summary>
            /// Current lock state, kept together with _accessKey; breakLock saves both into the
            /// restoration fields.
            /// </summary>
            private static AccessState _accessState = AccessState.UNLOCKED;
            /// <summary>
            /// Written by breakLock and read back by restoreLock, so a temporary lock hands the
            /// real owner its state back.
            /// </summary>
            private static AccessState _restorationAccessState = AccessState.UNLOCKED;
            /// <summary>
            /// Fed on each key that matches and started by the queue thread on every idle pass.
            /// </summary>
            private static Watchdog _accessWatchdog = new Watchdog();

            /// <summary>
            /// Elapsed watchdog time after which requestAccess clears a held lock.
            /// </summary>
            private const uint ACCESS_LOCK_TIMEOUT_IN_MS = 1000U;
            /// <summary>
            /// How long one requestAccess call polls for the lock to be released before trying to
            /// take it anyway.
            /// </summary>
            private const uint REQUEST_ACCESS_TIMEOUT_IN_MS = 100U;

            private static string _accessKey = string.Empty;
            /// <summary>
            /// Key saved by breakLock; restoreLock writes it back into _accessKey.
            /// </summary>
            private static string _restorationAccessKey = string.Empty;
            private static readonly object _lockAccessSync = new object();

            private static Logger _logger = new MuteLogger();

            static AccessManager()
            {
                _logger.setCallerName("acc_mng");
            }

            /// <summary>
            /// Calls start before reading, then reports a timeout only when the watchdog is enabled
            /// and more than ACCESS_LOCK_TIMEOUT_IN_MS have elapsed.
            /// </summary>
            private static bool accessWatchdogTimedOut()
            {
                _accessWatchdog.start();
                return
                    _accessWatchdog.Enabled &&
                    _accessWatchdog.ElapsedMilliseconds > ACCESS_LOCK_TIMEOUT_IN_MS;
            }

            /* this methods acts as a LOCK access() */
            public static string requestAccess()
            {
                _logger.log("-> Access requested");

                // A stale lock is cleared first: state and key are reset and the watchdog fed, so
                // the wait loop below ends at once and lockAccess can succeed.
                if (_accessState != AccessState.UNLOCKED && accessWatchdogTimedOut())
                {
                    _logger.log("Watchdog timed out");
                    _accessState = AccessState.UNLOCKED;
                    _accessKey = string.Empty;
                    _accessWatchdog.feed();
                }
                else { }

                string result = null;
                Stopwatch requestTimer = new Stopwatch();
                requestTimer.Start();
                // Polls every 1 ms for up to REQUEST_ACCESS_TIMEOUT_IN_MS; if the owner keeps the
                // lock that long, lockAccess below finds it held and this returns null.
                while (isLocked() && requestTimer.ElapsedMilliseconds < REQUEST_ACCESS_TIMEOUT_IN_MS)
                {
                    Thread.Sleep(1);
                }
                requestTimer.Stop();

                // The actual take happens under _lockAccessSync, so of several callers leaving the
                // wait loop together only one receives a key.
                result = lockAccess();

                return result;
            }

            /// <summary>
            /// Unlocks only for the matching key; any other key returns false and leaves the lock
            /// held.
            /// </summary>
            public static bool releaseAccess(string pKey)
            {
                bool released = false;
                if (pKey == _accessKey)
                {
                    _logger.log("<- Access released");
                    _accessState = AccessState.UNLOCKED;
                    released = true;
                }
                else { }
                return released;
            }

            /// <summary>
            /// A matching key feeds the watchdog, so an owner that keeps sending commands keeps its
            /// lock from being taken over.
            /// </summary>
            public static bool accessGranted(string pKey)
            {
                bool result = false;
                if (pKey == _accessKey)
                {
                    result = true;
                    _accessWatchdog.feed();
                }
                else
                {
                    _logger.log("Access denied");
                }
                return result;
            }

            public static bool isUnlocked()
            {
                return _accessState == AccessState.UNLOCKED;
            }

            public static string breakLock()
            {
                /*
                    the access-manager should be ignored, as long as this scope is finished;
                    therefore, we backup the current access-information, and generate a FAKE key;
                    the FAKE key is used for the command-send[.]-functions
                */
                _restorationAccessKey = _accessKey;
                _restorationAccessState = _accessState;

                // The fake key becomes the current key, so accessGranted accepts it until
                // restoreLock puts the saved key and state back; each breakLock must be followed
                // by restoreLock.
                _accessState = AccessState.LOCKED;
                string fakeKey = generateKey();
                _accessKey = fakeKey;

                return fakeKey;
            }

            private static string generateKey()
            {
                return Utilities.generateUniqueId();
            }

            /// <summary>
            /// Writes back whatever breakLock saved, so it is meaningful only right after a
            /// breakLock.
            /// </summary>
            public static void restoreLock()
            {
                _accessKey = _restorationAccessKey;
                _accessState = _restorationAccessState;
            }

            public static bool isLocked()
            {
                return _accessState == AccessState.LOCKED;
            }

            /// <summary>
            /// Marks the lock held and returns a fresh key, or returns null when it is already
            /// held.
            /// </summary>
            private static string lockAccess()
            {
                string result = null;
                lock (_lockAccessSync)
                {
                    if (!isLocked())
                    {
                        _accessState = AccessState.LOCKED;
                        result = generateKey();
                        _accessKey = result;
                        _logger.log("Key generated");
                    }
                    else
                    {
                        _logger.log("Access still locked");
                    }
                }
                return result;
            }

            /// <summary>
            /// Called by the connection thread just before it breaks the lock after a successful
            /// reopen.
            /// </summary>
            public static void resetAccessWatchdog()
            {
                _accessWatchdog.reset();
            }

            public static void startAccessWatchdog()
            {
                _accessWatchdog.start();
            }
        }

        /// <summary>
        /// Set by the connection thread after the communicator opened and the bus-power command was
        /// queued; cleared when a reconnect starts or when no communicator is set.
        /// </summary>
        private static bool _connectionEstablished = false;
        /// <summary>
        /// Registers commands before starting the threads, because the connection thread's
        /// bus-power command is looked up in the registry; it then spins until each thread reports
        /// alive.
        /// </summary>
        static CommandManager()
        {
            Stopwatch constructTimer = new Stopwatch();

            constructTimer.Start();
            registerCommands();
            constructTimer.Stop();

            Debug.WriteLine("registering commands : " + constructTimer.ElapsedMilliseconds);
            constructTimer.Restart();

            Thread thConnectionManager = new Thread(thConnectionManager_WorkerFunc);
            thConnectionManager.IsBackground = true;
            thConnectionManager.Start();
            while (thConnectionManager.IsAlive == false)
            {
                Thread.Sleep(1);
            }

            if (processQueueThread == null || processQueueThread.IsAlive == false)
            {
                processQueueThread = new Thread(processQueue);
                processQueueThread.IsBackground = true;
                processQueueThread.Start();
                while (processQueueThread.IsAlive == false)
                {
                    Thread.Sleep(1);
                }
            }
            else { }
            constructTimer.Stop();


            Debug.WriteLine("creating threads : " + constructTimer.ElapsedMilliseconds);
        }

        /// <summary>
        /// Endless background loop. Every 100 ms, under _lockObject, it leaves a working link alone
        /// and otherwise reopens it; any exception is swallowed so the loop keeps running.
        /// </summary>
        private static void thConnectionManager_WorkerFunc()
        {

            while (true)
            {
                try
                {
                    lock (_lockObject)
                    {
                        if (_communicator != null)
                        {
                            if (_connectionEstablished == true && _communicator.isOpen() == true)
                            {
                            }
                            else
                            {
                                _connectionEstablished = false;

                                // Closes before reopening, then waits up to 500 ms, checking every
                                // 10 ms, for isOpen to turn true.
                                _communicator.close();
                                _communicator.open();

                                Stopwatch connectionTimer = new Stopwatch();
                                connectionTimer.Start();

                                do
                                {
                                    Thread.Sleep(10);

                                } while (connectionTimer.ElapsedMilliseconds < 500 && _communicator.isOpen() == false);

                                connectionTimer.Stop();

                                if (_communicator.isOpen() == true)
                                {
                                    AccessManager.resetAccessWatchdog();
                                    // breakLock installs a fake key so the bus-power command (data
                                    // 255, default address) passes the access check even while a
                                    // caller holds the lock; restoreLock then gives that caller
                                    // its key back. The command is only queued here and goes out
                                    // later on the queue thread, after the flag is already true.
                                    string fakeKey = AccessManager.breakLock();
                                    sendCommandIgnoreAnswer(ECommands.CMD_BAG_ENABLE_DALI_BUS_POWER, pData: 255, pKey: fakeKey);
                                    _connectionEstablished = true;
                                    AccessManager.restoreLock();
                                }
                                else
                                {
                                    // Failed open: closed again and retried on the next pass,
                                    // about 100 ms later.
                                    _communicator.close();
                                }
                            }
                        }
                        else
                        {
                            _connectionEstablished = false;
                        }
                    }

                    Thread.Sleep(100);
                } 
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Single consumer of commandQueue. Each frame is sent through sendFrame, whose answer wait
        /// ends before the next frame is taken, with a 1 ms gap between frames.
        /// </summary>
        private static void processQueue()
        {
            while (true)
            {
                try
                {
                    /* process queue */
                    while (commandQueue.Count > 0)
                    {
                        CommandQueueElement elem;
                        if (commandQueue.TryDequeue(out elem) == true)
                        {
                            sendFrame(elem.getFrame, elem.getCallback);
                        }
                        else { }

                        Thread.Sleep(1);
                    }

                    // Called on every idle pass, roughly once a millisecond, while the queue is
                    // empty.
                    AccessManager.startAccessWatchdog();
                    Thread.Sleep(1);
                }
                catch (Exception)
                {
                    // An exception backs off 100 ms and the loop continues; the element that was
                    // being sent has already been dequeued and is not retried.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Closes any previous communicator, builds a new one from the factory and gives it a mute
        /// logger; the connection thread opens it on a later pass if it reports closed. If the
        /// factory returns null, Connected turns false on the next pass.
        /// </summary>
        public static void setCommunicator(CommunicatorType pType, List<Parameter> pParameter = null)
        {
            lock (_lockObject)
            {
                if (_communicator != null)
                {
                    _communicator.close();
                }
                else { }

                _communicator = CommunicatorFactory.produceCommunicator(pType, pParameter);

                if (_communicator != null)
                {
                    _communicator.assignLogger(new MuteLogger());
                }
                else { }
            }
        }

        /// <summary>
        /// Closes without clearing _communicator or taking _lockObject; the connection thread
        /// reopens it on a later pass once isOpen reports false.
        /// </summary>
        public static void closeConnection()
        {
            if (_communicator != null)
            {
                _communicator.close();
            }
            else { }
        }

        public static bool accessGranted(string pKey)
        {
            return AccessManager.accessGranted(pKey);
        }

        /// <summary>
        /// Up to six attempts, one call plus five retries 10 ms apart, each call itself waiting up
        /// to REQUEST_ACCESS_TIMEOUT_IN_MS, so a held lock can block this for about 650 ms before
        /// null is returned.
        /// </summary>
        public static string requestAccess()
        {
            int retries = 0;
            string result = AccessManager.requestAccess();
            while (result == null && retries < 5)
            {
                Thread.Sleep(10);
                result = AccessManager.requestAccess();
                retries++;
            }
            return result;
        }

        public static bool releaseAccess(string pKey)
        {
            return AccessManager.releaseAccess(pKey);
        }

        /// <summary>
        /// Reflects the connection thread's last pass, so it can lag the real link by about 100 ms.
        /// </summary>
        public static bool Connected
        {
            get
            {
                return _connectionEstablished;
            }
        }

        /// <summary>
        /// Fixed id-to-object mapping; an id left out here makes getCommandById return null, and
        /// nothing is queued for it.
        /// </summary>
        private static void registerCommands()
        {
            registerCommand(ECommands.CMD_HED_START, new HedCmdStart());
            registerCommand(ECommands.CMD_HED_SAVE, new HedCmdSave());
            registerCommand(ECommands.CMD_HED_RESET, new HedCmdReset());
            registerCommand(ECommands.CMD_HED_DATA_MEMORY, new HedCmdDataMemory());
            registerCommand(ECommands.CMD_HED_PROGRAM_MEMORY, new HedCmdProgramMemory());
            registerCommand(ECommands.CMD_HED_SEND_BLOCK_INDEX, new HedCmdSendBlockIndex());
            registerCommand(ECommands.CMD_HED_SEND_FIRMWARE_BYTE, new HedCmdSendFirmwareByte());

            registerCommand(ECommands.CMD_BAG_GET_VERSION_NUMBER, new BagCmdGetVersionNumber());
            registerCommand(ECommands.CMD_BAG_SET_BAUD_1200, new BagCmdSetBaud1200());
            registerCommand(ECommands.CMD_BAG_SET_BAUD_1600, new BagCmdSetBaud1600());
            registerCommand(ECommands.CMD_BAG_SET_BAUD_2400, new BagCmdSetBaud2400());
            registerCommand(ECommands.CMD_BAG_SET_BAUD_4800, new BagCmdSetBaud4800());
            registerCommand(ECommands.CMD_BAG_GET_DALI_MODE, new BagCmdGetDaliMode());
            registerCommand(ECommands.CMD_BAG_ENABLE_DALI_BUS_POWER, new BagCmdEnableDaliBusPower());
            registerCommand(ECommands.CMD_BAG_GET_DALI_BUS_POWER_STATUS, new BagCmdGetDaliBusPowerStatus());

            registerCommand(ECommands.CMD_DAPC, new DaliDapc());
            registerCommand(ECommands.CMD_DALI_OFF, new DaliCmdOff());
            registerCommand(ECommands.CMD_DALI_UP, new DaliCmdUp());
            registerCommand(ECommands.CMD_DALI_ON_AND_STEP_UP, new DaliCmdOnAndStepUp());
            registerCommand(ECommands.CMD_DALI_QUERY_VERSION_NUMBER, new DaliCmdQueryVersionNumber());
            registerCommand(ECommands.CMD_DALI_QUERY_LAMP_POWER_ON, new DaliCmdQueryLampPowerOn());
            registerCommand(ECommands.CMD_DALI_QUERY_DTR_0, new DaliCmdQueryContentDtr());
            registerCommand(ECommands.CMD_DALI_QUERY_DTR_1, new DaliCmdQueryContentDtr1());
            registerCommand(ECommands.CMD_DALI_QUERY_DTR_2, new DaliCmdQueryContentDtr2());
            registerCommand(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_0, new DaliCmdDataTransferRegister());
            registerCommand(ECommands.CMD_DALI_READ_MEMORY_LOCATION, new DaliCmdReadMemoryLocation());
            registerCommand(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_1, new DaliCmdDataTransferRegister1());
            registerCommand(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_2, new DaliCmdDataTransferRegister2());
            registerCommand(ECommands.CMD_DALI_STORE_DTR_AS_MAX_LEVEL, new DaliCmdStoreDtrAsMaxLevel());
            registerCommand(ECommands.CMD_DALI_QUERY_CONTROL_GEAR, new DaliCmdQueryControlGear());
            registerCommand(ECommands.CMD_DALI_QUERY_RANDOM_ADDRESS_H, new DaliCmdQueryRandomAddressH());
            registerCommand(ECommands.CMD_DALI_QUERY_RANDOM_ADDRESS_M, new DaliCmdQueryRandomAddressM());
            registerCommand(ECommands.CMD_DALI_QUERY_RANDOM_ADDRESS_L, new DaliCmdQueryRandomAddressL());
            registerCommand(ECommands.CMD_DALI_TERMINATE, new DaliCmdTerminate());
            registerCommand(ECommands.CMD_DALI_INITIALISE, new DaliCmdInitialise());
            registerCommand(ECommands.CMD_DALI_RANDOMISE, new DaliCmdRandomise());
            registerCommand(ECommands.CMD_DALI_COMPARE, new DaliCmdCompare());
            registerCommand(ECommands.CMD_DALI_WITHDRAW, new DaliCmdWithdraw());
            registerCommand(ECommands.CMD_DALI_PROGRAM_SHORT_ADDRESS, new DaliCmdProgramShortAddress());

            registerCommand(ECommands.CMD_DALI_SEARCHADDR_H, new DaliCmdSearchaddrH());
            registerCommand(ECommands.CMD_DALI_SEARCHADDR_L, new DaliCmdSearchaddrL());
            registerCommand(ECommands.CMD_DALI_SEARCHADDR_M, new DaliCmdSearchaddrM());
            registerCommand(ECommands.CMD_DALI_VERIFY_SHORT_ADDRESS, new DaliCmdVerifyShortAddress());
            registerCommand(ECommands.CMD_DALI_QUERY_SHORT_ADDRESS, new DaliCmdQueryShortAddress());
            registerCommand(ECommands.CMD_DALI_STORE_DTR_AS_SHORT_ADDRESS, new DaliCmdStoreDtrAsShortAddress());
            registerCommand(ECommands.CMD_DALI_ENABLE_WRITE_MEMORY, new DaliCmdEnableWriteMemory());
            registerCommand(ECommands.CMD_DALI_WRITE_MEMORY_LOCATION, new DaliCmdWriteMemoryLocation());
            registerCommand(ECommands.CMD_DALI_WRITE_MEMORY_LOCATION_NO_REPLY, new DaliCmdWriteMemoryLocationNoReply());
        }

        /// <summary>
        /// Contains compares whole Command values, id and command object together. These messages
        /// go to the mute logger, since this runs inside the static constructor before assignLogger
        /// can take effect.
        /// </summary>
        private static void registerCommand(ECommands pId, Selnorel.lib.interfaces.IVelrobexCommand pCmd)
        {
            Command cmd = new Command(pId, pCmd);
            if (commands.Contains<Command>(cmd) == true)
            {
                _logger.log("The command (" + pId + ") already exists in the command list!", drawOnScreen: true);
            }
            else
            {
                _logger.log("Command (" + pId + ") added to the command list!", drawOnScreen: true);
                commands.Add(cmd);
            }
        }

        private static Logger _logger = new MuteLogger();
        /// <summary>
        /// Replaces the logger for later calls and sets its caller name; AccessManager keeps its
        /// own mute logger.
        /// </summary>
        public static void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("cmd_mng");
        }

        /// <summary>
        /// Polls every 10 ms with no timeout. It returns once the last element has been dequeued,
        /// which can be before processQueue has finished sending it.
        /// </summary>
        public static void waitForEmptyCommandQueue()
        {
            while (commandQueue.Count > 0)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Frames pass when nobody holds the lock or the key matches; otherwise they are dropped
        /// with no signal to the caller.
        /// </summary>
        private static void addCommandToQueue(byte[] pFrame, DataReceptionCallback pCallback, string pAccessKey = null)
        {
            if (AccessManager.isUnlocked() || AccessManager.accessGranted(pAccessKey))
            {
                CommandQueueElement elem = new CommandQueueElement(pFrame, pCallback);
                commandQueue.Enqueue(elem);
            }
            else
            {
            }
        }

        /// <summary>
        /// Looks up the shared command object, writes address and data into it for DALI commands,
        /// and wraps its bytes in a 16-bit DALI frame or a config frame depending on its class.
        /// </summary>
        private static void addCommandToQueue(ECommands pId, byte address, byte data, DataReceptionCallback pCallback, string pAccessKey = null)
        {
            Selnorel.lib.interfaces.IVelrobexCommand cmd = getCommandById(pId);
            if (AccessManager.isUnlocked() || AccessManager.accessGranted(pAccessKey))
            {
                if (cmd != null)
                {
                    byte[] frame = null;
                    /* check mode of operation (DALI or Config/Service) */
                    if (cmd is DaliCommand)
                    {
                        ((DaliCommand)cmd).setDaliAddress(address);
                        ((DaliCommand)cmd).setDaliData(data);
                        // Address and data set just above must be in place before getCommandBytes,
                        // because one object serves every send of this id.
                        frame = FrameManager.createDaliFrame(FrameManager.EDataLength.DATA_LENGTH_16_BIT, cmd.getCommandBytes());
                    }
                    else if (cmd is BagCommand)
                    {
                        frame = FrameManager.createConfigCommandFrame(cmd.getCommandBytes());
                    }
                    else { }

                    CommandQueueElement elem = new CommandQueueElement(frame, pCallback);
                    commandQueue.Enqueue(elem);
                }
                else { }
            }
            else
            {
            }
        }
        /// <summary>
        /// OK when the communicator reported TRIGGERED, TIMEOUT when it was still ARMED at the
        /// limit, ERROR for any other state or for no communicator.
        /// </summary>
        private enum ECommandAnswerStatus
        {
            ERROR,
            OK,
            TIMEOUT
        }
        /// <summary>
        /// Polls reception status every 1 ms until it leaves ARMED or CMD_RESPONSE_TIMEOUT_IN_MS
        /// passes. For example, a reply after 40 ms gives OK after roughly 40 ms, and no reply
        /// gives TIMEOUT after 300 ms.
        /// </summary>
        private static ECommandAnswerStatus pollCommandAnswerStatus()
        {
            ECommandAnswerStatus result = ECommandAnswerStatus.ERROR;
            if (_communicator != null)
            {
                _logger.log("Waiting for command answer...", drawOnScreen: true);

                Communicator.EDataReceptionStatus receptionStatus = Communicator.EDataReceptionStatus.ARMED;
                bool waiting = true;
                DateTime start = DateTime.UtcNow;
                do
                {
                    Thread.Sleep(1);

                    DateTime point = DateTime.UtcNow;
                    receptionStatus = _communicator.getReceptionStatus();
                    waiting = receptionStatus == Communicator.EDataReceptionStatus.ARMED && (point - start).TotalMilliseconds < CMD_RESPONSE_TIMEOUT_IN_MS;

                    /*
                        The endless loop will be left, if :
                            - the communicator-object indicates that a data-reception-trigger has occurred
                            - the longest expected response-time has passed
                    */
                }
                while (waiting == true);

                _logger.log("Command answer received!", drawOnScreen: true);

                if (receptionStatus == Communicator.EDataReceptionStatus.TRIGGERED)
                {
                    result = ECommandAnswerStatus.OK;
                }
                else
                { 
                    if (receptionStatus == Communicator.EDataReceptionStatus.ARMED)
                        result = ECommandAnswerStatus.TIMEOUT;
                    else
                        result = ECommandAnswerStatus.ERROR;
                }

            }
            else
            {
            }
            return result;
        }

        private static Selnorel.lib.interfaces.IVelrobexCommand getCommandById(ECommands pId)
        {
            // List.Find returns a default Command when no id matches, and its command field is
            // null, so an unregistered id yields null instead of throwing.
            Selnorel.lib.interfaces.IVelrobexCommand cmd = commands.Find(x => x.getId == pId).getCommand;
            return cmd;
        }

        /// <summary>
        /// Reply path for a prebuilt frame. It needs a non-null key that accessGranted accepts,
        /// waits for the queue to drain, arms the shared handler, enqueues the frame with the
        /// handler's callback and blocks until it fires or times out. Any failure returns null.
        /// </summary>
        public static byte[] sendCommandReceiveFrame(byte[] pFrame, string pKey = null)
        {

            byte[] result = null;
            if (pKey != null && AccessManager.accessGranted(pKey))
            {
                waitForEmptyCommandQueue();
                if (_callbackHandler.armCallbackTrigger() == true)
                {
                    addCommandToQueue(pFrame, _callbackHandler.callbackFunc, pKey);
                    bool timedOut = _callbackHandler.waitUntilCallbackTriggered();
                    // On timeout the pending answer is read and discarded and the communicator
                    // disarmed, so a late reply is not left for the next caller.
                    if (timedOut)
                    {
                        Console.WriteLine("[cmd_mng] sendCommandReceiveFrame: callback trigger timed out");
                        _callbackHandler.getAnswerFrame();
                        if (_communicator != null)
                        {
                            _communicator.disarm();
                        }
                        else { }
                    }
                    else
                    {
                        result = _callbackHandler.getAnswerFrame();
                    }
                }
                else
                {
                    Console.WriteLine("[cmd_mng] sendCommandReceiveFrame: get answer timed out");
                    _callbackHandler.getAnswerFrame();
                    if (_communicator != null)
                    {
                        _communicator.disarm();
                    }
                    else { }
                }
            }
            else { }

            return result;
        }

        /// <summary>
        /// Same flow as the frame overload, but the frame is built from a registered command. Here
        /// the queue is drained before the key check, and the 0xFF defaults for address and data
        /// reach DALI commands unchanged.
        /// </summary>
        public static byte[] sendCommandReceiveFrame(ECommands pId, byte pAddress = 0xFF, byte pData = 0xFF, string pKey = null)
        {

            byte[] result = null;
            waitForEmptyCommandQueue();
            if (pKey != null && AccessManager.accessGranted(pKey))
            {
                if (_callbackHandler.armCallbackTrigger() == true)
                {
                    addCommandToQueue(pId, pAddress, pData, _callbackHandler.callbackFunc, pKey);
                    bool timedOut = _callbackHandler.waitUntilCallbackTriggered();
                    if (timedOut)
                    {
                        Console.WriteLine("[cmd_mng] sendCommandReceiveFrame: callback trigger timed out");
                        _callbackHandler.getAnswerFrame();
                        if (_communicator != null)
                        {
                            _communicator.disarm();
                        }
                        else { }
                    }
                    else
                    {
                        result = _callbackHandler.getAnswerFrame();
                    }
                }
                else
                {
                    Console.WriteLine("[cmd_mng] sendCommandReceiveFrame: get answer timed out");
                    _callbackHandler.getAnswerFrame();
                    if (_communicator != null)
                    {
                        _communicator.disarm();
                    }
                    else { }
                }
            }
            else { }
            return result;
        }

        /// <summary>
        /// Fire-and-forget: queued with no callback. The key matters only while the lock is held,
        /// and a refused or unregistered command is dropped without notice.
        /// </summary>
        public static void sendCommandIgnoreAnswer(ECommands pId, byte pAddress = 0xFF, byte pData = 0xFF, string pKey = null)
        {
            addCommandToQueue(pId, pAddress, pData, null, pKey);
        }

        /// <summary>
        /// Runs on the queue thread. It arms the communicator with the element's callback, null for
        /// fire-and-forget frames, sends, then waits up to CMD_RESPONSE_TIMEOUT_IN_MS before the
        /// next frame may go out. With no open communicator the frame is logged and lost.
        /// </summary>
        private static void sendFrame(byte[] frame, DataReceptionCallback pCallback)
        {
            if (_communicator != null && _communicator.isOpen())
            {
                _communicator.arm(pCallback);

                _communicator.sendBytes(frame);
                if (pollCommandAnswerStatus() == ECommandAnswerStatus.OK)
                {
                }
                else
                {
                }
            }
            else
            {
                _logger.log("Command could not be sent! Please open the communication interface!", drawOnScreen: true);
            }
        }

        /* _velrobex low-level commands */
        public static bool writeMemoryLocation(byte pAddress, byte pDtr1, byte pDtr0, byte pValue, string pKey, DaliEdition pDaliEdition = DaliEdition.DALI_II)
        {
            // Sequence: TERMINATE, select the bank through DTR1/DTR0, ENABLE WRITE MEMORY twice,
            // then write. An address below 64 is checked against the echoed byte at answer[3];
            // broadcast 0xFF waits for a reply but ignores it and returns true; any other address,
            // or a failed bank selection, returns false.
            bool result = false;
            // TERMINATE first ends any special mode, such as INITIALISE, left open by an earlier
            // sequence.
            dali_Terminate(pKey);
            if (selectMemoryBank(pAddress, pDtr1, pDtr0, pKey) == true)
            {
                dali_EnableWriteMemory(pAddress, pKey);

                if (pAddress < 64)
                {
                    byte[] answer = dali_WriteMemoryLocation(pValue, pKey);
                    if (FrameManager.frameIsValid(answer) == true)
                    {
                        result = answer[3] == pValue;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else if(pAddress == 0xFF)
                {
                    dali_WriteMemoryLocation(pValue, pKey);
                    result = true;
                }
                else
                {
                }
            }
            else
            {
            }
            return result;
        }

        /// <summary>
        /// Selects the bank, then sends READ MEMORY LOCATION pLength times and collects answer[3]
        /// of each reply. In DALI the gear advances DTR0 after each read, so consecutive locations
        /// from pDtr0 are read; for example, pDtr0 5 and pLength 3 read locations 5, 6 and 7. Any
        /// invalid reply makes the whole result null.
        /// </summary>
        public static byte[] readMemoryLocation(byte pAddress, byte pDtr1, byte pDtr0, byte pLength, string pKey = null)
        {
            // With pLength 0 the result is an empty array if the bank selection succeeds.
            byte[] data = new byte[pLength];

            if (selectMemoryBank(pAddress, pDtr1, pDtr0, pKey) == true)
            {
                byte localDtr0 = pDtr0;
                byte localDtr1 = pDtr1;

                byte[] frame = null;
                // The byte index cannot overflow because it stops below pLength, so it is at most
                // 254.
                for (byte index = 0; index < pLength; index++)
                {
                    frame = sendCommandReceiveFrame(ECommands.CMD_DALI_READ_MEMORY_LOCATION, pAddress, pKey: pKey);
                    if (FrameManager.validAnswerReceived(frame) == false)
                    {
                        Console.WriteLine("[cmd_mng] readMemoryLocation: no valid answer received");
                        data = null;
                        break;
                    }
                    else
                    {
                        data[index] = frame[3];
                    }

                    localDtr0++;

                    Thread.Sleep(1);
                };
            }
            else
            {
                data = null;
            }

            return data;
        }



        /* DALI device selection */

        // write pDtr0 and pDtr1, then read them back until they match
        public static bool selectMemoryBank(byte pAddress, byte pDtr1, byte pDtr0, string pKey = null)
        {
            bool result = false;
            // Read-back is done only for 0..63; for any other address, broadcast or not, both
            // registers are written and true is returned unchecked.
            if (pAddress < 64)
            {
                byte[] frame0 = null;
                byte[] frame1 = null;

                Stopwatch timeMeasurement = new Stopwatch();
                timeMeasurement.Start();

                do
                {
                    // Each round starts with an empty queue and queues both writes; the read-backs
                    // then wait for the queue again before their own frames go out.
                    waitForEmptyCommandQueue();

                    dali_WriteDtr0(pDtr0, pKey);
                    dali_WriteDtr1(pDtr1, pKey);
                    Thread.Sleep(1);

                    frame0 = dali_ReadDtr0(pAddress, pKey);
                    frame1 = dali_ReadDtr1(pAddress, pKey);

                    // Both replies must be valid and match; a mismatch or missing reply repeats
                    // the whole round. The time check comes after the round, so at least one round
                    // always runs.
                    if (FrameManager.validAnswerReceived(frame0) == false || FrameManager.validAnswerReceived(frame1) == false) { }
                    else
                    {
                        result =
                            frame0[3] == pDtr0 &&
                            frame1[3] == pDtr1;
                    }

                } while (timeMeasurement.ElapsedMilliseconds < SELECT_MEMORY_BANK_TIMEOUT_IN_MS && result == false);

                timeMeasurement.Stop();
            }
            else
            {
                dali_WriteDtr0(pDtr0, pKey);
                dali_WriteDtr1(pDtr1, pKey);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Once a full address has been sent, only bytes that differ from the cache are resent
        /// unless pForceSend is set. For example, cached 0x12/0x34/0x56 and a request for
        /// 0x12/0x34/0x57 queue only SEARCHADDR_L. The cache is then overwritten and the method
        /// waits for the queue to empty.
        /// </summary>
        public static void sendSearchAddress(byte searchaddrH, byte searchaddrM, byte searchaddrL, bool pForceSend = false, string pKey = null)
        {
            if (_searchAddress.initialized == true && pForceSend == false)
            {
                if (_searchAddress.H != searchaddrH)
                    sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_H, 0, searchaddrH, pKey);

                if (_searchAddress.M != searchaddrM)
                    sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_M, 0, searchaddrM, pKey);

                if (_searchAddress.L != searchaddrL)
                    sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_L, 0, searchaddrL, pKey);
            }
            else
            {
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_H, 0, searchaddrH, pKey);
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_M, 0, searchaddrM, pKey);
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_SEARCHADDR_L, 0, searchaddrL, pKey);
            }

            _searchAddress.initialized = true;
            _searchAddress.H = searchaddrH;
            _searchAddress.L = searchaddrL;
            _searchAddress.M = searchaddrM;

            waitForEmptyCommandQueue();
        }

        /// <summary>
        /// Puts devices into INITIALISE with data 0, sends the low 24 bits of pUnlockKey as a
        /// forced search address so every byte goes out regardless of the cache, then TERMINATEs.
        /// For example, 0x00ABCDEF gives H 0xAB, M 0xCD and L 0xEF; higher bits are dropped by the
        /// shifts and masks.
        /// </summary>
        public static void sendMemoryBankUnlockKey(uint pUnlockKey, string pKey)
        {
            CommandManager.dali_Initialise(0, pKey);

            byte SADDR_L = System.Convert.ToByte(pUnlockKey & 0xFF);
            byte SADDR_M = System.Convert.ToByte((pUnlockKey >> 8) & 0xFF);
            byte SADDR_H = System.Convert.ToByte((pUnlockKey >> 16) & 0xFF);

            CommandManager.sendSearchAddress(SADDR_H, SADDR_M, SADDR_L, true, pKey);

            CommandManager.dali_Terminate(pKey);
        }

        /* erasing address information provided by a DALI control gear */
        public static bool eraseShortAddress(byte pAddress, string pKey = null)
        {
            // Loads DTR0 with 0xFF and sends STORE DTR AS SHORT ADDRESS twice, because DALI acts
            // on configuration commands only when they are received twice in a row. Only 0..63 and
            // broadcast 0xFF are accepted, and true means queued, not confirmed.
            bool result = false;
            if (pAddress < 64 || pAddress == 0xFF)
            {
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_0, 0, 0xFF, pKey);
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_STORE_DTR_AS_SHORT_ADDRESS, pAddress, 0xFF, pKey);
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_STORE_DTR_AS_SHORT_ADDRESS, pAddress, 0xFF, pKey);

                result = true;
            }
            else
            {
            }
            return result;
        }


        /* commands */

        
        /* block data functions */
        public static bool hed_sendBlockIndex(byte pAddress, byte pBlockIndex, string pKey = null)
        {
            // A single device must echo pBlockIndex as its answer byte. Broadcast is queued
            // without a reply and reported true, and addresses 64..254 return false without
            // sending anything.
            bool result = false;
            if (pAddress < HED_NUM_MAX_DEVICES)
            {
                byte[] answer = sendCommandReceiveFrame(ECommands.CMD_HED_SEND_BLOCK_INDEX, pAddress, pData: pBlockIndex, pKey: pKey);
                result = FrameManager.validAnswerReceived(answer) && FrameManager.getDaliAnswerByte(answer) == pBlockIndex;
            }
            else if(pAddress == HED_BROADCAST_ADDRESS)
            {
                sendCommandIgnoreAnswer(ECommands.CMD_HED_SEND_BLOCK_INDEX, pAddress, pData: pBlockIndex, pKey: pKey);
                result = true;
            }
            else { }
            return result;
        }

        public static bool hed_sendFirmwareByte(byte pAddress, byte pData, string pKey)
        {
            // Only a zero data byte to a single device waits for and checks an echo. Every other
            // byte or address, out-of-range ones included, is queued fire-and-forget and reported
            // true; for example, pData 0x3A to address 5 returns true without any reply.
            bool result = false;
            byte[] answer = null;
            if (pData == 0x00 && pAddress < HED_NUM_MAX_DEVICES)
            {
                answer = sendCommandReceiveFrame(ECommands.CMD_HED_SEND_FIRMWARE_BYTE, pAddress, pData: pData, pKey: pKey);
                result = FrameManager.validAnswerReceived(answer) && FrameManager.getDaliAnswerByte(answer) == pData;
            }
            else
            {
                sendCommandIgnoreAnswer(ECommands.CMD_HED_SEND_FIRMWARE_BYTE, pAddress, pData: pData, pKey: pKey);
                result = true;
            }
            return result;
        }
        public static bool hed_sendStartCommand(byte pAddress, string pKey)
        {
            // A single device succeeds only with a valid reply whose answer byte is 0x00;
            // broadcast is queued without a reply and reported true; other addresses return false.
            bool result = false;
            if (pAddress < HED_NUM_MAX_DEVICES)
            {
                byte[] answer = sendCommandReceiveFrame(ECommands.CMD_HED_START, pAddress, pKey: pKey);
                result = FrameManager.validAnswerReceived(answer) && FrameManager.getDaliAnswerByte(answer) == 0x00;
            }
            else if (pAddress == HED_BROADCAST_ADDRESS)
            {
                sendCommandIgnoreAnswer(ECommands.CMD_HED_START, pAddress, pKey: pKey);
                result = true;
            }
            else { }
            return result;
        }
        public static bool hed_selectProgramMemory(byte pAddress, string pKey)
        {
            // No range check on the address; it uses answerReceived rather than
            // validAnswerReceived and expects the answer byte 0x05.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_HED_PROGRAM_MEMORY, pAddress, pKey: pKey);
            bool result = FrameManager.answerReceived(answer) && FrameManager.getDaliAnswerByte(answer) == 0x05;
            return result;
        }

        public static bool hed_sendSaveCommand(long pChecksum, byte pAddress, string pKey)
        {
            // The answer byte is compared with the checksum taken mod 4096 and then mod 256; for
            // example, 70000 gives 368 and then 112. A negative checksum keeps its sign under C#
            // %, so it can never match.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_HED_SAVE, pAddress, pKey: pKey);
            bool result =
                FrameManager.answerReceived(answer) &&
                   FrameManager.getDaliAnswerByte(answer) == (pChecksum % 4096) % 256;
            return result;
        }

        public static void hed_sendResetCommand(byte pAddress, string pKey = null)
        {
            // Queued without a reply and with no range check on the address.
            sendCommandIgnoreAnswer(ECommands.CMD_HED_RESET, pAddress, pKey: pKey);
        }

        public static bool dali_VerifyShortAddress(byte pAddress, string pKey = null)
        {
            // Sent to address 0 with data (pAddress << 1) + 1; for example, short address 5 gives
            // 11 (0x0B). The byte cast drops the top bit for pAddress 128 and above. True only for
            // a valid frame whose answer[3] is 0xFF.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_DALI_VERIFY_SHORT_ADDRESS, 0, pData: (byte)((pAddress << 1) + 1), pKey: pKey);
            return FrameManager.frameIsValid(answer) && answer[3] == 0xFF;
        }

        public static void dali_Terminate(string pKey)
        {
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_TERMINATE, pKey: pKey);
        }
        
        /// <summary>
        /// Always TERMINATEs first, then sends INITIALISE twice with pMode as data, because DALI
        /// acts on this command only when it is repeated.
        /// </summary>
        public static void dali_Initialise(byte pMode, string pKey)
        {
            dali_Terminate(pKey);
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_INITIALISE, 0, pData: pMode, pKey: pKey);
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_INITIALISE, 0, pData: pMode, pKey: pKey);
        }

        public static void dali_Randomise(string pKey)
        {
            // Sent twice, as with INITIALISE, with the 0xFF defaults for address and data.
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_RANDOMISE, pKey: pKey);
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_RANDOMISE, pKey: pKey);
        }

        public static void dali_EnableWriteMemory(byte pAddress, string pKey)
        {
            // Sent twice, and only for 0..63 or broadcast; other addresses do nothing.
            if (pAddress < 64 || pAddress == 0xFF)
            {
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_ENABLE_WRITE_MEMORY, pAddress, pKey: pKey);
                sendCommandIgnoreAnswer(ECommands.CMD_DALI_ENABLE_WRITE_MEMORY, pAddress, pKey: pKey);
            }
            else
            {
            }
        }

        public static bool dali_QueryLampPowerOn(byte pAddress, string pKey)
        {
            // True only when the answer byte is 0xFF.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_DALI_QUERY_LAMP_POWER_ON, pAddress, pKey: pKey);
            byte data = FrameManager.getDaliAnswerByte(answer);
            return data == 0xFF;
        }

        public static void dali_WriteDtr0(byte pValue, string pKey = null)
        {
            // Queued without a reply to address 0, with the value carried as the frame's data
            // byte.
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_0, 0, pData: pValue, pKey: pKey);
        }

        public static void dali_WriteDtr1(byte pValue, string pKey = null)
        {
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_DATA_TRANSFER_REGISTER_1, 0, pData: pValue, pKey: pKey);
        }

        public static byte[] dali_ReadDtr0(byte pAddress, string pKey = null)
        {
            // Returns the raw reply frame or null; callers check it with validAnswerReceived and
            // read the value at index 3.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_DALI_QUERY_DTR_0, pAddress, pKey: pKey);
            return answer;
        }

        public static byte[] dali_ReadDtr1(byte pAddress, string pKey = null)
        {
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_DALI_QUERY_DTR_1, pAddress, pKey: pKey);
            return answer;
        }

        public static void dali_WriteMemoryLocationNoReply(byte pValue, string pKey = null)
        {
            sendCommandIgnoreAnswer(ECommands.CMD_DALI_WRITE_MEMORY_LOCATION_NO_REPLY, pData: pValue, pKey: pKey);
        }

        public static byte[] dali_WriteMemoryLocation(byte pValue, string pKey = null)
        {
            // Waits for the device's reply; writeMemoryLocation compares its answer[3] with the
            // written value.
            byte[] answer = sendCommandReceiveFrame(ECommands.CMD_DALI_WRITE_MEMORY_LOCATION, pData: pValue, pKey: pKey);
            return answer;
        }

        public static bool dali_Compare(string pKey = null)
        {
            // Resends COMPARE until a valid frame arrives or DALI_COMPARE_CMD_TIMEOUT_IN_MS
            // passes, always making at least one attempt. True only for a valid frame with 0xFF at
            // index 3, so no valid reply within the limit reads as false.
            byte[] answer = null;
            Stopwatch executionTime = new Stopwatch();
            executionTime.Start();
            do
            {
                answer = sendCommandReceiveFrame(ECommands.CMD_DALI_COMPARE, pKey: pKey);
            }
            while (executionTime.ElapsedMilliseconds < DALI_COMPARE_CMD_TIMEOUT_IN_MS && FrameManager.frameIsValid(answer) == false);
            executionTime.Stop();
            return FrameManager.frameIsValid(answer) && answer[3] == 0xFF;
        }

        /// <summary>
        /// Keys for the registry lookup; within this class the numeric values are only compared
        /// with each other and are never written into frames.
        /// </summary>
        public enum ECommands : int
        {
            CMD_DAPC = -1,
            CMD_DALI_OFF = 0,
            CMD_DALI_UP = 1,
            CMD_DALI_ON_AND_STEP_UP = 8,
            CMD_DALI_STORE_DTR_AS_MAX_LEVEL = 42,
            CMD_DALI_STORE_DTR_AS_SHORT_ADDRESS = 128,
            CMD_DALI_ENABLE_WRITE_MEMORY = 129,
            CMD_DALI_QUERY_CONTROL_GEAR = 145,
            CMD_DALI_QUERY_LAMP_POWER_ON = 147,
            CMD_DALI_QUERY_VERSION_NUMBER = 151,
            CMD_DALI_QUERY_DTR_0 = 152,
            CMD_DALI_QUERY_DTR_1 = 156,
            CMD_DALI_QUERY_DTR_2 = 157,
            CMD_DALI_QUERY_RANDOM_ADDRESS_H = 194,
            CMD_DALI_QUERY_RANDOM_ADDRESS_M = 195,
            CMD_DALI_QUERY_RANDOM_ADDRESS_L = 196,
            CMD_DALI_READ_MEMORY_LOCATION = 197,
            CMD_DALI_TERMINATE = 256,
            CMD_DALI_DATA_TRANSFER_REGISTER_0 = 257,
            CMD_DALI_INITIALISE = 258,
            CMD_DALI_RANDOMISE = 259,
            CMD_DALI_COMPARE = 260,
            CMD_DALI_WITHDRAW = 261,
            CMD_DALI_SEARCHADDR_H = 264,
            CMD_DALI_SEARCHADDR_M = 265,
            CMD_DALI_SEARCHADDR_L = 266,
            CMD_DALI_PROGRAM_SHORT_ADDRESS = 267,
            CMD_DALI_VERIFY_SHORT_ADDRESS = 268,
            CMD_DALI_QUERY_SHORT_ADDRESS = 269,

            CMD_DALI_DATA_TRANSFER_REGISTER_1 = 273,
            CMD_DALI_DATA_TRANSFER_REGISTER_2 = 274,
            CMD_DALI_WRITE_MEMORY_LOCATION = 275,
            CMD_DALI_WRITE_MEMORY_LOCATION_NO_REPLY = 276,

            CMD_BAG_GET_VERSION_NUMBER = 401,
            CMD_BAG_SET_BAUD_1200 = 403,
            CMD_BAG_GET_DALI_MODE = 405,
            CMD_BAG_ENABLE_DALI_BUS_POWER = 406,
            CMD_BAG_GET_DALI_BUS_POWER_STATUS = 407,

            CMD_BAG_SET_BAUD_1600 = 408,
            CMD_BAG_SET_BAUD_2400 = 409,
            CMD_BAG_SET_BAUD_4800 = 410,

            CMD_HED_START = 1280,
            CMD_HED_SAVE = 1281,
            CMD_HED_RESET = 1282,
            CMD_HED_DATA_MEMORY = 1284,
            CMD_HED_PROGRAM_MEMORY = 1285,
            CMD_HED_SEND_BLOCK_INDEX = 1286,
            CMD_HED_SEND_FIRMWARE_BYTE = 1287,
        }
    }
}
