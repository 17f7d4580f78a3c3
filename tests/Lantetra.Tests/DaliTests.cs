// DALI module: the frames the desk, address, DT8 and info views hand to
// DaliController.sendBytes go through the core to the DaliStandIn bus on the file link, and the
// answers are read by the views' rules (answer[1] == 2, bit 0/1 of answer[2], value in answer[3]).
using System.Reflection;
using System.Runtime.CompilerServices;
using _exeliqo.lib.core;
using _velrobex.lib.enums;
using DaliStandIn;
using lantetra.lib.controller;
using Xunit;

namespace Lantetra.Tests
{
    /// <summary>
    /// One core per process (CommandManager is static) with the stand-in bus behind the file link
    /// in the working folder; tests that use it belong to the "Bus" collection.
    /// </summary>
    internal static class BusBench
    {
        public static readonly ExeliqoCore Core = new ExeliqoCore();
        private static readonly Bus _bus = new Bus();
        private static readonly FileLink _link = new FileLink(_bus, ownFolder());
        private static bool _connected = false;

        /// <summary>
        /// The core's file link uses bufferOut.txt/bufferIn.txt in the working folder; a fresh one
        /// per process keeps test runs that share the output folder from answering each other.
        /// </summary>
        private static string ownFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dali-bus-" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.SetCurrentDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Puts the gear of a fresh bus (default: gear at 0 and 1 and one without a short address) behind the link.
        /// </summary>
        public static Bus use(Bus pBus = null)
        {
            _bus.Gears.Clear();
            _bus.Gears.AddRange((pBus ?? Bus.fromArgs(new string[0])).Gears);
            if (!_connected)
            {
                Core.setCommunicator(CommunicatorType.FILE_STREAM, null);
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                while (!Core.isInterfaceConnected())
                {
                    Assert.True(sw.ElapsedMilliseconds < 10000, "file link not connected");
                    Thread.Sleep(20);
                }
                _connected = true;
            }
            return _bus;
        }
    }

    [Collection("Bus")]
    public class DaliTests
    {
        private readonly DaliController _controller;
        // The views reuse one telegram buffer, so byte 6 still holds the previous checksum.
        private readonly byte[] _telegram = new byte[7];

        public DaliTests()
        {
            // The constructor builds the WPF areas; sendBytes needs only the core.
            _controller = (DaliController)RuntimeHelpers.GetUninitializedObject(typeof(DaliController));
            typeof(DaliController).GetField("_velrobex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_controller, BusBench.Core);
        }

        private byte[] send(byte pFlags, byte pAddress, byte pData)
        {
            _telegram[0] = 0x2A;
            _telegram[2] = pFlags;
            _telegram[3] = pAddress;
            _telegram[4] = pData;
            return _controller.sendBytes(_telegram);
        }

        private static bool yes(byte[] pAnswer) => pAnswer[1] == 0x02 && pAnswer[2] == 0x01;

        [Fact]
        public void deskSendsDtrAndCommandsDecodesTheAnswerAndSetsTheSliderLevel()
        {
            Bus bus = BusBench.use();

            send(0x00, 0xA3, 42);                       // DTR0 42
            byte[] answer = send(0x00, 0x03, 0x98);     // A1 Query Content DTR0
            Assert.True(yes(answer));
            Assert.Equal(42, answer[3]);

            Assert.Equal(0x00, send(0x00, 0x05, 0x91)[2]); // A2 Query Control Gear: nobody there

            send(0x00, 0x00, 100);                      // slider: A0 DAP 100
            send(0x00, 0xFC, 30);                       // slider: unaddressed DAP 30
            Assert.Equal(new byte[] { 100, 0, 30 }, bus.Gears.Select(g => g.Level).ToArray());
        }

        [Fact]
        public void addressAllCompareAndProgramGiveTheFoundGearItsShortAddress()
        {
            Bus bus = BusBench.use(new Bus(new Gear(Gear.NO_ADDRESS, Bus.DEFAULT_GTIN, 0)));

            send(0x00, 0xA1, 0x00);                     // Terminate
            send(0x01, 0xA5, 0x00);                     // Initialise (all)
            send(0x01, 0xA7, 0x00);                     // Randomise
            uint random = bus.Gears[0].Random;
            foreach (uint search in new[] { random - 1, random })
            {
                send(0x00, 0xB5, (byte)search);
                send(0x00, 0xB3, (byte)(search >> 8));
                send(0x00, 0xB1, (byte)(search >> 16));
                Assert.Equal(search == random, send(0x00, 0xA9, 0x00)[2] != 0x00);   // Compare
            }
            send(0x00, 0xB7, (5 << 1) + 1);             // Progr. Short Addr. 5
            send(0x00, 0xAB, 0x00);                     // Withdraw

            Assert.Equal(5, bus.Gears[0].ShortAddress);
            Assert.Equal(0x00, send(0x00, 0xA9, 0x00)[2]);
        }

        [Fact]
        public void dt8ColourTemperatureLoadsDtr1AndDtr0WithTheMirekValue()
        {
            Bus bus = BusBench.use();

            // 2700 K: 1e6 / 2700 = 370 mirek, DTR1 1 and DTR0 114, then Enable DT8 and Set Tc.
            Assert.NotNull(send(0x00, 0xC3, 1));
            Assert.NotNull(send(0x00, 0xA3, 114));
            Assert.NotNull(send(0x00, 0xC1, 8));
            Assert.NotNull(send(0x00, 0xFF, 231));

            Assert.All(bus.Gears, g => Assert.Equal((1, 114), (g.Dtr1, g.Dtr0)));
        }

        [Fact]
        public void infoBusPowerFrameIsAnsweredByTheInterface()
        {
            BusBench.use();

            byte[] answer = _controller.sendBytes(new byte[] { 0x2A, 0x80, 0x06, 0x01, 0x00, 0x00, 0x00 });

            Assert.Equal(new byte[] { 0xAA, 0x80 }, answer.Take(2).ToArray());
            Assert.Equal(0x01, answer[3]);
        }
    }
}
