/*
 * Tests the program's communication layer: a pipe server and client built on one shared core, and
 * the console server that turns a typed line into a core command and logs the answer. It also
 * covers frame checking in Eip, how ConsoleIP splits typed words into bytes, and the CRC-16
 * routine. The assembly attribute turns off parallel test runs. Tests that share the static core,
 * the lazily started pipe client or the device bench therefore run one after another.
 */
using System.Collections.Concurrent;
using _exeliqo.lib.core;
using _velrobex.lib.def;
using PipesClientTest;
using Selnorel.lib.crc;
using Selnorel.lib.logger;
using Selnorel.lib.protocol;
using Selnorel.lib.server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>Keeps every logged line, so a test can see what the console server answered.</summary>
    class CaptureLogger : Logger
    {
        /// <summary>
        /// A concurrent queue, as the server logs while the test thread reads the lines in
        /// SpinWait.
        /// </summary>
        public ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        public override void log(string txt, int lineNumber = 0, bool drawOnScreen = true) { Lines.Enqueue(txt); }
    }

    public class ServerTests
    {
        private static readonly ExeliqoCore _core = new ExeliqoCore();
        private static PipeClient _client;

        /// <summary>The server program's pipe server on the one core, started once per test run.</summary>
        internal static PipeClient client()
        {
            // Built on the first call and kept in a static field, so every test gets the same
            // server and client, with the shared core as the command handler.
            if (_client == null)
            {
                PipeServer server = new PipeServer(new Eip(), 1);
                server.assignExecuteCommandEventHandler(_core.sendCommandIgnoreAnswer);
                server.run();
                _client = new PipeClient("EXELIQOserver", new Eip());
            }
            return _client;
        }

        [Fact]
        public void pipeRoundTripKeepsTheDeviceList()
        {
            PipeClient c = client();
            // The client is shared across tests, so its list is cleared first and again at the
            // end.
            c.clearDevices();
            Assert.True(c.addDevice(5, new byte[] { 4, 6, 4, 0x12, 0x34, 0x56 }));
            Assert.True(c.addDevice(9, new byte[] { 4, 6, 4, 0x12, 0x34, 0x56 }));
            Assert.Equal(2, c.getNumConnectedDevices());
            // Addresses come back in the order they were added.
            Assert.Equal(new byte[] { 5, 9 }, c.getDeviceAddresses());
            Assert.True(c.removeDevice(5));
            Assert.Equal(new byte[] { 9 }, c.getDeviceAddresses());
            c.clearDevices();
            Assert.Equal(0, c.getNumConnectedDevices());
        }

        [Fact]
        public void typedConsoleLineReachesTheCoreAndItsAnswerComesBack()
        {
            ConsoleIP protocol = new ConsoleIP();
            ConsoleServer server = new ConsoleServer(protocol);
            CaptureLogger logger = new CaptureLogger();
            server.assignLogger(logger);
            server.assignExecuteCommandEventHandler(_core.sendCommandIgnoreAnswer);

            // Parsed as command 0x03 with payload 0x67, the same form the word-parsing test below
            // checks.
            protocol.parse(Def.ENCODING.GetBytes("0x03 0x67"));

            // The answer is 0x00 or 0xFF, as other tests may have set a communicator.
            SpinWait.SpinUntil(() => logger.Lines.Any(l => l.StartsWith("CMD_EXELIQO_IS_INTERFACE_CONNECTED says: 0x")), 3000);
            // The wait above gives up after 3 s without failing; this assertion is what fails the
            // test.
            Assert.Contains(logger.Lines, l => l.StartsWith("CMD_EXELIQO_IS_INTERFACE_CONNECTED says: 0x"));
        }

        [Fact]
        public void eipDropsFramesWithWrongCrcOrEndByteAndKeepsEachLinksParseState()
        {
            List<byte[]> received = new List<byte[]>();
            Eip eip = new Eip();
            eip.assignFrameReceivedEventHandler((cmd, payload) => received.Add(payload));
            byte[] good = eip.createFrame(0x03, new byte[] { 0x67, 0x01 });

            byte[] badCrc = (byte[])good.Clone();
            // Flips every bit of the next-to-last byte, the one taken as the checksum, and leaves
            // the end byte intact.
            badCrc[badCrc.Length - 2] ^= 0xFF;
            byte[] badEnd = (byte[])good.Clone();
            badEnd[badEnd.Length - 1] = 0x04;
            eip.parse(badCrc);
            eip.parse(badEnd);
            Assert.Empty(received);

            eip.parse(good);
            Assert.Equal(new byte[] { 0x67, 0x01 }, Assert.Single(received));

            // Two links whose frames arrive in halves, one after the other: each keeps its own parse state.
            List<byte[]> otherReceived = new List<byte[]>();
            Eip other = new Eip();
            other.assignFrameReceivedEventHandler((cmd, payload) => otherReceived.Add(payload));
            byte[] otherFrame = other.createFrame(0x03, new byte[] { 0x68 });
            // Each link gets the first three bytes of its frame before either gets the rest, so
            // both frames arrive only if each Eip keeps its own partial frame.
            eip.parse(good.Take(3).ToArray());
            other.parse(otherFrame.Take(3).ToArray());
            eip.parse(good.Skip(3).ToArray());
            other.parse(otherFrame.Skip(3).ToArray());
            Assert.Equal(2, received.Count);
            Assert.Equal(new byte[] { 0x67, 0x01 }, received[1]);
            Assert.Equal(new byte[] { 0x68 }, Assert.Single(otherReceived));
        }

        [Fact]
        public void consoleWordsAreReadByTheirLength()
        {
            byte cmd = 0;
            byte[] payload = null;
            ConsoleIP protocol = new ConsoleIP();
            protocol.assignFrameReceivedEventHandler((c, p) => { cmd = c; payload = p; });

            // Words become bytes by their digit count: 0x3 gives 03, 0x102 gives 01 02, 0x0305
            // gives 03 05 and 0x0A0B0C0D gives four bytes. The seven-digit 0x1234567 adds nothing
            // to the payload.
            protocol.parse(Def.ENCODING.GetBytes("0x3 0x67 0x102 0x0305 0x0A0B0C0D 0x1234567"));
            Assert.Equal(0x03, cmd);
            Assert.Equal(new byte[] { 0x67, 0x01, 0x02, 0x03, 0x05, 0x0A, 0x0B, 0x0C, 0x0D }, payload);

            // 0xZZ is not hex, so the words up to it are dropped, and 0x05 is taken as the command
            // with 0x06 as its payload.
            protocol.parse(Def.ENCODING.GetBytes("0x03 0xZZ 0x05 0x06"));
            Assert.Equal(0x05, cmd);
            Assert.Equal(new byte[] { 0x06 }, payload);
        }

        [Fact]
        public void crc16IsCcittFalse()
        {
            // 0x29B1 is the standard check value of CRC-16/CCITT-FALSE for the ASCII string
            // 123456789.
            Assert.Equal(0x29B1, Crc16.computeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
