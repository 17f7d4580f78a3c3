/*
 * Builds and checks fixed 7-byte frames: a leading byte, a command or status byte, data bytes, and
 * a checksum byte that makes all seven bytes sum to 0 modulo 256. Outgoing frames start with 0x2A
 * and answer frames with 0xAA. parse() takes an 0xAA-led frame out of a receive buffer, and the
 * static predicates confirm the checksum through frameIsValid before reading the status bits in
 * byte 2.
 */
using System;
using System.Collections.Generic;

namespace Selnorel.lib.protocol
{
    // See LogikDatenModul protocol.
    public class FrameManager : interfaces.ILowLevelInterfaceProtocol
    {
        public enum EDataLength
        {
            DATA_LENGTH_16_BIT = 0,
            DATA_LENGTH_24_BIT = 1
        }

        private const byte PREAMBLE = 0x2A;
        private const byte PREAMBLE_RECEIVE = 0xAA;
        private const byte NUM_DATA_BYTES = 3;
        private const byte FRAME_LENGTH = 7;

        /// <summary>
        /// 16-bit selects command 0, 24-bit selects 1, and any other value falls back to 0.
        /// </summary>
        private static byte getCommandIdByFrameLength(EDataLength pFrameLength)
        {
            byte commandId;

            switch (pFrameLength)
            {
                case EDataLength.DATA_LENGTH_16_BIT:
                {
                    commandId = 0;
                    break;
                }

                case EDataLength.DATA_LENGTH_24_BIT:
                {
                    commandId = 1;
                    break;
                }

                default:
                {
                    commandId = 0;
                    break;
                }
            }

            return commandId;
        }

        public static byte[] createDaliFrame(EDataLength pDataLength, byte[] data)
        {
            byte commandId = getCommandIdByFrameLength(pDataLength);

            byte[] frame = new byte[FRAME_LENGTH] {PREAMBLE, commandId, 0, 0, 0, 0, 0};

            // At most three data bytes go to positions 2–4; missing ones stay 0, and byte 5 is
            // never written.
            for (uint i = 0; i < data.Length && i < NUM_DATA_BYTES; i++)
            {
                frame[2 + i] = data[i];
            }

            frame[frame.Length - 1] = calcChecksum(frame);

            return frame;
        }

        public static byte[] createDaliAnswerFrame(EDataLength pDataLength, byte[] data, byte pNumDifferentAnswers)
        {
            byte[] frame = new byte[FRAME_LENGTH] {PREAMBLE_RECEIVE, 0x02, 0, 0, 0, 0, 0};

            if (null != data)
            {
                // Bit 0 of byte 2 marks at least one answer and bit 1 more than one. With null
                // data, byte 2 and the data bytes stay 0.
                if (pNumDifferentAnswers > 0)
                {
                    frame[2] |= 0x01;
                }
                else
                {
                    // nothing
                }

                if (pNumDifferentAnswers > 1)
                {
                    frame[2] |= 0x02;
                }
                else
                {
                    // nothing
                }

                for (uint i = 0; (i < data.Length && i < NUM_DATA_BYTES); i++)
                {
                    frame[3 + i] = data[i];
                }
            }
            else
            {
                // nothing
            }

            frame[frame.Length - 1] = calcChecksum(frame);

            return frame;
        }

        public static byte[] createConfigCommandFrame(byte[] data)
        {
            byte[] frame = new byte[FRAME_LENGTH] {PREAMBLE, 0x80, 0, 0, 0, 0, 0};

            for (uint i = 0; (i < data.Length && i < 2); i++)
            {
                frame[2 + i] = data[i];
            }

            frame[frame.Length - 1] = calcChecksum(frame);

            return frame;
        }

        /// <summary>
        /// Subtracting every byte from zero and keeping the low byte gives the two's complement of
        /// the byte sum. Example: 2A 00 01 02 03 00 00 sums to 0x30, giving 0xD0, and 0x30 + 0xD0 =
        /// 0x100. Wrap-around of the 16-bit total leaves the low byte unchanged.
        /// </summary>
        public static byte calcChecksum(byte[] data)
        {
            System.Int16 checksum = 0;

            for (uint i = 0; i < data.Length; i++)
            {
                checksum = unchecked((Int16) (checksum - Convert.ToInt16(data[i])));
            }

            return Convert.ToByte(checksum & 0xFF);
        }

        public static bool frameIsValid(byte[] frame)
        {
            bool valid = false;

            if (null != frame && FRAME_LENGTH == frame.Length)
            {
                Byte savedCrc = frame[6];

                // Byte 6 was 0 when the checksum was computed, so it is zeroed for the recheck and
                // then restored.
                frame[6] = 0;

                valid = savedCrc == FrameManager.calcChecksum(frame);

                frame[6] = savedCrc;
            }
            else
            {
                // nothing
            }

            return valid;
        }

        public static bool framingErrorOccurred(byte[] frame)
        {
            return FrameManager.frameIsValid(frame) && (frame[2] & 0x02) == 0x02;
        }

        public static bool validAnswerReceived(byte[] frame)
        {
            return FrameManager.frameIsValid(frame) && (frame[2] & 0x02) == 0x00 && (frame[2] & 0x01) == 0x01;
        }

        public static bool answerReceived(byte[] frame)
        {
            return FrameManager.frameIsValid(frame) && 0x00 != frame[2];
        }

        public static byte getDaliAnswerByte(byte[] frame)
        {
            byte answer = 0;

            // An invalid frame yields 0, the same as an answer byte of 0, so the predicates above
            // are what tell the two apart.
            if (FrameManager.frameIsValid(frame))
            {
                answer = frame[3];
            }
            else
            {
                // nothing
            }

            return answer;
        }

        public byte[] parse(ref List<byte> pBuffer)
        {
            byte[] frame = null;

            // Needs at least 7 bytes starting at the first 0xAA; the checksum is not checked here.
            // On success the whole buffer is cleared, including bytes around the frame; otherwise
            // the buffer is left as is and null is returned.
            if (pBuffer.Count >= FRAME_LENGTH)
            {
                int index = pBuffer.FindIndex(x => x == PREAMBLE_RECEIVE);

                if (index != -1 && pBuffer.Count >= (index + FRAME_LENGTH))
                {
                    frame = pBuffer.GetRange(index, FRAME_LENGTH).ToArray();

                    pBuffer.Clear();
                }
                else
                {
                    // nothing
                }
            }
            else
            {
                //nothing
            }

            return frame;
        }
    }
}
