/*
 * Sends commands over a named pipe and waits for their answers. A caller of
 * sendCommandReceiveAnswer claims the client by moving the shared state from READY to WRITE, arms
 * the callback handler and queues the command. A background thread dequeues commands while the
 * state is WRITE, packs them as JSON, has the protocol frame them and writes them with Send, which
 * starts an asynchronous read. Bytes read go to the protocol, whose frame event decodes the JSON
 * and passes the answer to the callback handler the caller is waiting on. ReadCallback,
 * TimeoutCheck or an error returns the state to READY, and the pipe is recreated after each
 * command.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using Selnorel.lib.logger;
using Selnorel.lib.interfaces;
using Selnorel.lib.callback_handler;
using _exeliqo.lib.core;
using System.Collections.Concurrent;
using _velrobex.lib.def;
using _velrobex.lib.protocol;
using Newtonsoft.Json;

namespace PipesClientTest
{
    public class PipeClient : Exeliqo
    {
        public NamedPipeClientStream pipeStream;

        /// <summary>
        /// Pause in milliseconds between queued commands, after each queue poll and after closing
        /// an old pipe in init.
        /// </summary>
        private const byte CMD_SEND_INTERVAL_IN_MS = 10;
        /// <summary>
        /// addCommandToQueue drops a command without notice once the queue holds this many
        /// elements.
        /// </summary>
        private const UInt32 NUM_MAX_COMMAND_QUEUE_ELEMENTS = 10;

        private int numCommandsSent = 0;

        private System.Threading.Timer TimeoutTimer;
        private DateTime LastRead;
        /// <summary>
        /// Serialises the READY to WRITE claim so only one caller at a time can start a command.
        /// </summary>
        private readonly object _stateClaimLock = new object();
        private const int READ_TIMEOUT_IN_MS = 1000;

        private StreamString stream;
        private CallbackHandler _callbackHandler = new CallbackHandler(2000);

        /// <summary>
        /// Static, so every instance uses the pipe name passed to the most recently constructed
        /// client.
        /// </summary>
        private static String _pipeName;

        /// <summary>
        /// Written by executeCommand on the queue thread just before sending and read by
        /// validateResponse, so an answer is only accepted for the command last sent.
        /// </summary>
        private static volatile EExeliqoCommands _currentCmd = EExeliqoCommands.CMD_EXELIQO_ERROR;
        
        /// <summary>
        /// A command moves the state READY, WRITE (caller claims), CONNECTING, CONNECTED, BUSY
        /// (read pending), then back to READY from the read callback, the timeout timer or an error
        /// path.
        /// </summary>
        private enum EState
        {
            WRITE,
            READ,
            BUSY,
            READY,
            CONNECTING,
            CONNECTED
        }
        private EState _state = EState.WRITE;

        private IProtocol _protocol = null;

        public PipeClient(String PipeName, IProtocol pProtocol) : base()
        {
            _pipeName = PipeName;
            _callbackHandler.setTimeoutAnswerFetched(3000);
            _callbackHandler.assignValidationHandler(validateResponse);

            _protocol = pProtocol;
            // parse is called from ReadCallback, so answers arrive in frameReceivedEvent on the
            // thread that completes the read.
            _protocol.assignFrameReceivedEventHandler(frameReceivedEvent);
            
            // spawn a thread which is able to process tasks
            processQueueThread = new Thread(processQueue);
            processQueueThread.IsBackground = true;
            processQueueThread.Start();
            
            // The pipe must exist before READY lets the first caller through.
            init();
            _state = EState.READY;
        }

        /// <summary>
        /// Accepts only a two-byte id with byte 1 as the high byte and byte 0 as the low byte; for
        /// example {0x05, 0x12} gives 0x1205, which must equal _currentCmd.
        /// </summary>
        private bool validateResponse(byte[] pCmdId)
        {
            bool rResult = false;

            if (pCmdId != null && pCmdId.Length == 2)
            {
                // pCmdId[0] contains the command id of the sender -> no matter if it's a request or answer. If the answer route id differs from the sender
                // we blame the sender (not me)
                if ((int)_currentCmd == (int)buildCommandId(pCmdId[1], new byte[] { pCmdId[0] }))
                {
                    rResult = true;
                }
            }

            return rResult;
        }

        private void initReadTimeout()
        {
            // Due time 0 makes the first check run at once, then every READ_TIMEOUT_IN_MS; the
            // client itself is passed as the callback state.
            TimeoutTimer
                = new System.Threading.Timer(
                       new TimerCallback(TimeoutCheck)
                       , this
                       , 0, READ_TIMEOUT_IN_MS);
        }

        /// <summary>
        /// Replaces the pipe with a fresh unconnected one, so each Send after a command has to
        /// connect again.
        /// </summary>
        private void init()
        {
            if (pipeStream != null)
            {
                pipeStream.Close();
                pipeStream.Dispose();

                Thread.Sleep(CMD_SEND_INTERVAL_IN_MS);
            }

            // "." is the local machine; the Asynchronous option is what lets Read use BeginRead.
            pipeStream = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            stream = new StreamString(ref pipeStream);

            // Resets LastRead so a timeout is measured from the new pipe.
            LastRead = DateTime.Now;
        }
        
        public override void assignLogger(Logger _pLogger)
        {
            _logger = _pLogger;
            _logger.setCallerName("exeliqo_client");
        }

        /// <summary>
        /// Command byte becomes the high byte and the first payload byte the low byte: cmd 0x12
        /// with payload {0x05} gives 0x1205; an empty payload gives 0xE000.
        /// </summary>
        private static UInt16 buildCommandId(byte pCmd, byte[] pPayload)
        {
            UInt16 rId = 0xE000;
            if (pPayload.Length >= 1)
            {
                rId = (UInt16)((pCmd << 8) | pPayload[0]);
            }

            return rId;
        }

        private void frameReceivedEvent(byte pCmd, byte[] pPayload)
        {
            _logger.log("------------------------------- EIP frame received!", 173, true);
            // The frame payload is the JSON text of a Payload_t; its Payload array starts with the
            // low byte of the command id.
            var _payload_t = JsonConvert.DeserializeObject<Payload_t>(Def.ENCODING.GetString(pPayload));

            for (int i = 0;i< _payload_t.Payload.Length; i++)
            {
                _logger.log(_payload_t.Payload[i].ToString(), 179, true);
            }

            if (_payload_t.Payload.Length>0)
            {
                // For pCmd 0x12 and Payload {0x05, 0xAA, 0xBB} the id is 0x1205 and the answer
                // {0xAA, 0xBB}; an empty Payload delivers nothing to the callback handler.
                EExeliqoCommands id         = (EExeliqoCommands)(pCmd << 8 | _payload_t.Payload[0]);
                Byte[]           answer     = new Byte[_payload_t.Payload.Length - 1];

                Array.Copy(_payload_t.Payload, 1, answer, 0, answer.Length);
                _callbackHandler.callbackFunc(id, answer);
            }
        }

        public void Send(byte[] SendStr, int TimeOut = READ_TIMEOUT_IN_MS)
        {
            try
            {
                _state = EState.CONNECTING;
                _logger.log("Trying to connect...", 207, true);

                if (!pipeStream.IsConnected)
                {
                    _logger.log("Pipe client connecting....", 212, true);
                    // Waits up to READ_TIMEOUT_IN_MS; a timeout throws and lands in the outer
                    // catch.
                    pipeStream.Connect(READ_TIMEOUT_IN_MS);
                    
                }

                _state = EState.CONNECTED;

                try
                {
                    stream.write(SendStr);
                    // Read sets BUSY, so the queue thread stops sending until the answer or the
                    // timeout brings the state back to READY.
                    Read(this);
                }
                catch (Exception e)
                {
                    _logger.log("[exception] 2 An exception occurred: " + e.Message, 230, true);
                    // Both failure paths rebuild the pipe and go READY so the next caller is not
                    // left waiting.
                    init();
                    _state = EState.READY;
                }
            }
            catch (Exception ex)
            {
                _logger.log("Connection timed out! " + ex.Message, 242, true);
                init();
                _state = EState.READY;
            }
        }

        private bool commandQueueIsEmpty()
        {
            return (commandQueue.Count == 0);
        }

        /// <summary>
        /// Polls every millisecond until the queue thread has taken every queued command.
        /// </summary>
        private void waitForEmptyCommandQueue()
        {
            do
            {
                Thread.Sleep(1);
            } while (!commandQueueIsEmpty());
        }

        private void addCommandToQueue(
                    EExeliqoCommands pId
                  , byte[] pData
            )
        {
            if (commandQueue.Count < NUM_MAX_COMMAND_QUEUE_ELEMENTS)
            {
                commandQueue.Enqueue(new CommandQueueElement(pId, pData));
            }
        }

        /// <summary>
        /// Blocks until the client is READY, claims it, queues the command and waits on the
        /// callback handler; returns null when no answer triggered it.
        /// </summary>
        protected override byte[] sendCommandReceiveAnswer(
                                    EExeliqoCommands pId
                                  , byte[]           pData = null
            )
        {
            byte[] rAnswer = null;

            lock (_stateClaimLock)
            {
                while (_state != EState.READY)
                {
                    Thread.Sleep(1);
                }
                _state = EState.WRITE;
            }

            try
            {

                waitForEmptyCommandQueue();

                // Armed before queuing, since the queue thread may send the command and an answer
                // may come back as soon as it is queued.
                _callbackHandler.armCallbackTrigger();
                addCommandToQueue(pId, pData);

                _callbackHandler.waitUntilCallbackTriggered();
                if (_callbackHandler.Triggered)
                {
                    rAnswer = _callbackHandler.getAnswerFrame();
                }
                else
                {
                    _callbackHandler.getAnswerFrame();
                }
            }
            finally
            {
                // Runs even when waiting throws, so the next command always starts on a new pipe.
                init();
            }

            return rAnswer;
        }

        protected override void sendCommandIgnoreAnswer(
                                  EExeliqoCommands pId
                                , byte[]           pData = null
                                )
        {
            // Still goes through the whole exchange and waits for the answer; only the result is
            // dropped.
            sendCommandReceiveAnswer(pId, pData);
        }

        private struct CommandQueueElement
        {
            private EExeliqoCommands _cmdId;
            private byte[] _data;
            
            public CommandQueueElement(EExeliqoCommands pId, byte[] pData)
            {
                _cmdId      = pId;
                _data       = pData;
            }

            public EExeliqoCommands id
            {
                get
                {
                    return _cmdId;
                }
            }

            public byte[] data
            {
                get
                {
                    return _data;
                }
            }
        }

        /// <summary>
        /// Static, so every client instance feeds and drains the same queue.
        /// </summary>
        private static ConcurrentQueue<CommandQueueElement> commandQueue = new ConcurrentQueue<CommandQueueElement>();
        
        private static Thread processQueueThread = null;

        private void processQueue()
        {
            while (true)
            { 
                try
                {
                    // Only drains while WRITE; Send moves the state on, so each caller's claim
                    // normally lets one command through.
                    while ((_state == EState.WRITE) && (commandQueue.Count>0))
                    {

                        CommandQueueElement item;
                        if (commandQueue.TryDequeue(out item))
                        {
                            executeCommand(item.id, item.data);
                            numCommandsSent++;
                        }

                        Thread.Sleep(CMD_SEND_INTERVAL_IN_MS);
                    }
                    Thread.Sleep(CMD_SEND_INTERVAL_IN_MS);
                }
                catch(Exception)
                {
                    _logger.log("[exception] Process queue exception occurred!", 357, true);
                    // Returning to WRITE lets the loop retry whatever is still queued.
                    _state = EState.WRITE;
                }
            }
        }

        /// <summary>
        /// Splits the id: 0x1205 with data {0xAA} gives frame command 0x12 and Payload {0x05,
        /// 0xAA}, wrapped in JSON before framing.
        /// </summary>
        private void executeCommand(EExeliqoCommands pCmd, byte[] pPayload)
        {
            // Command ID of the answer rote
            Byte cmdIdSource = (Byte)((UInt16)pCmd >> 8 & 0xFF);
            _currentCmd = pCmd;

            byte[] payload = null;
            
            // Command ID of this command 
            if (pPayload == null)
            {
                payload = new Byte[1];
            }
            else
            {
                payload = new Byte[1 + pPayload.Length];
            }
            payload[0] = (Byte)((UInt16)pCmd & 0xFF);
            if (pPayload != null)
            {
                pPayload.CopyTo(payload, 1);
            }

            var _payload_t = new Payload_t(cmdIdSource, payload);

            payload = Def.ENCODING.GetBytes(JsonConvert.SerializeObject(_payload_t));

            byte[] frame = _protocol.createFrame(cmdIdSource, payload);
            Send(frame, READ_TIMEOUT_IN_MS);
        }
        
        /// <summary>
        /// Starts an asynchronous read into a 256-byte buffer and the timeout timer; if BeginRead
        /// throws, the state goes straight back to READY.
        /// </summary>
        private void Read(PipeClient client)
        {
            PipeState state = new PipeState(client);
            _state = EState.BUSY;
            client.LastRead = DateTime.Now;
            try
            {
                initReadTimeout();
                client.pipeStream.BeginRead(state.Buffer, 0, state.Buffer.Length, ReadCallback, state);
            }
            catch
            {
                _state = EState.READY;
            }
        }

        private void ReadCallback(IAsyncResult ar)
        {
            PipeState state = (PipeState)ar.AsyncState;
            PipeClient client = state.Client;
            client.LastRead = DateTime.Now;

            // get the read byte count
            int bytesRead = -1;
            try
            {
                // A failed EndRead leaves bytesRead at -1, so nothing is parsed.
                bytesRead = client.pipeStream.EndRead(ar);
            }
            catch (Exception) { }

            if (bytesRead > 0)
            {
                byte[] frame = new byte[bytesRead];
                Array.Copy(state.Buffer, frame, bytesRead);
                _logger.log("Data received", 443, true);

                // Each read of up to 256 bytes is parsed as one complete frame.
                _protocol.parse(frame);
            }
            _logger.log("Read completed", 453, true);
            _state = EState.READY;
        }

        /// <summary>
        /// Frees the client when no read has completed within READ_TIMEOUT_IN_MS of LastRead; the
        /// timer disposes itself so it stops firing.
        /// </summary>
        private void TimeoutCheck(object state)
        {

            PipeClient client = (PipeClient)state;

            if ((DateTime.Now - client.LastRead).TotalMilliseconds > READ_TIMEOUT_IN_MS)
            {
                if (TimeoutTimer != null)
                {
                    TimeoutTimer.Dispose();
                    TimeoutTimer = null;
                }
                _state = EState.READY;
            }
        }
    }

    /// <summary>
    /// Thin writer over the client pipe.
    /// </summary>
    class StreamString
    {
        public NamedPipeClientStream ioStream;
        private UnicodeEncoding streamEncoding;

        public StreamString(ref NamedPipeClientStream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UnicodeEncoding();
        }
        public int write(byte[] outString)
        {
            byte[] outBuffer = outString;

            if (ioStream.IsConnected)
            {
                int len = outBuffer.Length;
                // Writes are cut to at most 65535 bytes, while the full input length is still
                // returned.
                if (len > UInt16.MaxValue)
                {
                    len = (int)UInt16.MaxValue;
                }
                ioStream.Write(outBuffer, 0, len);
                ioStream.Flush();
            }

            return outBuffer.Length;
        }
    }

    class PipeState
    {
        public PipeClient Client;
        public byte[] Buffer = new byte[256]; // random number chosen as buffer size
        public PipeState(PipeClient client)
        {
            Client = client;
        }
    }

}
