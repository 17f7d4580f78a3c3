/*
 * Builds frames and parses them byte by byte through a state machine whose fields persist between
 * parse calls. A frame is delivered to the assigned handler as command and payload only after its
 * CRC matches and the stop byte follows. The CRC covers the two length bytes, the command and the
 * payload, and createFrame computes it over the same bytes, so both directions agree. A handler
 * must be assigned before parse does anything.
 */
using System;
using Selnorel.lib.crc;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;

namespace Selnorel.lib.protocol
{
    /// <summary>
    /// Eip-Protokoll.
    /// Formal:        
    /// $02 $LENGTH_HI_BYTE $LENGTH_LO_BYTE $SIGNAL_ID(=$Cmd) $DATA_FIELD $CHECKSUM_HI_BYTE $CHECKSUM_LO_BYTE $03
    /// </summary>
    public class Eip : IProtocol
    {
        /// <summary>
        /// Each state names the last frame part accepted, so the next byte is read as the part that
        /// follows it.
        /// </summary>
        private enum EState
        {
            ERROR = 0,
            IDLE = 1,
            START_BYTE_RECEIVED = 2,
            // 02
            LENGTH_BYTE_MSB_RECEIVED = 3,
            // $LENGTH_HI_BYTE
            LENGTH_BYTE_LSB_RECEIVED = 4,
            // $LENGTH_LO_BYTE
            CMD_BYTE_RECEIVED = 5,
            // $SIGNAL_ID(=$Cmd)
            PAYLOAD_RECEIVED = 6,
            // $DATA_FIELD
            CRC_BYTE_MSB_RECEIVED = 7,
            // $CHECKSUM_HI_BYTE
            CRC_BYTE_LSB_RECEIVED = 8, // $CHECKSUM_LO_BYTE
        }

        private const byte EIP_START_BYTE = 0x02;
        private const byte EIP_STOP_BYTE = 0x03;

        /// <summary>
        /// Parser fields belong to each Eip instance, so every instance keeps its own parse state
        /// and a frame split across parse calls resumes where it stopped.
        /// </summary>
        private ushort _length = 0;
        private ushort _crc = 0;
        private byte _cmd = 0x00;
        private byte[] _payload = null;
        private byte[] _crcFrame = null;

        /// <summary>
        /// Static and mute: every instance shares this one logger, its messages are discarded, and
        /// each constructor sets the same caller name on it.
        /// </summary>
        private static Logger _logger = new MuteLogger();

        private FrameReceivedEventHandler _frameReceivedEventHandler = null;

        private EState _state = EState.IDLE;

        public Eip()
        {
            _logger.setCallerName("eip");
        }

        public void assignFrameReceivedEventHandler(FrameReceivedEventHandler pEventHandler)
        {
            _frameReceivedEventHandler = pEventHandler;
        }

        public void parse(byte[] pData)
        {
            if (null == pData) return;

            // Without a handler, the bytes of this call are dropped, not buffered, while state
            // from earlier calls is kept.
            if (null == _frameReceivedEventHandler)
            {
                _logger.log("No frame received event handler assigned! Stopped parsing!");
                return;
            }

            // Each byte is consumed by exactly one state. A byte that breaks a frame, such as a
            // wrong stop byte, returns to IDLE and is not rechecked as a start byte.
            for (uint i = 0; i < pData.Length; i++)
            {
                switch (_state)
                {
                    case EState.IDLE:
                    {
                        _logger.log("In IDLE state!");

                        // Resetting here keeps a new frame from seeing the previous frame's length
                        // or payload.
                        _length = 0x0000;
                        _payload = null;

                        if (EIP_START_BYTE == pData[i])
                        {
                            _state = EState.START_BYTE_RECEIVED;

                            _logger.log("Start byte received!");
                        }

                        break;
                    }

                    case EState.START_BYTE_RECEIVED:
                    {
                        // The high length byte comes first and the low byte is ORed in next, so
                        // 0x01 then 0x2C gives 300.
                        _length = (ushort) (pData[i] << 8);
                        _state = EState.LENGTH_BYTE_MSB_RECEIVED;

                        _logger.log("Length byte MSB received!");

                        break;
                    }

                    case EState.LENGTH_BYTE_MSB_RECEIVED:
                    {
                        _length |= pData[i];

                        // A length of 0 drops the frame, so the parser only accepts frames with at
                        // least one payload byte.
                        if (_length > 0)
                        {
                            _payload = new byte[_length];
                            // The CRC input is the two length bytes, the command and the payload,
                            // which is three bytes more than the payload.
                            _crcFrame = new byte[3 + _payload.Length];

                            _crcFrame[0] = (byte) ((_length >> 8) & 0xFF);
                            _crcFrame[1] = (byte) ((_length >> 0) & 0xFF);

                            _state = EState.LENGTH_BYTE_LSB_RECEIVED;

                            _logger.log("Length byte LSB received!");
                        }
                        else
                        {
                            _state = EState.IDLE;
                        }

                        break;
                    }

                    case EState.LENGTH_BYTE_LSB_RECEIVED:
                    {
                        if (_length > 0)
                        {
                            _cmd = pData[i];

                            _crcFrame[2] = _cmd;

                            _state = EState.CMD_BYTE_RECEIVED;

                            _logger.log("Command byte received!");
                        }
                        else
                        {
                            _state = EState.IDLE;
                        }

                        break;
                    }

                    case EState.CMD_BYTE_RECEIVED:
                    {
                        if (null != _payload && _payload.Length >= _length)
                        {
                            if (_length > 0)
                            {
                                // _length now counts down the payload bytes still due, and Length
                                // - _length is the next index. For a length of 3, payload indexes
                                // 0, 1 and 2 are filled while the CRC buffer gets 3, 4 and 5,
                                // after the length and command bytes.
                                _payload[_payload.Length - _length] = pData[i];

                                _crcFrame[_crcFrame.Length - _length] = pData[i];

                                _length--;

                                if (_length <= 0)
                                {
                                    _state = EState.PAYLOAD_RECEIVED;

                                    _logger.log("Payload received!");
                                }
                            }
                            else
                            {
                                _state = EState.PAYLOAD_RECEIVED;

                                _logger.log("Payload received!");
                            }
                        }
                        else
                        {
                            _state = EState.IDLE;
                        }

                        break;
                    }

                    case EState.PAYLOAD_RECEIVED:
                    {
                        // The CRC is assembled high byte first, like the length.
                        _crc = (ushort) (pData[i] << 8);
                        _state = EState.CRC_BYTE_MSB_RECEIVED;

                        _logger.log("CRC byte MSB received!");

                        break;
                    }

                    case EState.CRC_BYTE_MSB_RECEIVED:
                    {
                        _crc |= pData[i];

                        _logger.log("CRC byte LSB received!");

                        // The CRC is checked on its second byte, before the stop byte arrives, and
                        // a mismatch drops the frame at once.
                        if (_crc == calcChecksum(_crcFrame))
                        {
                            _logger.log("CRC OK!");

                            _state = EState.CRC_BYTE_LSB_RECEIVED;
                        }
                        else
                        {
                            _logger.log("CRC ERROR!");

                            _state = EState.IDLE;
                        }

                        break;
                    }

                    case EState.CRC_BYTE_LSB_RECEIVED:
                    {
                        // The handler receives this frame's payload array. IDLE clears it and the
                        // next length allocates a new one, so the handler's array is not
                        // overwritten later.
                        if (EIP_STOP_BYTE == pData[i])
                        {
                            _logger.log("Stop byte received!");

                            if (null != _frameReceivedEventHandler)
                            {
                                _logger.log("Frame received event raised!");

                                _frameReceivedEventHandler(_cmd, _payload);
                            }
                            else
                            {
                                _logger.log("No frame received event handler assigned!");
                            }

                            _state = EState.IDLE;
                        }
                        else
                        {
                            _state = EState.IDLE;
                        }

                        break;
                    }

                    case EState.ERROR:
                    {
                        _logger.log("In ERROR state!");

                        _state = EState.IDLE;

                        break;
                    }

                    default:
                    {
                        _state = EState.IDLE;
                        break;
                    }
                }
            }

            if (EState.ERROR == _state)
            {
                _logger.log("In ERROR states!");

                _state = EState.IDLE;
            }
            else
            {
                // nothing
            }
        }

        private static UInt16 calcChecksum(byte[] data)
        {
            return Crc16.computeChecksum(data);
        }

        /// <summary>
        /// The frame is 7 bytes longer than the payload. Example: command 0x10 with payload {0xAA}
        /// gives 02 00 01 10 AA, then the CRC high and low bytes, then 03. Only the low 16 bits of
        /// the payload length are written, and a null payload throws.
        /// </summary>
        public byte[] createFrame(byte pCmd, byte[] pPayload)
        {
            byte[] frame = new byte[0 + 1 + 1 + 1 + 1 + pPayload.Length + 2 + 1];
            byte[] crcFrame = new byte[0 + 1 + 1 + 1 + pPayload.Length];

            crcFrame[0] = (byte) ((pPayload.Length >> 8) & 0xFF);
            crcFrame[1] = (byte) ((pPayload.Length >> 0) & 0xFF);
            crcFrame[2] = pCmd;

            pPayload.CopyTo(crcFrame, 3);

            UInt16 crc = calcChecksum(crcFrame);

            frame[0] = EIP_START_BYTE;

            // Copying the CRC input right after the start byte places the length, command and
            // payload in one step.
            crcFrame.CopyTo(frame, 1);

            frame[(frame.Length - 1) - 2] = (byte) ((crc >> 8) & 0xFF);
            frame[(frame.Length - 1) - 1] = (byte) ((crc >> 0) & 0xFF);
            frame[(frame.Length - 1) - 0] = EIP_STOP_BYTE;

            return frame;
        }
    }
}
