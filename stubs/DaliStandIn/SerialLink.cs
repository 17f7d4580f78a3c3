// Stands in for the USB serial link of the "BAG USB DALI Interface": the stand-in's end of a
// pseudo-terminal pair made by socat, whose other end (COM<n>) the core opens as its serial port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DaliStandIn
{
    public class SerialLink : IDisposable
    {
        private readonly Bus _bus;
        private readonly FileStream _port;
        private volatile bool _running = true;

        public SerialLink(Bus pBus, string pPortPath)
        {
            _bus = pBus;
            _port = new FileStream(pPortPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Thread reader = new Thread(read);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Resynchronises on 0x2A and answers each 7-byte frame whose checksum holds; a frame that
        /// fails the checksum loses its first byte and the search goes on.
        /// </summary>
        private void read()
        {
            List<byte> buffer = new List<byte>();
            while (_running)
            {
                int b;
                try
                {
                    b = _port.ReadByte();
                }
                catch (Exception)
                {
                    break;
                }
                if (b < 0)
                {
                    break;
                }
                buffer.Add((byte)b);
                while (buffer.Count > 0 && (buffer[0] != 0x2A || buffer.Count >= 7))
                {
                    byte[] answer = buffer[0] == 0x2A ? _bus.answer(buffer.GetRange(0, 7).ToArray()) : null;
                    if (answer != null)
                    {
                        _port.Write(answer, 0, answer.Length);
                        _port.Flush();
                        buffer.RemoveRange(0, 7);
                    }
                    else
                    {
                        buffer.RemoveAt(0);
                    }
                }
            }
        }

        public void Dispose()
        {
            _running = false;
            _port.Dispose();
        }
    }
}
