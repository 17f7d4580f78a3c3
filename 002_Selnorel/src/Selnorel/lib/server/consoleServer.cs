/*
 * Lets a user type commands at the console. run starts a thread that reads lines and passes each
 * to the protocol for parsing. frameReceivedEvent combines the command byte and first payload byte
 * into a command id and calls the execute handler with the rest, naming itself as the party to
 * notify. commandExecutedEvent logs the result, with payload bytes as hex.
 */
using System;
using System.Threading;
using static _exeliqo.lib.core.Exeliqo;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;
using _velrobex.lib.def;

namespace Selnorel.lib.server
{
    class ConsoleServer : IExeliqoServer, ILogCapable, ICommandExecutedEventHandler
    {
        private static Thread _server = null;

        private Logger _logger = new MuteLogger();

        private IProtocol _protocol = null;

        /// <summary>
        /// Static, so shared by all instances; it must be assigned before the first frame, since
        /// frameReceivedEvent calls it without a null check.
        /// </summary>
        private static ExecuteCommandEventHandler _executeCommandEventHandler = null;

        public ConsoleServer(IProtocol pProtocol)
        {
            _protocol = pProtocol;
            _protocol.assignFrameReceivedEventHandler(frameReceivedEvent);
        }

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
            _logger.setCallerName("console_srv");
        }

        public void run()
        {
            _server = new Thread(thServer);
            _server.Start();
            // run returns only once the console thread is alive.
            while (!_server.IsAlive)
            {
                Thread.Sleep(1);
            }
        }

        private void thServer()
        {
            while (true)
            { 
                Thread.Sleep(100);
                _logger.log("Please enter a command: ", 50, true);
                // ReadLine returns null at the end of input: the console stops, the pipe server goes on.
                string cmd = Console.ReadLine();
                if (cmd == null) return;
                byte[] pData = Def.ENCODING.GetBytes(cmd);
                _protocol.parse(pData);
            }
        }

        public void commandExecutedEvent(EExeliqoCommands pCmd, byte[] pPayload)
        {
            _logger.log("Command executed event...", 59, true);

            if (pPayload != null)
            {
                String payload = pCmd.ToString() + " says:";
                foreach (byte b in pPayload)
                {
                    // Payload {0x01, 0xFF} logs "<command> says: 0x01 0xFF".
                    payload += String.Format(" 0x{0:X2}", b);
                }
                _logger.log(payload, 69, true);
            }
            else
            {
                _logger.log(pCmd.ToString() + " executed!", 71, true);
            }
        }

        /// <summary>
        /// Command byte is the high byte, the first payload byte the low byte; an empty payload
        /// gives 0xE000.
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

        public void frameReceivedEvent(byte pCmd, byte[] pPayload)
        {
            _logger.log("Frame received event...", 95, true);
            // For cmd 0x12 and payload {0x05, 0x07} the id is 0x1205 and the handler gets {0x07};
            // an empty payload is ignored.
            if (pPayload.Length >= 1)
            {
                byte[] payload = new byte[pPayload.Length - 1];
                Array.Copy(pPayload, 1, payload, 0, payload.Length);

                UInt16 cmdId = buildCommandId(pCmd, pPayload);
                _executeCommandEventHandler((EExeliqoCommands)cmdId, payload, this);
            }
        }

        public void assignExecuteCommandEventHandler(ExecuteCommandEventHandler pExecuteCommandEventHandler)
        {
            _executeCommandEventHandler = pExecuteCommandEventHandler;
        }
    }
}
