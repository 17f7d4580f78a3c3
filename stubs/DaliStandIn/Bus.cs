// Stands in for the "BAG USB DALI Interface" and its DALI line: answers every valid 7-byte
// forward frame exactly once, config frames (2A 80 ..) with an echo, DALI frames (2A 00 ..) with
// the collected replies of the targeted gear (FrameManager.createDaliAnswerFrame's rule).
using System;
using System.Collections.Generic;
using System.Linq;
using Selnorel.lib.protocol;

namespace DaliStandIn
{
    public class Bus
    {
        public static readonly byte[] DEFAULT_GTIN = { 0x04, 0x06, 0x04, 0x12, 0x34, 0x56 };

        private readonly object _lock = new object();
        private readonly Random _random = new Random(7);

        public Bus(params Gear[] pGear)
        {
            Gears = new List<Gear>(pGear);
        }

        /// <summary>
        /// Gear from arguments: a short address 0..63 or "-" for none, "h" appended for a HED
        /// gear, ":" and 12 hex digits for another GTIN. No arguments give gear at 0 and 1 and one
        /// without a short address.
        /// </summary>
        public static Bus fromArgs(IEnumerable<string> pArgs)
        {
            List<string> specs = pArgs.ToList();
            if (specs.Count == 0)
            {
                specs = new List<string> { "0", "1", "-" };
            }
            Bus bus = new Bus();
            foreach (string s in specs)
            {
                string[] parts = s.Split(':');
                string a = parts[0].TrimEnd('h');
                byte[] gtin = parts.Length > 1 ? Convert.FromHexString(parts[1]) : DEFAULT_GTIN;
                bus.Gears.Add(new Gear(a == "-" ? Gear.NO_ADDRESS : byte.Parse(a), gtin, (byte)bus.Gears.Count, parts[0].EndsWith("h")));
            }
            return bus;
        }

        public List<Gear> Gears { get; }
        public uint SearchAddress { get; private set; } = 0xFFFFFF;
        public byte Baud { get; private set; }

        /// <summary>
        /// The answer frame for one forward frame, or null for anything that is not a valid
        /// forward frame.
        /// </summary>
        public byte[] answer(byte[] pFrame)
        {
            if (pFrame == null || pFrame.Length != 7 || pFrame[0] != 0x2A || pFrame.Sum(b => b) % 256 != 0)
            {
                return null;
            }
            lock (_lock)
            {
                if (pFrame[1] == 0x80)
                {
                    Baud = pFrame[2] == 0x02 ? pFrame[3] : Baud;
                    byte[] ack = { 0xAA, 0x80, 0x03, pFrame[3], 0, 0, 0 };
                    ack[6] = FrameManager.calcChecksum(ack);
                    return ack;
                }
                List<int> replies = pFrame[1] == 0x00 ? dali(pFrame[3], pFrame[4]) : new List<int>();
                List<int> values = replies.Where(r => r != Gear.NO_ANSWER).ToList();
                byte[] data = values.Count > 0 ? new byte[] { (byte)values[0] } : null;
                return FrameManager.createDaliAnswerFrame(FrameManager.EDataLength.DATA_LENGTH_16_BIT, data, (byte)values.Distinct().Count());
            }
        }

        private List<int> dali(byte pAddress, byte pData)
        {
            List<int> replies = new List<int>();
            if (pAddress >= 0xA1 && pAddress <= 0xCB && (pAddress & 1) == 1)
            {
                int shift = pAddress == 0xB1 ? 16 : pAddress == 0xB3 ? 8 : pAddress == 0xB5 ? 0 : -1;
                if (shift >= 0)
                {
                    SearchAddress = (SearchAddress & ~(0xFFu << shift)) | ((uint)pData << shift);
                }
                foreach (Gear g in Gears.Where(g => !g.Restarting))
                {
                    replies.Add(special(g, pAddress, pData));
                }
            }
            else
            {
                bool single = pAddress < 0x80;
                foreach (Gear g in Gears.Where(g => !g.Restarting))
                {
                    if (targeted(g, pAddress))
                    {
                        replies.Add(g.command(pData, (pAddress & 1) == 0, single));
                    }
                }
            }
            return replies;
        }

        private static bool targeted(Gear pGear, byte pAddress)
        {
            if (pAddress >= 0xFE)
            {
                return true;
            }
            if (pAddress >= 0xFC)
            {
                return pGear.ShortAddress == Gear.NO_ADDRESS;
            }
            if (pAddress >= 0x80)
            {
                return pAddress < 0xA0 && (pGear.Groups >> ((pAddress >> 1) & 0x0F) & 1) == 1;
            }
            return pGear.ShortAddress == (pAddress >> 1);
        }

        private int special(Gear pGear, byte pAddress, byte pData)
        {
            bool selected = pGear.Initialising && pGear.Random == SearchAddress;
            switch (pAddress)
            {
                case 0xA1: pGear.Initialising = false; pGear.Withdrawn = false; break;
                case 0xA3: pGear.Dtr0 = pData; break;
                // A real DALI gear acts on this command only when the frame is repeated within 100
                // ms, and it leaves initialisation by itself after 15 minutes. Here one frame is
                // enough, and the state lasts until the 0xA1 case clears it.
                case 0xA5:
                    if (pData == 0x00 || (pData == 0xFF && pGear.ShortAddress == Gear.NO_ADDRESS) || pData == ((pGear.ShortAddress << 1) | 1))
                    {
                        pGear.Initialising = true;
                    }
                    break;
                case 0xA7:
                    if (pGear.Initialising)
                    {
                        uint r;
                        do
                        {
                            // A real gear draws its random address on its own and can collide with
                            // another gear. This stub redraws until no other gear holds the value,
                            // and the fixed seed of 7 repeats the same sequence on every run.
                            r = (uint)_random.Next(0, 0x1000000);
                        }
                        while (Gears.Any(g => g != pGear && g.Random == r));
                        pGear.Random = r;
                    }
                    break;
                case 0xA9: return pGear.Initialising && !pGear.Withdrawn && pGear.Random <= SearchAddress ? 0xFF : Gear.NO_ANSWER;
                case 0xAB: pGear.Withdrawn |= selected; break;
                case 0xB7:
                    if (selected)
                    {
                        pGear.ShortAddress = pData == 0xFF ? Gear.NO_ADDRESS : (byte)((pData >> 1) & 0x3F);
                    }
                    break;
                case 0xB9: return pGear.Initialising && pGear.ShortAddress == (pData >> 1) ? 0xFF : Gear.NO_ANSWER;
                case 0xBB: return selected ? (pGear.ShortAddress == Gear.NO_ADDRESS ? 0xFF : (pGear.ShortAddress << 1) | 1) : Gear.NO_ANSWER;
                case 0xC3: pGear.Dtr1 = pData; break;
                case 0xC5: pGear.Dtr2 = pData; break;
                case 0xC7: return pGear.writeMemory(pData);
                case 0xC9: pGear.writeMemory(pData); break;
            }
            return Gear.NO_ANSWER;
        }
    }
}
