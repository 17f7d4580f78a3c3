/*
 * Routes command ids to handler methods and runs them one at a time on a single background thread,
 * returning each result through an ICommandExecutedEventHandler. Callers queue an id and a byte
 * payload on a bounded static queue. sendCommandIgnoreAnswer returns at once, while the blocking
 * sendCommandReceiveAnswer waits for the queue to drain, arms the shared CallbackHandler,
 * enqueues, and then collects the frame the handler delivers back through that same
 * CallbackHandler. processQueue dequeues each element, looks up its callback in the static
 * _commands list and decrements pendingCommandCount when the callback ends. Most handlers check
 * the payload length, hold a CommandManager access key around bus work, and reply with one byte
 * where 0xFF means yes or success and 0x00 means no or failure; several public overrides do the
 * same bus work directly, without the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using _velrobex.lib.command_manager;
using _velrobex.lib.def;
using _velrobex.lib.enums;
using _velrobex.lib.firmware;
using _velrobex.lib.firmware_update_protocol;
using _velrobex.lib.parameter;

using Selnorel.lib.logger;
using Selnorel.lib.callback_handler;
using Selnorel.lib.interfaces;
using Selnorel.lib.device_manager;
using Selnorel.lib.protocol;
using System.Threading;

namespace _exeliqo.lib.core
{
    //**********************************
    public class ExeliqoCore : Exeliqo
    {
        /// <summary>
        /// Pause in milliseconds that processQueue takes after each executed element and between
        /// polls of an empty queue, so consecutive commands are spaced at least this far apart.
        /// </summary>
        private const byte CMD_SEND_INTERVAL_IN_MS = 1;
        /// <summary>
        /// Upper bound checked by addCommandToQueue; an element offered while 50 are already
        /// waiting is dropped without notice.
        /// </summary>
        private const uint NUM_MAX_COMMAND_QUEUE_ELEMENTS = 50;

        //**********************************
        //constructors
        //**********************************
        public ExeliqoCore()
        //initial values
        {
            // CommandManager is used through its type, so this logger assignment applies to every
            // user of it, not only to this instance.
            CommandManager.assignLogger(new MuteLogger()); //executed by CommandManager internally
            // _deviceManager is static, so each new ExeliqoCore replaces the DeviceManager that
            // handlers of all instances use from then on.
            _deviceManager = new DeviceManager();
            _deviceManager.assignLogger(new MuteLogger()); //executed by DeviceManager internally
            // Configures the one static CallbackHandler that all instances share, so every
            // construction sets this value again.
            _callbackHandler.setTimeoutAnswerFetched(2500);

            // registerCommands appends to the static _commands list, so each constructed instance
            // adds another full set; lookups go through List.Find, which returns the first entry
            // registered for an id.
            registerCommands();

            // The worker thread is static and started at most once while it is alive; later
            // instances find it running and reuse it, since processQueue never returns.
            if ((processQueueThread == null) || !processQueueThread.IsAlive)
            {
                processQueueThread = new Thread(new ThreadStart(processQueue));
                // Background, so the endless processQueue loop does not keep the process alive at
                // shutdown.
                processQueueThread.IsBackground = true;
                processQueueThread.Start();
                // Spins until the thread reports alive, so the constructor returns only once the
                // worker loop has been started.
                while (!processQueueThread.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
        }

        //**********************************
        //methods
        //**********************************
        override public void assignLogger(Logger pLogger)
        {
            // Stores the logger used by delegateCommandAnswer and by the handlers that report bad
            // payloads, and tags it with the caller name.
            _logger = pLogger;
            _logger.setCallerName("exeliqo_core");
        }

        //**********************************
        //
        // Commands
        //
        // prerequisites
        // - Try/Catch duty to be done by caller
        // - Logging of commands duty to be done by caller
        //
        //**********************************
        //**********************************
        private void registerCommands()
        //**********************************
        {
            // Each id is bound to one handler method of this instance; an id left out here has no
            // callback, so its queued element runs nothing and a blocking caller waiting on it
            // ends only by timeout.
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_0, new CommandCallback(cmdDaliDataTransferRegister0));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_QUERY_CONTENT_DTR0, new CommandCallback(cmdDaliQueryContentDtr0));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_1, new CommandCallback(cmdDaliDataTransferRegister1));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, new CommandCallback(cmdDaliReadMemoryLocation));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_VERSION_NUMBER, new CommandCallback(cmdDaliQueryVersionNumber));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_ERROR, new CommandCallback(cmdError));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_SCAN_DALI_BUS, new CommandCallback(cmdScan));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_ADDRESS_DEVICES, new CommandCallback(cmdAddressDevices));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_ERASE_SHORT_ADDRESS, new CommandCallback(cmdEraseShortAddress));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_GET_SCAN_PROCESS_IN_PERCENT, new CommandCallback(cmdGetScanProcessInPercent));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_UPDATE_FIRMWARE, new CommandCallback(cmdUpdateFirmware));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED, new CommandCallback(cmdIsAnyDeviceConnected));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_IS_INTERFACE_CONNECTED, new CommandCallback(cmdIsInterfaceConnected));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_IS_SINGLE_DEVICE_CONNECTED, new CommandCallback(cmdIsSingleDeviceConnected));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_ADDRESSING_IS_RUNNING, new CommandCallback(cmdAddressingIsRunning));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_ADD_DEVICE, new CommandCallback(cmdAddDevice));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_REMOVE_DEVICE, new CommandCallback(cmdRemoveDevice));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_REMAINING_DURATION_IN_SECONDS, new CommandCallback(cmdGetFirmwareUpdateRemainingDurationInSeconds));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_PROGRESS_IN_PERCENT, new CommandCallback(cmdGetFirmwareUpdateProgressInPercent));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_GET_NUM_CONNECTED_DEVICES, new CommandCallback(cmdGetNumConnectedDevices));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_CLEAR_DEVICES, new CommandCallback(cmdClearDevices));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_IS_ADDRESS_RESOLVING_RUNNING, new CommandCallback(cmdIsAddressResolvingRunning));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_RESOLVE_DUPLICATE_ADDRESSES, new CommandCallback(cmdResolveDuplicateAddresses));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DUPLICATE_ADDRESS_FOUND, new CommandCallback(cmdDuplicateAddressFound));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_SEND_MEMORY_BANK_UNLOCK_KEY, new CommandCallback(cmdSendMemoryBankUnlockKey));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_WRITE_MEMORY_LOCATION, new CommandCallback(cmdWriteMemoryLocation));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_ENABLE_WRITE_MEMORY, new CommandCallback(cmdEnableWriteMemory));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_GET_DEVICE_ADDRESSES, new CommandCallback(cmdGetDeviceAddresses));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DETECT_DUPLICATE_SHORT_ADDRESSES, new CommandCallback(cmdDetectDuplicateShortAddresses));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_IS_DUPLICATE_ADDRESS_DETECTION_RUNNING, new CommandCallback(cmdIsDuplicateAddressDetectionRunning));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_SET_COMMUNICATOR, new CommandCallback(cmdSetCommunicator));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_SET_BAG_DALI_BAUD, new CommandCallback(cmdSetBagDaliBaud));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DAPC, new CommandCallback(cmdDapc));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_LAMP_POWER_ON, new CommandCallback(cmdDaliQueryLampPowerOn));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_DALI_OFF, new CommandCallback(cmdDaliOff));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_SEND_BYTES, new CommandCallback(cmdSendBytes));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_HED_RESET, new CommandCallback(cmdHedReset));
            registerCommand(EExeliqoCommands.CMD_EXELIQO_HED_START, new CommandCallback(cmdHedStart));
        }

        //**********************************
        private static void registerCommand(EExeliqoCommands pId, CommandCallback pCallback)
        //**********************************
        {
            // The delegate inside Command keeps a reference to the instance whose method was
            // registered.
            Command c = new Command(pId, pCallback);
            _commands.Add(c);
        }

        //**********************************
        private static void executeCommand(EExeliqoCommands pCmd, byte[] pPayload, ICommandExecutedEventHandler pEventHandler)
        //**********************************
        {
            // Null when the id was never registered, because Find on a list of structs returns
            // default(Command), whose callback is null; such an element is consumed silently.
            CommandCallback cb = getCommandCallbackById(pCmd);
            if (cb != null)
            {
                // The handler receives the event handler given at enqueue time; for blocking sends
                // this is the shared CallbackHandler, whose notification releases the waiting
                // sender.
                cb(pEventHandler, pPayload);
            }
        }

        //**********************************
        private static CommandCallback getCommandCallbackById(EExeliqoCommands pId)
        //**********************************
        {
            return (_commands.Find(x => x.cmd == pId).callback);
        }

        //**********************************
        /// <summary>
        /// Busy wait until command queue is empty and no command is executing.
        /// </summary>
        public static void waitForEmptyCommandQueue()
        //**********************************
        {
            // CompareExchange with equal comparand and new value is an atomic read; the counter
            // reaches zero only after processQueue's finally has run for every counted element, so
            // a command that has left the queue but is still running keeps this loop waiting,
            // checking every 10 ms.
            while (Interlocked.CompareExchange(ref pendingCommandCount, 0, 0) > 0)
            {
                Thread.Sleep(10);
            }
        }
        //**********************************
        private static void addCommandToQueue(EExeliqoCommands pId, byte[] pData, ICommandExecutedEventHandler pEventHandler)
        //**********************************
        {
            // Elements beyond the limit are neither counted nor queued, so they never run and
            // never delay waitForEmptyCommandQueue.
            if (commandQueue.Count < NUM_MAX_COMMAND_QUEUE_ELEMENTS)
            {
                // Counted before it is enqueued, so the worker can never decrement for an element
                // not yet counted; a waiter that reads zero therefore knows nothing is queued or
                // running.
                Interlocked.Increment(ref pendingCommandCount);
                commandQueue.Enqueue(new CommandQueueElement(pId, pData, pEventHandler));
            }
        }

        //**********************************
        /// <summary>
        /// Callable by external caller
        /// 
        /// Send command and wait for answer (blocking)
        /// </summary>
        protected byte[] sendCommandReceiveAnswer(EExeliqoCommands pId, byte[] pData, ICommandExecutedEventHandler pEventHandler)
        //**********************************
        {
            // Stays null when the wait times out, which is how callers of this method detect a
            // failed or unanswered command.
            byte[] rxBytes = null;

            // Serializes blocking senders, since all of them arm and read the single static
            // CallbackHandler.
            lock (sendCommandLock)
            {
                // Draining first also makes the element enqueued below the next one executed,
                // after any long-running handler such as a firmware update or scan has returned.
                waitForEmptyCommandQueue(); //so that there are no pending commands in the queue
                                            //
                                            //      arm callbackHandler for trigger
                                            //      enqueue element to be executed as next element
                                            //      waitUntilCallbackTriggered
                                            //
                _callbackHandler.armCallbackTrigger();
                // If the queue is full here the element is dropped and the wait below ends only by
                // timeout.
                addCommandToQueue(pId, pData, pEventHandler);
                // True means timeout, as the branches below show; otherwise the wait was ended by
                // the handler's delegateCommandAnswer call.
                Boolean timeout = _callbackHandler.waitUntilCallbackTriggered();
                if (!timeout)
                {
                    // The frame the handler passed on, which is itself null for handlers that
                    // always answer null, such as the DAPC and communicator commands.
                    rxBytes = _callbackHandler.getAnswerFrame();
                }
                else
                {
                    //Timeout; command did not get executed -> discard answer!
                    _callbackHandler.getAnswerFrame();
                }
            }

            return (rxBytes);
        }

        protected override byte[] sendCommandReceiveAnswer(EExeliqoCommands pId, byte[] pData = null)
        {
            // Routes the answer to the shared CallbackHandler, so the handler's reply is what
            // releases the blocking wait.
            return (sendCommandReceiveAnswer(pId, pData, _callbackHandler));
        }

        /// <summary>
        /// Callable by external caller
        /// 
        /// Send command but do not wait for an answer (non-blocking)
        /// </summary>
        /// <param name="pId">Exeliqo-CLI command</param>
        /// <param name="pData">Payload</param>
        protected override void sendCommandIgnoreAnswer(EExeliqoCommands pId, byte[] pData = null)
        {
            // Passes no event handler, so when the command runs delegateCommandAnswer only logs
            // the missing-handler message; this call returns as soon as the element is queued or
            // dropped.
            addCommandToQueue(pId, pData, null);
        }

        /// <summary>
        /// Callable by internal caller.
        /// 
        /// Send command but do not wait for an answer (non-blocking)
        /// </summary>
        /// <param name="pId">Exeliqo-CLI command</param>
        /// <param name="pData">Payload</param>
        /// <param name="pEventHandler">Application to be notified after command execution</param>
        internal void sendCommandIgnoreAnswer(EExeliqoCommands pId, byte[] pData, ICommandExecutedEventHandler pEventHandler)
        {
            // The given handler is notified from the worker thread, not the calling thread, once
            // the command has run.
            addCommandToQueue(pId, pData, pEventHandler);
        }

        //**********************************
        private static void processQueue()
        //**********************************
        {
            // Runs on the background thread for the whole process lifetime and is the only
            // consumer of commandQueue, so commands run strictly one after another in enqueue
            // order.
            while (true) //DALI sequencer shall never terminate
            {
                while (commandQueue.Count > 0)
                {
                    CommandQueueElement e;
                    if (commandQueue.TryDequeue(out e))
                    {
                        try
                        {
                            // A handler that throws is abandoned without any answer, so a blocking
                            // sender waits until its timeout; catching keeps the worker alive for
                            // later elements.
                            executeCommand(e.id, e.data, e.eventHandler);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Decremented in finally so a throwing handler still lets
                            // waitForEmptyCommandQueue finish; without it every later blocking
                            // send would wait forever.
                            Interlocked.Decrement(ref pendingCommandCount);
                        }
                    }
                    // Pause after each element, even while more are waiting.
                    Thread.Sleep(CMD_SEND_INTERVAL_IN_MS);
                }

                // Idle poll interval while the queue is empty.
                Thread.Sleep(CMD_SEND_INTERVAL_IN_MS);
            }
        }

        //==================================
        // commands
        //==================================

        //**********************************
        private void delegateCommandAnswer(ICommandExecutedEventHandler pEventHandler, EExeliqoCommands pCmd, byte[] pAnswer)
        //**********************************
        {
            // A null handler comes from the protected sendCommandIgnoreAnswer; the answer is then
            // discarded and only a log line is written.
            if (pEventHandler != null)
            {
                // Called on the worker thread; for CallbackHandler this hands the answer to the
                // blocked sendCommandReceiveAnswer.
                pEventHandler.commandExecutedEvent(pCmd, pAnswer);
            }
            else
            {
                _logger.log("No command executed event handler assigned to exeliqo core!", 390, true);
            }
        }

        //**********************************
        private void cmdAddressingIsRunning(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // One-byte answer that stays 0x00 unless the condition holds; the status handlers
            // below share this 0xFF-true, 0x00-false encoding.
            byte[] answer = new byte[1];

            // Read without an access key, so it reports the flag as it is at the moment the queued
            // element runs.
            if (_deviceManager.AddressingRunning)
            {
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_ADDRESSING_IS_RUNNING, answer);
        }

        //**********************************
        public override Boolean isInterfaceConnected()
        //**********************************
        {
            // Needs no access key, unlike the device queries that follow.
            return (CommandManager.Connected);
        }

        //**********************************
        private void cmdIsInterfaceConnected(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            if (CommandManager.Connected)
            {
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_IS_INTERFACE_CONNECTED, answer);
        }

        //**********************************
        public override Boolean isAnyDeviceConnected()
        //**********************************
        {
            Boolean connected = false;

            // requestAccess yields the key that the bus calls take, or null when access is not
            // granted; on null the method reports false without touching the bus.
            String key = CommandManager.requestAccess();
            if (key != null)
            {
                connected = _deviceManager.isAnyDeviceConnected(key);
                // Released right after the query; the other key-taking methods here pair
                // requestAccess and releaseAccess the same way.
                CommandManager.releaseAccess(key);
            }

            return (connected);
        }

        //**********************************
        private void cmdIsAnyDeviceConnected(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Same access pattern as isAnyDeviceConnected; no access also yields 0x00, so it
            // cannot be told apart from no device found.
            String key = CommandManager.requestAccess();
            if (key != null)
            {
                if (_deviceManager.isAnyDeviceConnected(key))
                {
                    answer[0] = 0xFF;
                }
                CommandManager.releaseAccess(key);
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED, answer);
        }

        //**********************************
        public override Boolean isSingleDeviceConnected()
        //**********************************
        {
            Boolean connected = false;

            // On null key the result stays false, as for isAnyDeviceConnected.
            String key = CommandManager.requestAccess();
            if (key != null)
            {
                connected = _deviceManager.isSingleDeviceConnected(key);
                CommandManager.releaseAccess(key);
            }

            return (connected);
        }

        //**********************************
        private void cmdIsSingleDeviceConnected(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // Answer 0xFF only when the DeviceManager confirms a single device under the
                // granted key.
                if (_deviceManager.isSingleDeviceConnected(key))
                {
                    answer[0] = 0xFF;
                }
                CommandManager.releaseAccess(key);
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_IS_SINGLE_DEVICE_CONNECTED, answer);
        }

        //**********************************
        private void cmdDaliQueryVersionNumber(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Payload must be exactly one byte, forwarded as the query's first argument; any other
            // length leaves the answer at 0x00.
            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    byte[] tmp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_DALI_QUERY_VERSION_NUMBER, data[0], 0x00, key);
                    // The extracted reply byte is passed through unchanged, with no separate
                    // validity check of the frame.
                    answer[0] = FrameManager.getDaliAnswerByte(tmp);
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_VERSION_NUMBER, answer);
        }

        //**********************************
        public override byte[] readMemoryLocation(byte pAddress, byte pMemoryBank, byte pOffset, byte pLength)
        //**********************************
        {
            // Null when no access key is granted; otherwise whatever
            // CommandManager.readMemoryLocation returns.
            byte[] answer = null;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                answer = CommandManager.readMemoryLocation(pAddress, pMemoryBank, pOffset, pLength, key);
                CommandManager.releaseAccess(key);
            }

            return (answer);
        }
        
        //**********************************
        private void cmdDaliReadMemoryLocation(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = null;

            // Expects exactly four bytes, forwarded in order as address, memory bank, offset and
            // length; otherwise the answer is null rather than a zero byte.
            if ((data != null) && (data.Length == 4))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    answer = CommandManager.readMemoryLocation(data[0], data[1], data[2], data[3], key);
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, answer);
        }

        //**********************************
        public override void writeDtr0(byte pValue)
        //**********************************
        {
            // Writes without requesting an access key, unlike the read methods.
            CommandManager.dali_WriteDtr0(pValue);
        }

        //**********************************
        private void cmdDaliDataTransferRegister0(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Accepts any non-empty payload and uses only its first byte; 0xFF only says the write
            // was issued, since the write returns nothing to check.
            if ((data != null) && (data.Length > 0))
            {
                CommandManager.dali_WriteDtr0(data[0]);
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_0, answer);
        }

        //**********************************
        public override byte[] readDtr0(byte pAddress)
        //**********************************
        {
            byte[] answer = null;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // Null when no access key is granted.
                answer = CommandManager.dali_ReadDtr0(pAddress, key);
                CommandManager.releaseAccess(key);
            }

            return (answer);
        }

        //**********************************
        private void cmdDaliQueryContentDtr0(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = null;

            // Only the first byte is used, as the address argument; an empty payload or refused
            // access gives a null answer.
            if ((data != null) && (data.Length > 0))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    answer = CommandManager.dali_ReadDtr0(data[0], key);
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_QUERY_CONTENT_DTR0, answer);
        }

        //**********************************
        public override void writeDtr1(byte pValue)
        //**********************************
        {
            // Like writeDtr0, writes without an access key.
            CommandManager.dali_WriteDtr1(pValue);
        }

        //**********************************
        private void cmdDaliDataTransferRegister1(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Same rules as the DTR0 write: first byte used, 0xFF means issued, not confirmed.
            if ((data != null) && (data.Length > 0))
            {
                CommandManager.dali_WriteDtr1(data[0]);
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_1, answer);
        }

        //**********************************
        private void cmdUpdateFirmware(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            //Irrespective of whether there is a connection or not, the callback will be triggered, so that the caller can be re-enabled.
            //In here, the command application is finished, no matter if there is a link or not, or the update process is still running.
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_UPDATE_FIRMWARE, null);

            // Decoded with Def.ENCODING as JSON text; this runs after the answer was sent, so a
            // malformed payload throws into processQueue's catch with the caller already released.
            if ((data != null) && (data.Length > 0))
            {
                FirmwareInfo_t fwInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<FirmwareInfo_t>(Def.ENCODING.GetString(data));

                // updateFirmware runs on the worker thread, so until it returns later queued
                // elements, including progress queries, wait, and pendingCommandCount stays above
                // zero, holding every blocking sender in waitForEmptyCommandQueue.
                _deviceManager.updateFirmware(fwInfo.GTIN, (uint)fwInfo.ProtocolId, fwInfo.PathToUpdateFile);
            }
        }

        //**********************************
        private void cmdError(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Only logs; the caller gets a null answer.
            _logger.log(EExeliqoCommands.CMD_EXELIQO_ERROR.ToString() + " has been called!", 718, true);

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_ERROR, null); //caller expects an answer, but there is none!
        }

        //**********************************
        private void cmdDaliOff(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = null;

            if ((data != null) && (data.Length == 1))
            {
                // Sent without an access key and without waiting for a reply; 0xFF reports only
                // that the command was sent.
                CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DALI_OFF, data[0], 0xFF);
                answer = new byte[1] { 0xFF };
            }
            else
            {
                // Wrong payload length answers 0x00 and sends nothing.
                answer = new byte[1];
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_OFF, answer);
        }

        //**********************************
        private void cmdHedReset(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    // Unlike cmdDaliOff, this send is made under an access key; 0xFF again means
                    // only that it was sent.
                    CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_HED_RESET, data[0], 0xFF, key);
                    answer = new byte[1] { 0xFF };
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_HED_RESET, answer);
        }

        //**********************************
        private void cmdHedStart(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    byte[] tmp = CommandManager.sendCommandReceiveFrame(CommandManager.ECommands.CMD_HED_START, data[0], 0xFF, key);
                    // The frame is checked before its answer byte is read; 0xFF only when the
                    // frame is valid and that byte is zero.
                    if (FrameManager.validAnswerReceived(tmp))
                    {
                        if (FrameManager.getDaliAnswerByte(tmp) == 0) //if not invalid answer from HW
                        {
                            answer = new byte[1] { 0xFF };
                        }
                    }
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_HED_START, answer);
        }

        //**********************************
        public override void clearDevices()
        //**********************************
        {
            // Direct call without the queue; the queued variant below does the same and answers
            // null.
            _deviceManager.clearDevices();
        }

        //**********************************
        private void cmdClearDevices(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            _deviceManager.clearDevices();
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_CLEAR_DEVICES, null); //caller expects an answer, but there is none!
        }

        //**********************************
        private void cmdGetNumConnectedDevices(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // The cast keeps only the low 8 bits, so 256 devices are reported as 0 and 300 as 44.
            byte value = (byte)_deviceManager.Devices.Count;
            byte[] array = new byte[1];
            array[0] = value;
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_GET_NUM_CONNECTED_DEVICES, array);
        }

        //**********************************
        private void cmdGetFirmwareUpdateProgressInPercent(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // The progress byte is passed on as reported.
            byte value = Fup.CurrentProgress;
            byte[] array = new byte[1];
            array[0] = value;
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_PROGRESS_IN_PERCENT, array);
        }

        //**********************************
        private void cmdGetFirmwareUpdateRemainingDurationInSeconds(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            uint value = Fup.RemainingDurationInSeconds;
            byte[] array = new byte[4];
            // Little-endian, lowest byte first: 300 seconds, 0x0000012C, becomes {0x2C, 0x01,
            // 0x00, 0x00}.
            array[0] = (byte)(0x000000FF & value);
            array[1] = (byte)((0x0000FF00 & value) >> 8);
            array[2] = (byte)((0x00FF0000 & value) >> 16);
            array[3] = (byte)((0xFF000000 & value) >> 24);
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_FIRMWARE_UPDATE_REMAINING_DURATION_IN_SECONDS, array);
        }

        //**********************************
        private void cmdScan(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // The answer goes out before the scan starts, so a blocking caller returns at once;
            // scan then runs on the worker thread and queued elements wait until it returns.
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_SCAN_DALI_BUS, new byte[] { 0xFF });
            _deviceManager.scan(true);
        }

        //**********************************
        private void cmdAddressDevices(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_ADDRESS_DEVICES, null);

            // A single-byte payload is forwarded to address; any other payload, including null,
            // uses 0. The null answer was already sent above.
            if ((data != null) && (data.Length == 1))
            {
                _deviceManager.address(data[0]);
            }
            else
            {
                _deviceManager.address(0) ;
            }
        }

        //**********************************
        private void cmdGetScanProcessInPercent(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Reads the DeviceManager's progress byte without an access key.
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_GET_SCAN_PROCESS_IN_PERCENT, new byte[] { _deviceManager.scanProgressInPercent });
        }

        //**********************************
        public override Boolean eraseShortAddress(byte pAddress = 0xFF)
        //**********************************
        {
            Boolean success = false;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // False when access is refused or the erase reports failure.
                success = CommandManager.eraseShortAddress(pAddress, key);
                CommandManager.releaseAccess(key);
            }

            return (success);
        }

        //**********************************
        private void cmdEraseShortAddress(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Exactly one byte, forwarded as the address; other lengths are logged and answered
            // with 0x00.
            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    if (CommandManager.eraseShortAddress(data[0], key))
                    {
                        answer[0] = 0xFF;
                    }
                    CommandManager.releaseAccess(key);
                }
            }
            else
            {
                _logger.log("Invalid number of parameters (# != 1)!", 983, true);
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_ERASE_SHORT_ADDRESS, answer);
        }

        //**********************************
        public override byte[] sendBytes(byte[] pBytes)
        //**********************************
        {
            byte[] byteArray = null;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // Forwards the raw bytes as a frame and returns the received frame; null when
                // access is refused.
                byteArray = CommandManager.sendCommandReceiveFrame(pBytes, key);
                CommandManager.releaseAccess(key);
            }

            return (byteArray);
        }

        //**********************************
        private void cmdSendBytes(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] byteArray = null;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // The payload is not length-checked and is passed on as is, null included.
                byteArray = CommandManager.sendCommandReceiveFrame(data, key);
                CommandManager.releaseAccess(key);
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_SEND_BYTES, byteArray);
        }

        //**********************************
        private void cmdDaliQueryLampPowerOn(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // One byte, forwarded as the address; 0xFF only when the query reports lamp power on.
            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    bool lampPowerOn = CommandManager.dali_QueryLampPowerOn(data[0], key);
                    if (lampPowerOn)
                    {
                        answer[0] = 0xFF;
                    }
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_QUERY_LAMP_POWER_ON, answer);
        }

        //**********************************
        private void cmdDapc(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Exactly two bytes, forwarded in order as the command's two arguments; the answer is
            // always null, so a blocking caller cannot tell whether anything was sent.
            if ((data != null) && (data.Length == 2))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    CommandManager.sendCommandIgnoreAnswer(CommandManager.ECommands.CMD_DAPC, data[0], data[1], key);
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DAPC, null);
        }

        //**********************************
        private void cmdSetBagDaliBaud(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            if ((data != null) && (data.Length > 0))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    try
                    {
                        // data[0] is turned into decimal text and parsed into DaliBaud; Enum.Parse
                        // accepts a numeric string even when no member has that value, and such a
                        // value reaches the switch with no matching case.
                        DaliBaud baud = (DaliBaud)Enum.Parse(typeof(DaliBaud), data[0].ToString());
                        // Preset to the 1200 command, which is then used for BAUD_1200 and for any
                        // parsed value no case matches.
                        CommandManager.ECommands cmd = CommandManager.ECommands.CMD_BAG_SET_BAUD_1200;
                        switch (baud)
                        {
                            case DaliBaud.BAUD_1600:
                                {
                                    cmd = CommandManager.ECommands.CMD_BAG_SET_BAUD_1600;
                                    break;
                                }
                            case DaliBaud.BAUD_2400:
                                {
                                    cmd = CommandManager.ECommands.CMD_BAG_SET_BAUD_2400;
                                    break;
                                }
                            case DaliBaud.BAUD_4800:
                                {
                                    cmd = CommandManager.ECommands.CMD_BAG_SET_BAUD_4800;
                                    break;
                                }
                            case DaliBaud.BAUD_1200:
                                {
                                    break;
                                }
                        }

                        byte[] rxBytes = CommandManager.sendCommandReceiveFrame(cmd, 0x00, 0x00, key);
                        if (FrameManager.frameIsValid(rxBytes))
                        {
                            // Success needs a valid frame whose byte at index 2 is 3 and whose
                            // byte at index 3 echoes the requested value data[0].
                            if ((rxBytes[2] == 3) && (rxBytes[3] == data[0]))
                            {
                                answer[0] = 0xFF;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The key is released in finally even when parsing or the exchange throws;
                        // no other handler in this class guards its release this way.
                        CommandManager.releaseAccess(key);
                    }
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_SET_BAG_DALI_BAUD, answer);
        }

        //**********************************
        public override void setCommunicator(CommunicatorType pType, List<Parameter> pParameter)
        //**********************************
        {
            // Direct call; the queued variant takes the same settings as JSON.
            CommandManager.setCommunicator(pType, pParameter);
        }

        //**********************************
        private void cmdSetCommunicator(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            if ((data != null) && (data.Length > 0))
            {
                // JSON text decoded with Def.ENCODING; a malformed payload throws into
                // processQueue's catch before the answer line, so a blocking caller times out.
                CommandManager.CommunicatorSetup cS = Newtonsoft.Json.JsonConvert.DeserializeObject<CommandManager.CommunicatorSetup>(Def.ENCODING.GetString(data));
                CommandManager.setCommunicator(cS.CommunicatorType, cS.Parameter);
            }

            // Always null, even when the payload was empty and nothing changed.
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_SET_COMMUNICATOR, null);
        }

        //**********************************
        private void cmdIsDuplicateAddressDetectionRunning(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // 0xFF while the DeviceManager reports duplicate detection running.
            if (_deviceManager.DuplicateAddressDetectionRunning)
            {
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_IS_DUPLICATE_ADDRESS_DETECTION_RUNNING, answer);
        }

        //**********************************
        private void cmdDetectDuplicateShortAddresses(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Runs before the answer is delivered, so a blocking caller is held until
            // detectDuplicates returns, unlike cmdScan, which answers first.
            _deviceManager.detectDuplicates();
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DETECT_DUPLICATE_SHORT_ADDRESSES, null);
        }

        //**********************************
        private void cmdGetDeviceAddresses(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // The byte array is passed on exactly as the DeviceManager returns it.
            byte[] answer = _deviceManager.getDeviceAddresses();

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_GET_DEVICE_ADDRESSES, answer);
        }

        //**********************************
        private void cmdEnableWriteMemory(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Exactly one byte, forwarded under an access key; other lengths are logged, and the
            // answer is null in every case.
            if ((data != null) && (data.Length == 1))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    CommandManager.dali_EnableWriteMemory(data[0], key);
                    CommandManager.releaseAccess(key);
                }
            }
            else
            {
                _logger.log("Invalid number of parameters (# != 1)!", 1254, true);
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DALI_ENABLE_WRITE_MEMORY, null);
        }

        //**********************************
        public override Boolean writeMemoryLocation(byte pValue, DaliEdition pDaliEdition, Boolean pSingleEcg = false)
        //**********************************
        {
            Boolean success = false;

            String key = CommandManager.requestAccess();
            if (key != null)
            {
                // DALI_II writes without a reply and reports success unconditionally; every other
                // value, including undefined ones, takes the DALI-1 path.
                switch (pDaliEdition)
                {
                    case DaliEdition.DALI_II: //DALI-2
                        {
                            CommandManager.dali_WriteMemoryLocationNoReply(pValue, key);

                            success = true; //best possible result without even trying to check

                            break;
                        }
                    default: //DALI-1
                        {
                            byte[] rxBytes = CommandManager.dali_WriteMemoryLocation(pValue, key);
                            // With pSingleEcg false any received answer counts; with it true and
                            // pValue 0x2A, the reply byte must also be 0x2A.
                            success = (FrameManager.answerReceived(rxBytes) && (!pSingleEcg || (FrameManager.getDaliAnswerByte(rxBytes) == pValue)));
                            break;
                        }
                }
                CommandManager.releaseAccess(key);
            }

            return (success);
        }

        //**********************************
        private void cmdWriteMemoryLocation(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // Three bytes: value to write, DALI edition, single-ECG flag.
            if ((data != null) && (data.Length == 3))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    // Cast directly, so an undefined edition byte falls to the DALI-1 default.
                    DaliEdition daliEdition = (DaliEdition)data[1];
                    // Only exactly 1 enables the echo check; 0x02 or 0xFF count as false.
                    Boolean singleEcg = (data[2] == 1);

                    switch (daliEdition)
                    {
                        case DaliEdition.DALI_II: //DALI-2
                            {
                                CommandManager.dali_WriteMemoryLocationNoReply(data[0], key);

                                answer[0] = 0xFF; //best possible result without even trying to check

                                break;
                            }
                        default: //DALI-1
                            {
                                byte[] rxBytes = CommandManager.dali_WriteMemoryLocation(data[0], key);
                                // Same success rule as writeMemoryLocation, encoded as 0xFF or
                                // 0x00.
                                if (FrameManager.answerReceived(rxBytes) && (!singleEcg || (FrameManager.getDaliAnswerByte(rxBytes) == data[0])))
                                {
                                    answer[0] = 0xFF;
                                }
                                break;
                            }
                    }
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_WRITE_MEMORY_LOCATION, answer);
        }

        //**********************************
        private void cmdResolveDuplicateAddresses(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Runs before the answer, so a blocking caller waits until resolve returns; the answer
            // is always null.
            _deviceManager.resolve();
            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_RESOLVE_DUPLICATE_ADDRESSES, null);
        }

        //**********************************
        private void cmdSendMemoryBankUnlockKey(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            // Exactly three bytes are needed; other lengths send nothing, yet still answer null.
            if ((data != null) && (data.Length == 3))
            {
                String key = CommandManager.requestAccess();
                if (key != null)
                {
                    // Combined big-endian into 24 bits: {0x12, 0x34, 0x56} becomes 0x00123456.
                    UInt32 unlockKey = (UInt32)((data[0] << 16) | (data[1] << 8) | (data[2]));
                    CommandManager.sendMemoryBankUnlockKey(unlockKey, key);
                    CommandManager.releaseAccess(key);
                }
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_SEND_MEMORY_BANK_UNLOCK_KEY, null);
        }

        //**********************************
        private void cmdDuplicateAddressFound(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // 0xFF while the DeviceManager reports duplicates found.
            if (_deviceManager.DuplicatesFound)
            {
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_DUPLICATE_ADDRESS_FOUND, answer);
        }

        //**********************************
        private void cmdIsAddressResolvingRunning(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // 0xFF while address resolving is reported running.
            if (_deviceManager.ResolvingRunning)
            {
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_IS_ADDRESS_RESOLVING_RUNNING, answer);
        }

        //**********************************
        private void cmdAddDevice(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // The payload is seven bytes: a short address followed by a 6-byte GTIN in order.
            // 0xFF means the entry was stored locally; no bus traffic happens.
            if ((data != null) && (data.Length == 7))
            {
                // Copies payload bytes 1 to 6 into a separate array, so the stored GTIN does not
                // share the payload buffer.
                byte[] gtin = new byte[6];
                gtin[0] = data[1];
                gtin[1] = data[2];
                gtin[2] = data[3];
                gtin[3] = data[4];
                gtin[4] = data[5];
                gtin[5] = data[6];
                _deviceManager.storeDevice(data[0], gtin);
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_ADD_DEVICE, answer);
        }

        //**********************************
        private void cmdRemoveDevice(ICommandExecutedEventHandler pEventHandler, byte[] data)
        //**********************************
        {
            byte[] answer = new byte[1];

            // One byte, the address passed to removeDevice; 0xFF only says the removal was
            // requested.
            if ((data != null) && (data.Length == 1))
            {
                _deviceManager.removeDevice(data[0]);
                answer[0] = 0xFF;
            }

            delegateCommandAnswer(pEventHandler, EExeliqoCommands.CMD_EXELIQO_REMOVE_DEVICE, answer);
        }

        //**********************************
        //fields
        //**********************************
        private static CallbackHandler _callbackHandler = new CallbackHandler(1500);
        /// <summary>
        /// Replaced by each constructor and shared through this static field, so handlers of every
        /// instance act on the most recently created DeviceManager.
        /// </summary>
        private static DeviceManager _deviceManager = null;
        /// <summary>
        /// Checked by the constructor so only one worker runs processQueue.
        /// </summary>
        private static Thread processQueueThread = null;
        /// <summary>
        /// Thread-safe queue filled from any caller thread and drained only by processQueue.
        /// </summary>
        private static ConcurrentQueue<CommandQueueElement> commandQueue = new ConcurrentQueue<CommandQueueElement>();
        /// <summary>
        /// Elements enqueued but not yet finished; changed and read only through Interlocked.
        /// </summary>
        private static int pendingCommandCount = 0;
        /// <summary>
        /// Guards the arm-enqueue-wait sequence in sendCommandReceiveAnswer.
        /// </summary>
        private static readonly object sendCommandLock = new object();
        /// <summary>
        /// Filled by registerCommands and searched by getCommandCallbackById on the worker thread.
        /// </summary>
        private static List<Command> _commands = new List<Command>();

        //**********************************
        private struct CommandQueueElement
        //**********************************
        {
            /// <summary>
            /// One queued request; the payload array is held by reference, so changing it after
            /// enqueueing changes what the handler sees.
            /// </summary>
            private EExeliqoCommands _cmdId;
            private byte[] _data;
            private ICommandExecutedEventHandler _eventHandler;

            public CommandQueueElement(EExeliqoCommands pId, byte[] pData, ICommandExecutedEventHandler pEventHandler)
            {
                _cmdId = pId;
                _data = pData;
                _eventHandler = pEventHandler;
            }

            public EExeliqoCommands id
            {
                get { return (_cmdId); }
            }

            public byte[] data
            {
                get { return (_data); }
            }

            public ICommandExecutedEventHandler eventHandler
            {
                get { return (_eventHandler); }
            }
        }

        //**********************************
        private struct Command
        //**********************************
        {
            /// <summary>
            /// Pairs an id with its handler; default(Command) has a null callback, which
            /// executeCommand treats as unregistered.
            /// </summary>
            private EExeliqoCommands _cmd;
            private CommandCallback _callback;

            public Command(EExeliqoCommands pCmd, CommandCallback pCallback)
            {
                _cmd = pCmd;
                _callback = pCallback;
            }

            public EExeliqoCommands cmd
            {
                get { return (_cmd); }
            }

            public CommandCallback callback
            {
                get { return (_callback); }
            }
        }

        /// <summary>
        /// Signature of every handler: the handler to notify and the raw payload, which may be
        /// null.
        /// </summary>
        public delegate void CommandCallback(ICommandExecutedEventHandler pEventHandler, byte[] payload);
    }
}
