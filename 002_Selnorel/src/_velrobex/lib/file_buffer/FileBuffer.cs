/*
 * Exchanges text lines through two files. writeLine appends timestamped lines to the out file, and
 * readLine returns the next line of the in file. Each keeps its own byte position, so repeated
 * calls continue where the last one stopped. The constructor deletes and recreates both files, and
 * close closes the streams and deletes the files again. Logging is muted until assignLogger
 * supplies a logger.
 */
using _velrobex.lib.utilities;
using System;
using System.IO;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;

namespace _velrobex.lib.file_buffer
{
    class FileBuffer : IBuffer, ILogCapable
    {
        /// <summary>
        /// Static, so every FileBuffer instance shares one lock and reads and writes are serialised
        /// across all of them.
        /// </summary>
        private static readonly object _lockState = new object();

        private FileStream _fileStreamOut = null;
        private FileStream _fileStreamIn = null;

        private Logger _logger = new MuteLogger();
        private string _fileOut = String.Empty;
        private string _fileIn = String.Empty;

        private long _writePos = 0;
        private long _readPos = 0;

        public FileBuffer(string pFileOut, string pFileIn)
        {
            _fileOut = pFileOut;
            _fileIn = pFileIn;

            deleteBufferFiles();

            _fileStreamOut = new FileStream(_fileOut, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            _fileStreamIn = new FileStream(_fileIn, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            
            _writePos = _fileStreamOut.Length;
            _readPos = _fileStreamIn.Length;

            Console.WriteLine(_fileOut + " " + _writePos);
            _fileStreamOut.Seek(_writePos, SeekOrigin.Begin);
            _fileStreamIn.Seek(_readPos, SeekOrigin.Begin);
        }

        private void deleteBufferFiles()
        {
           Utilities.deleteFile(_fileOut);
           Utilities.deleteFile(_fileIn); 
        }

        public void close()
        {
            if (isOpen())
            {
                _fileStreamOut.Close();
                _fileStreamIn.Close();

                _fileStreamOut = null;
                _fileStreamIn = null;

                deleteBufferFiles();
            } else
            { 
            }
        }

        public bool isOpen()
        {
            return (_fileStreamOut != null && _fileStreamIn != null);
        }

        public void writeLine(string line)
        {
            if (line != null && isOpen())
            {
                lock (_lockState)
                {
                    line = line.Trim();

                    // The position is set explicitly each call because a new StreamWriter is
                    // created every time.
                    _fileStreamOut.Seek(_writePos, SeekOrigin.Begin);

                    // The writer is flushed but not disposed; disposing it would also close
                    // _fileStreamOut.
                    StreamWriter bufferWriter = new StreamWriter(_fileStreamOut);

                    // Appends minutes, seconds and milliseconds, e.g. "0A FF" becomes "0A
                    // FF;12:34.567".
                    line = line + ';' + DateTime.Now.ToString("mm:ss.fff");
                    _logger.log("w: " + line, ConsoleColor.Blue, true);
                    bufferWriter.WriteLine(line);
                    bufferWriter.Flush();

                    // Position advances by line length plus the newline; this holds only while
                    // every character encodes as one byte.
                    _writePos += line.Length + Environment.NewLine.Length;
                }
            }
            else
            {
            }
        }

        public string readLine()
        {
            string readLine = null;

            if (isOpen())
            {
                lock (_lockState)
                {
                    _fileStreamIn.Seek(_readPos, SeekOrigin.Begin);

                    // A new StreamReader buffers ahead of the line it returns, so the stream
                    // position after ReadLine is not used; _readPos is advanced by hand and sought
                    // again on the next call.
                    StreamReader bufferReader = new StreamReader(_fileStreamIn);
                    readLine = bufferReader.ReadLine();

                    if (readLine != null)
                    {
                        _logger.log("r: " + readLine, ConsoleColor.DarkYellow, true);
                        // Adds two bytes for a CRLF end, e.g. "0AFF" advances by 6, while an empty
                        // line advances by 1. This assumes one byte per character.
                        _readPos += readLine.Length > 0 ? readLine.Length + 2 : 1;
                    }
                    else
                    { 
                    }
                }
            }
            else
            {
            }

            return readLine;
        }

        public void assignLogger(Logger pLogger)
        {
            _logger = pLogger;
        }       
    }
}
