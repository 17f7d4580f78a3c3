/*
 * Stands in for a device link through two text files held by a FileBuffer. sendBytes writes each
 * outgoing packet as one hex line to bufferOut.txt. A background thread polls bufferIn.txt,
 * decodes each new line back to bytes and passes them to handleIncomingData. open must run before
 * sendBytes does anything, and close stops the polling loop and deletes the buffer.
 */
using System;
using System.IO;
using System.Threading;
using _velrobex.lib.file_buffer;
using Selnorel.lib.communicator;
using Selnorel.lib.logger;
using Selnorel.lib.protocol;
using _velrobex.lib.utilities;

namespace _velrobex.lib.communicator.file_stream_communicator
{
    class FileStreamCommunicator : Communicator
    {
        private const string FILE_BUFFER_OUT = "bufferOut.txt";
        private const string FILE_BUFFER_IN = "bufferIn.txt";

        private FileBuffer _fileBuffer = null;
        /// <summary>
        /// Loop flag for the read thread: set just before the thread starts and cleared by close.
        /// </summary>
        private bool _reading = false;

        public override void close()
        {
            if (_fileBuffer != null)
            {
                _fileBuffer.close();
                _fileBuffer = null;
                _reading = false;
            }
        }

        public override bool isOpen()
        {
            return _fileBuffer != null;
        }

        public override void open()
        {
            if (!isOpen())
            {
                _fileBuffer = new FileBuffer(FILE_BUFFER_OUT, FILE_BUFFER_IN);

                Thread readThread = new Thread(read);
                // As a background thread it does not keep the process alive after the foreground
                // threads end.
                readThread.IsBackground = true;
                _reading = true;
                readThread.Start();
            }
        }

        private void read()
        {
            while (_reading)
            {
                try
                {
                    if (_fileBuffer != null && File.Exists(FILE_BUFFER_IN))
                    {
                        string line = _fileBuffer.readLine();
                        if (line != null)
                        {
                            // Only the text before the first ';' is decoded, which strips the
                            // timestamp suffix that FileBuffer.writeLine appends, e.g. "0A
                            // FF;12:34.567" becomes "0AFF;12:34.567" and then "0AFF".
                            line = line.Trim().Replace(" ", String.Empty);
                            string[] parts = line.Split(';');
                            if (parts != null && parts.Length > 0)
                            {
                                byte[] bytes = Utilities.convertHexStringToByteArray(parts[0]);
                                handleIncomingData(bytes);
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }
                catch(Exception)
                {
                }

                // Pauses briefly between polls so the loop does not spin without pause when no new
                // line is available.
                Thread.Sleep(1);
            }
        }

        public override void sendBytes(byte[] data)
        {
            if (_fileBuffer != null && data != null && data.Length > 0)
            {
                string line = String.Empty;

                foreach (byte b in data)
                {
                    // Each byte becomes two uppercase hex digits and a space, e.g. {0x0A, 0xFF}
                    // gives "0A FF "; writeLine trims the trailing space.
                    line += String.Format("{0:X2} ", b);
                }                       

                _fileBuffer.writeLine(line);
            }
            else
            { 
            }
        }
    }
}
