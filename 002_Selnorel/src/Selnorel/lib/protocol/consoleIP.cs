/*
 * Turns a console line of hex tokens into a frame. Each whitespace-separated token is read as hex
 * from its third character on, giving one, two or four bytes. The first byte becomes the command
 * and the rest the payload handed to the registered handler. Creating frames is not supported and
 * throws.
 */
using System;
using System.Text;
using Selnorel.lib.interfaces;
using _velrobex.lib.def;

namespace Selnorel.lib.protocol
{
    class ConsoleIP : IProtocol
    {
        private FrameReceivedEventHandler _frameReceivedEventHandler = null;

        public void assignFrameReceivedEventHandler(FrameReceivedEventHandler pEventHandler)
        {
            _frameReceivedEventHandler = pEventHandler;
        }

        public byte[] createFrame(byte pCmd, byte[] pPayload)
        {
            throw new NotSupportedException("The console protocol does not create frames.");
        }

        public void parse(byte[] pData)
        {
            byte[] frame = new byte[256];

            String frameString = Def.ENCODING.GetString(pData);
            // Split with no arguments splits on whitespace.
            String[] bytes = frameString.Split();
            UInt32 bytesInFrame = 0;
            foreach (String b in bytes)
            {
                try
                {
                    // Token length picks the layout and the first two characters are skipped
                    // unchecked: "0x5" gives 0x05, "0x1A" gives 0x1A, "0x1A2" gives 0x01 0xA2,
                    // "0x1A2B" gives 0x1A 0x2B, "0x1A2B3C4D" gives four bytes; other lengths add
                    // nothing.
                    switch (b.Length)
                    {
                        case 3:
                            frame[bytesInFrame] = Convert.ToByte(b.Substring(2, 1), 16);
                            bytesInFrame++;
                            break;
                        case 4:
                            frame[bytesInFrame] = Convert.ToByte(b.Substring(2, 2), 16);
                            bytesInFrame++;
                            break;
                        case 5:
                            frame[bytesInFrame] = Convert.ToByte(b.Substring(2, 1), 16);
                            frame[bytesInFrame + 1] = Convert.ToByte(b.Substring(3, 2), 16);
                            bytesInFrame += 2;
                            break;
                        case 6:
                            frame[bytesInFrame] = Convert.ToByte(b.Substring(2, 2), 16);
                            frame[bytesInFrame + 1] = Convert.ToByte(b.Substring(4, 2), 16);
                            bytesInFrame += 2;
                            break;
                        case 10:
                            frame[bytesInFrame] = Convert.ToByte(b.Substring(2, 2), 16);
                            frame[bytesInFrame + 1] = Convert.ToByte(b.Substring(4, 2), 16);
                            frame[bytesInFrame + 2] = Convert.ToByte(b.Substring(6, 2), 16);
                            frame[bytesInFrame + 3] = Convert.ToByte(b.Substring(8, 2), 16);
                            bytesInFrame += 4;
                            break;
                    }
                }
                catch (Exception)
                {
                    // An invalid hex token or more than 256 bytes throws and resets the count,
                    // dropping earlier bytes; later tokens still add to the frame.
                    bytesInFrame = 0;
                }
            }

            // "0x12 0x05 0xAA" gives cmd 0x12 and payload {0x05, 0xAA}; a line with no bytes
            // raises no event.
            if (bytesInFrame != 0)
            {
                byte cmd = frame[0];
                byte[] payload = new byte[bytesInFrame-1];
                Array.Copy(frame, 1, payload, 0, payload.Length);

                if (_frameReceivedEventHandler != null)
                {
                    _frameReceivedEventHandler(cmd, payload);
                }
            }
        }

    }
}
