/*
 * Serves commands on the named pipe "EXELIQOserver". A thread waits for a client, then reads while
 * the state is READY and passes the data to the protocol. The frame event decodes the JSON
 * Payload_t, builds the command id, sets BUSY to stop reading and calls the execute handler with
 * this server as the party to notify. commandExecutedEvent packs the answer in the same JSON and
 * frame form, sends it and closes the stream, which ends the connection and lets the thread create
 * a new pipe for the next client.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using static _exeliqo.lib.core.Exeliqo;
using Selnorel.lib.logger;
using Selnorel.lib.interfaces;
using _velrobex.lib.def;
using System.Diagnostics;
using _velrobex.lib.protocol;
using _exeliqo.Properties;
using Newtonsoft.Json;

namespace Selnorel.lib.server
{
    class PipeServer : IExeliqoServer, ILogCapable, ICommandExecutedEventHandler
    {
        /// <summary>
        /// Static, so assignLogger on any instance changes the logger of all instances.
        /// </summary>
        private static Logger _logger = new MuteLogger();
        
        private Thread _pipeServer = null;
        public StreamString _pipeServerStream = null;

        private IProtocol _protocol = null;

        /// <summary>
        /// Passed to NamedPipeServerStream as the maximum number of server instances.
        /// </summary>
        private int _numServerInstances = 1;

        private ExecuteCommandEventHandler _executeCommandEventHandler = null;

        private enum EState
        {
            BUSY,
            READY
        }
        
        private NamedPipeServerStream pipeServer = null;

        /// <summary>
        /// READY lets the server thread keep reading; BUSY while a command executes stops it.
        /// </summary>
        private EState _state = EState.BUSY;

        public PipeServer(IProtocol pProtocol, int pNumServerInstances)
        {
            _protocol = pProtocol;
            _protocol.assignFrameReceivedEventHandler(frameReceivedEvent);
            _numServerInstances = pNumServerInstances;
        }

        public void run()
        {
            _pipeServer = new Thread(thPipeServer);
            Thread.Sleep(10);
            _pipeServer.Start();
            _state = EState.READY;
        }

        public void shutdown()
        {
            _pipeServer.Join(250);
        }

        public void commandExecutedEvent(EExeliqoCommands pCmd, byte[] pPayload)
        {
            _logger.log("<- [" + Resources.name_class_exeliqo_core + "] " + pCmd.ToString() + " executed!", 57, true);

            // Command ID of the answer rote
            Byte cmdIdSource = (Byte)((UInt16)pCmd >> 8 & 0xFF);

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

            // For 0x1205 with data {0xAA} the frame command is 0x12 and Payload {0x05, 0xAA}, the
            // same layout the client decodes.
            var _payload_t = new Payload_t(cmdIdSource, payload);
            
            payload = Def.ENCODING.GetBytes(JsonConvert.SerializeObject(_payload_t));

            byte[] frame = _protocol.createFrame(cmdIdSource, payload);

            try
            {
                _logger.log("-> [" + Resources.name_class_pipe_client + "] Send answer to client!", 85, true);
                _pipeServerStream.sendBytes(frame);
            }
            catch (Exception)
            {
                _pipeServerStream.close();
                _logger.log("[exception] Send bytes exception occurred!", 90, true);
            }

            // Closing drops the connection, which ends the read loop in thPipeServer so it builds
            // a new pipe.
            _pipeServerStream.close();
        }

        private static UInt16 buildCommandId(byte pCmd, byte[] pPayload)
        {
            UInt16 rId = 0xE000;
            if (pPayload.Length >= 1)
            {
                rId = (UInt16)((pCmd << 8) | pPayload[0]);
            }

            return rId;
        }

        public void frameReceivedEvent(byte pCmd, byte[] pPayload)
        {

            _logger.log("<- [" + Resources.name_class_eip + "] Frame received!", 119, true);
            // Expects the payload to be JSON text of a Payload_t in Def.ENCODING; the id is built
            // first, but an empty Payload executes nothing.
            var _payload_t = JsonConvert.DeserializeObject<Payload_t>(Def.ENCODING.GetString(pPayload));

            var data = _payload_t.Payload;

            UInt16 cmdId = buildCommandId(pCmd, _payload_t.Payload);

            if (data.Length >= 1)
            {
                byte[] payload = new byte[data.Length - 1];
                Array.Copy(data, 1, payload, 0, payload.Length);

                if (_executeCommandEventHandler != null)
                {
                    _logger.log("-> [" + Resources.name_class_exeliqo_core + "] Execute command", 132, true);

                    // block listening ...
                    _state = EState.BUSY;
                    _executeCommandEventHandler((EExeliqoCommands)cmdId, payload, this);
                    // continue listening ...
                }
            }
        }

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName(Resources.name_class_pipe_server);
        }

        /// <summary>
        /// Reads only while READY; exceptions are logged and the server thread keeps looping.
        /// </summary>
        private void read()
        {
            if (_state == EState.READY)
            {
                try
                {
                    _logger.log("<- [" + Resources.name_class_pipe_client + "] Reading data from client!", 153, true);
                    byte[] data = _pipeServerStream.read();
                    _logger.log("-> [" + Resources.name_class_eip + "] Parse client data!", 155, true);
                    _protocol.parse(data);
                }
                catch (Exception v_exc)
                {
                    _logger.log("[exception] 1" + v_exc.Message, 158, true);
                }
            }
        }

        /// <summary>
        /// Each pass closes the previous pipe, makes a new one, blocks until a client connects,
        /// reads until disconnect or BUSY, then waits up to READ_TIMEOUT_IN_MS for the client to
        /// go.
        /// </summary>
        private void thPipeServer()
        {
            Stopwatch v_sw = new Stopwatch();
            const int READ_TIMEOUT_IN_MS = 1000;

            while (true)
            {
                try
                { 
                    if (pipeServer != null)
                    {
                        pipeServer.Close();
                    }
                    // Built without the asynchronous option, so reads and waits on this pipe
                    // block.
                    pipeServer = new NamedPipeServerStream("EXELIQOserver", PipeDirection.InOut, _numServerInstances);
                    _pipeServerStream = new StreamString(pipeServer);

                    var threadId = Thread.CurrentThread.ManagedThreadId;
                    _logger.log("Waiting for client connection on thread[" + threadId + "]!", 180, true);
                    if (!_pipeServerStream.iostream.IsConnected)
                    { 
                        _pipeServerStream.iostream.WaitForConnection();
                    }
                    _state = EState.READY;

                    _logger.log("Client connected on thread[" + threadId + "]!", 192, true);
                    while (_pipeServerStream.iostream.IsConnected && (_state == EState.READY))
                    {
                        Thread.Sleep(1);
                        read();
                    }

                    v_sw.Restart();
                    // After a command sets BUSY this gives the answer and close time to finish
                    // before the pipe is replaced.
                    while ((v_sw.ElapsedMilliseconds < READ_TIMEOUT_IN_MS) && (_pipeServerStream.iostream.IsConnected))
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (Exception exc)
                {
                    _logger.log("[exception] " + exc.Message, 204, true);
                    // Closes the stream so the next pass starts clean.
                    if (_pipeServerStream != null)
                    {
                        _pipeServerStream.close();
                    }
                }
            }
        }

        public void assignExecuteCommandEventHandler(ExecuteCommandEventHandler pExecuteCommandEventHandler)
        {
            _executeCommandEventHandler = pExecuteCommandEventHandler;
        }
    }

    /// <summary>
    /// Wraps a server pipe with blocking read and write helpers.
    /// </summary>
    class StreamString
    {
        private NamedPipeServerStream ioStream;
        private UnicodeEncoding streamEncoding;

        private Logger _logger = new MuteLogger();

        public StreamString(NamedPipeServerStream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UnicodeEncoding();
            assignLogger(new MuteLogger());
        }

        public NamedPipeServerStream iostream
        {
            get
            {
                return ioStream;
            }
        }

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("stream");
        }

        /// <summary>
        /// Closes and disposes, waits until the pipe reports no connection, then pauses 10 ms;
        /// errors are only logged.
        /// </summary>
        public void close()
        {
            try
            {
                ioStream.Close();
                ioStream.Dispose();
                while (ioStream.IsConnected)
                {
                    Thread.Sleep(1);
                }
                Thread.Sleep(10);
            }
            catch (Exception exc)
            {
                _logger.log("[exception] Close server exception: " + exc.Message, 254, true);
            }
        }

        public Boolean isOpen()
        {
            return ioStream.IsConnected;
        }

        public void open()
        {
            ioStream.WaitForConnection();
        }

        /// <summary>
        /// Reads into a fixed 30-byte buffer; the byte count from Read is not kept, so the whole
        /// array, zero past the bytes received, is returned, and null when not connected.
        /// </summary>
        public byte[] read()
        {
            byte[] readBuffer = new byte[30];

            try
            {
                if (ioStream.IsConnected)
                {
                    ioStream.Read(readBuffer, 0, 30);
                    _logger.logBytes(readBuffer, 275);
                }
                else
                {
                    readBuffer = null;
                }
            }
            catch (Exception exc)
            {
                // After a failed read the stream is closed and the buffer is still returned.
                close();
                _logger.log("[exception] read " + exc.Message, 281, true);
            }

            return readBuffer;
        }

        /// <summary>
        /// Writes at most 65535 bytes and only when connected; failures are logged, and true is
        /// returned in every case.
        /// </summary>
        public bool sendBytes(Byte[] pData)
        {
            byte[] outBuffer = pData;
            int len = outBuffer.Length;
            if (len > UInt16.MaxValue)
            {
                len = (int)UInt16.MaxValue;
            }

            try
            {
                if (ioStream.IsConnected)
                {
                    ioStream.Write(outBuffer, 0, len);
                    ioStream.Flush();
                    _logger.logBytes(outBuffer, 299);
                }
                else
                {
                    _logger.log("[exception] Pipe is not connected!", 301, true);
                }
            }
            catch (Exception exc)
            {
                _logger.log("[exception] write " + exc.Message, 305, true);
            }

            return true;
        }
    }
}
