// Stands in for one DALI control gear (an ECG) on the bus behind the "BAG USB DALI Interface":
// short and random address, initialise/withdraw, DTR0..2, level, groups, write enable, memory
// banks, the restart after the configuration's execute command (bank 4, offset 0), the
// firmware-update handshake of protocols 1/2 (bank 0x0A) and, as a HED gear, protocol 3.
using System;

namespace DaliStandIn
{
    public class Gear
    {
        public const int NO_ANSWER = -1;
        public const byte NO_ADDRESS = 0xFF;
        private const byte BANK0_LAST_LOCATION = 0x1A;
        // Short enough that a read 200 ms after the write (isValidEcg's retry) finds the gear again.
        public const int RESTART_MS = 150;
        private long _restartEnd;

        private readonly byte[][] _banks = new byte[256][];

        public Gear(byte pShortAddress, byte[] pGtin, byte pIndex, bool pHed = false)
        {
            ShortAddress = pShortAddress;
            Hed = pHed;
            _banks[0] = new byte[BANK0_LAST_LOCATION + 1];
            _banks[0][0] = BANK0_LAST_LOCATION;
            _banks[0][2] = 0xFF;
            Array.Copy(pGtin, 0, _banks[0], 3, 6);
            _banks[0][9] = 0x01;
            _banks[0][10] = 0x00;
            for (int i = 0x0B; i <= 0x12; i++)
            {
                _banks[0][i] = (byte)(0x10 * (pIndex + 1) + i);
            }
        }

        public byte ShortAddress { get; set; }
        public uint Random { get; set; } = 0xFFFFFF;
        public bool Initialising { get; set; }
        public bool Withdrawn { get; set; }
        public byte Dtr0 { get; set; }
        public byte Dtr1 { get; set; }
        public byte Dtr2 { get; set; }
        public byte Level { get; set; }
        public bool WriteEnabled { get; set; }
        public byte Version { get; set; } = 0x08;
        public ushort Groups { get; set; }
        /// <summary>While restarting the gear hears and answers nothing; its memory is kept.</summary>
        public bool Restarting => Environment.TickCount64 < _restartEnd;
        public bool Hed { get; }
        public bool HedMode { get; private set; }
        public byte HedBlockIndex { get; private set; }
        private bool _hedExpectIndex;
        private long _hedSum;

        public byte[] bank(byte pBank)
        {
            if (pBank > 0 && _banks[pBank] == null)
            {
                _banks[pBank] = new byte[256];
            }
            return _banks[pBank];
        }

        /// <summary>
        /// Addressed command (pDirect false) or direct arc power level (pDirect true) for this
        /// gear; pSingle when the frame named this gear's short address.
        /// </summary>
        public int command(byte pData, bool pDirect, bool pSingle)
        {
            if (Hed && (HedMode || (!pDirect && pData == 0x00)))
            {
                int hed = hedCommand(pData, pDirect, pSingle);
                if (hed != int.MinValue)
                {
                    return hed;
                }
            }
            if (pDirect)
            {
                Level = pData == 0xFF ? Level : pData;
                return NO_ANSWER;
            }
            if (pData >= 0x60 && pData <= 0x7F)
            {
                int bit = 1 << (pData & 0x0F);
                Groups = (ushort)(pData < 0x70 ? Groups | bit : Groups & ~bit);
                return NO_ANSWER;
            }
            switch (pData)
            {
                case 0x00: Level = 0; break;
                case 0x01: Level = Level > 0 ? (byte)Math.Min(254, Level + 1) : Level; break;
                case 0x08: Level = Math.Max(Level, (byte)1); break;
                case 0x80: ShortAddress = Dtr0 == 0xFF ? NO_ADDRESS : (byte)((Dtr0 >> 1) & 0x3F); break;
                case 0x81: WriteEnabled = true; break;
                case 0x91: return 0xFF;
                case 0x93: return Level > 0 ? 0xFF : NO_ANSWER;
                case 0x97: return Version;
                case 0x98: return Dtr0;
                case 0x9C: return Dtr1;
                case 0x9D: return Dtr2;
                case 0xC0: return Groups & 0xFF;
                case 0xC1: return Groups >> 8;
                case 0xC2: return (byte)(Random >> 16);
                case 0xC3: return (byte)(Random >> 8);
                case 0xC4: return (byte)Random;
                case 0xC5: return readMemory();
            }
            return NO_ANSWER;
        }

        /// <summary>
        /// HED boot loader: START enters it, each block is an index then its bytes, SAVE answers
        /// the byte sum, RESET leaves it. int.MinValue hands the frame on to normal handling.
        /// </summary>
        private int hedCommand(byte pData, bool pDirect, bool pSingle)
        {
            int answer = int.MinValue;
            if (pDirect)
            {
                if (_hedExpectIndex)
                {
                    HedBlockIndex = pData;
                    _hedSum = 0;
                    _hedExpectIndex = false;
                }
                else
                {
                    _hedSum += pData;
                }
                answer = pSingle ? pData : NO_ANSWER;
            }
            else if (pData == 0x00)
            {
                HedMode = true;
                _hedExpectIndex = true;
                answer = pSingle ? 0x00 : NO_ANSWER;
            }
            else if (pData == 0x01)
            {
                _hedExpectIndex = true;
                answer = (int)(_hedSum & 0xFF);
            }
            else if (pData == 0x02)
            {
                HedMode = false;
                answer = NO_ANSWER;
            }
            else if (pData == 0x05)
            {
                answer = 0x05;
            }
            return answer;
        }

        private int readMemory()
        {
            byte[] mem = bank(Dtr1);
            int answer = NO_ANSWER;
            if (mem != null && Dtr0 < mem.Length)
            {
                answer = mem[Dtr0];
                Dtr0 = (byte)Math.Min(0xFF, Dtr0 + 1);
            }
            return answer;
        }

        /// <summary>
        /// WRITE MEMORY LOCATION (C7, with reply) and its no-reply form (C9). A write of 0x80 to
        /// bank 0x0A offset 0xF4 triggers the update command, which reports OK (0x80) at 0xF6; the
        /// execute command (0x01 to bank 4 offset 0) restarts the gear.
        /// </summary>
        public int writeMemory(byte pValue)
        {
            int answer = NO_ANSWER;
            if (WriteEnabled)
            {
                if (Dtr1 > 0)
                {
                    byte[] mem = bank(Dtr1);
                    mem[Dtr0] = pValue;
                    if (Dtr1 == 0x0A && Dtr0 == 0xF4 && pValue == 0x80)
                    {
                        mem[0xF6] = 0x80;
                    }
                    if (Dtr1 == 4 && Dtr0 == 0 && pValue == 0x01)
                    {
                        _restartEnd = Environment.TickCount64 + RESTART_MS;
                    }
                    answer = pValue;
                }
                Dtr0 = (byte)Math.Min(0xFF, Dtr0 + 1);
            }
            return answer;
        }
    }
}
