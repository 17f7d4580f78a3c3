/*
 * Serial-port transport. open builds and opens a SerialPort from the stored port name and baud
 * rate, then starts a background thread. That thread reads one byte at a time, passes the growing
 * buffer to the low-level protocol parser and hands each parsed frame to the shared
 * handleIncomingData. close ends that loop through the _reading flag, waits briefly for the thread
 * and releases the port, so a later open builds a fresh one. Sending writes asynchronously to the
 * port's base stream and reports no failure to the caller.
 */
namespace Selnorel.lib.communicator.serial
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using _velrobex.lib.def;
    using Selnorel.lib;
    using Selnorel.lib.interfaces;
    using Selnorel.lib.logger;
    using System.Threading;

    internal class SerialCommunicator : Communicator
    {
        /// <summary>
        /// Once more than 50 bytes are collected without a frame (at the 51st byte, for example),
        /// the whole buffer is discarded.
        /// </summary>
        private const byte BUFFER_MAX_LENGTH_IN_BYTE = 50;

        SerialPort _serialPort = null;
        ILowLevelInterfaceProtocol _protocol = null;
        bool _reading = false;
        int _baud = 38400;
        string _comPort = "COM11";
        Thread _thRead = null;

        /// <summary>
        /// A null port name keeps the default COM11; the baud rate always replaces the default.
        /// </summary>
        public SerialCommunicator(ILowLevelInterfaceProtocol pProtocol, int pBaud, string pPortName)
        {
            _protocol = pProtocol;
            if (pPortName == null)
            { }
            else
            {
                _comPort = pPortName;
            }
            _baud = pBaud;
        }

        private void init()
        {
            // A new SerialPort is created on every open; stop bits and timeouts are not set here
            // and keep the SerialPort defaults.
            _serialPort = new SerialPort(_comPort, _baud);
            _serialPort.BaudRate = _baud;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.Handshake = Handshake.None;
            _serialPort.Encoding = Def.ENCODING;
        }

        /// <summary>
        /// Runs on the reader thread. isOpen is checked only once on entry; after that, only
        /// _reading ends the loop. ReadByte blocks until a byte arrives or the stream fails.
        /// </summary>
        private void read()
        {
            if (isOpen())
            {
                List<byte> bytes = new List<byte>();
                byte[] frame = null;
                int tmp = -1;

                while (_reading)
                {
                    try
                    {
                        tmp = _serialPort.BaseStream.ReadByte();
                        if (tmp == -1)
                        {
                            _logger.log("end of stream");
                        }
                        else
                        {
                            bytes.Add((byte)((uint)(tmp) & 0xFF));
                        }

                        // The parser gets the buffer by reference after every byte, even after an
                        // end-of-stream result, and any non-null return is treated as a complete
                        // frame.
                        frame = _protocol.parse(ref bytes);
                        if (frame != null)
                        {
                            handleIncomingData(frame); 
                        }
                        else
                        {
                            
                        }

                        if (bytes.Count > BUFFER_MAX_LENGTH_IN_BYTE)
                        {
                            bytes.Clear();
                        }
                        else
                        {

                        }
                    }
                    catch(Exception)
                    { 
                        // A read error on a port that is no longer open runs close, which clears
                        // _reading and ends this loop. Errors on a port that is still open are
                        // ignored, and reading continues.
                        if(!isOpen())
                        {
                            close();
                        }
                        else
                        {}
                    }
                } // while(_reading)
            }
            else
            { }
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so a call through a Communicator
        /// reference sets the caller name to communicator instead. Both versions write the same
        /// static logger.
        /// </summary>
        public void assignLogger(Logger pLogger)
        { 
            _logger = pLogger;
            _logger.setCallerName("serial");
        }

        public override void close()
        {
            _logger.log("interface closed!");
            // Cleared before the join so the reader loop can exit. The join waits at most 250 ms,
            // and close continues even if the thread is still blocked in ReadByte.
            _reading = false;
            if (_thRead != null)
            {
                _thRead.Join(250);
            }
            else
            {}
            if(_serialPort != null)
            { 
                _serialPort.Close();
                // Setting the port to null makes isOpen false and forces open to rebuild it
                // through init.
                _serialPort = null;
            }
            else
            { }
        }

        public override bool isOpen()
        {
            return _serialPort != null && _serialPort.IsOpen;
        }

        public override void open()
        {
            try
            {
                if (!isOpen())
                {
                    init();
                    _logger.log("interface opened!");
                    _serialPort.Open();
                    // The reader thread is created only after Open succeeds. _reading is set
                    // before Start so the loop runs from its first check.
                    _thRead = new Thread(read);
                    _thRead.IsBackground = true;
                    _reading = true;
                    _thRead.Start();
                }
                else
                {
                    _logger.log("interface already open!");
                }
            }
            catch(Exception exc)
            {
                _logger.log("[exception] " + exc.Message);
                // If init or Open throws, no reader thread is started and the exception is only
                // logged.
                _reading = false;
            }
        }

        /// <summary>
        /// async void, so callers cannot await completion or see errors. Write and flush exceptions
        /// are swallowed, and null or empty data is ignored without a log entry.
        /// </summary>
        public override async void sendBytes(byte[] pData)
        {
            if(pData != null && pData.Length > 0)
            {
                if (isOpen())
                {
                    try
                    {
                        await _serialPort.BaseStream.WriteAsync(pData, 0, pData.Length);
                        await _serialPort.BaseStream.FlushAsync();
                    }
                    catch(Exception)
                    { }
                }
                else
                { 
                    _logger.log("Could not send bytes! Please open the com port!");
                }
            }
            else
            { 
            }
        }
    }
}
