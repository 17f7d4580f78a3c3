// Stands in for the BAG interface behind the core's file link (FileStreamCommunicator): reads the
// frames the core writes to bufferOut.txt and appends one CRLF-ended "AA .." line per frame to
// bufferIn.txt, both in the given folder.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DaliStandIn
{
    public class FileLink : IDisposable
    {
        private readonly Bus _bus;
        private readonly string _fileOut;
        private readonly string _fileIn;
        private volatile bool _running = true;
        private long _readPos;

        public FileLink(Bus pBus, string pFolder)
        {
            _bus = pBus;
            _fileOut = Path.Combine(pFolder, "bufferOut.txt");
            _fileIn = Path.Combine(pFolder, "bufferIn.txt");
            // Frames already in the file were meant for an earlier peer.
            _readPos = File.Exists(_fileOut) ? new FileInfo(_fileOut).Length : 0;
            Thread reader = new Thread(read);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Polls bufferOut.txt for whole lines. The core recreates the file on every open, so a
        /// missing or shorter file starts over at offset 0. NUL bytes and CRs are dropped, and
        /// only the hex before ';' counts.
        /// </summary>
        private void read()
        {
            while (_running)
            {
                try
                {
                    if (!File.Exists(_fileOut))
                    {
                        _readPos = 0;
                    }
                    else
                    {
                        using (FileStream fs = new FileStream(_fileOut, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            if (fs.Length < _readPos)
                            {
                                _readPos = 0;
                            }
                            fs.Seek(_readPos, SeekOrigin.Begin);
                            byte[] chunk = new byte[fs.Length - _readPos];
                            int n = fs.Read(chunk, 0, chunk.Length);
                            int end = Array.LastIndexOf(chunk, (byte)'\n', n - 1);
                            if (n > 0 && end >= 0)
                            {
                                _readPos += end + 1;
                                foreach (string line in Encoding.ASCII.GetString(chunk, 0, end).Split('\n'))
                                {
                                    handleLine(line);
                                }
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
                Thread.Sleep(1);
            }
        }

        private void handleLine(string pLine)
        {
            string hex = pLine.Replace("\0", "").Replace("\r", "").Split(';')[0].Replace(" ", "");
            if (hex.Length != 14)
            {
                return;
            }
            byte[] answer = _bus.answer(Convert.FromHexString(hex));
            if (answer != null)
            {
                byte[] line = Encoding.ASCII.GetBytes(string.Join(" ", answer.Select(b => b.ToString("X2"))) + "\r\n");
                using (FileStream fs = new FileStream(_fileIn, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                {
                    fs.Write(line, 0, line.Length);
                }
            }
        }

        public void Dispose()
        {
            _running = false;
        }
    }
}
