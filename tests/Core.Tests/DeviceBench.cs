// Bench for the device tests: one in-process ExeliqoCore whose commands go through its queue and
// callbacks as the server runs them, with the DaliStandIn bus answering over the file link, or
// over a socat pty pair (COM7 <-> bag.tty) in the working folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using _exeliqo.lib.core;
using DaliStandIn;
using Xunit;
using static _exeliqo.lib.core.Exeliqo.EExeliqoCommands;

namespace Core.Tests
{
    [CollectionDefinition("Device")]
    public class DeviceCollection { }

    public class DeviceCore : ExeliqoCore
    {
        public byte[] run(EExeliqoCommands pId, params byte[] pData) => sendCommandReceiveAnswer(pId, pData);
    }

    public static class DeviceBench
    {
        public const string FILE_STREAM = "{\"CommunicatorType\":3}";
        public const string SERIAL_COM7 = "{\"CommunicatorType\":2,\"Parameter\":[{\"Name\":\"port\",\"Value\":\"COM7\"}]}";
        public static readonly DeviceCore Server = new DeviceCore();
        private static readonly Bus _bus = new Bus();
        private static readonly FileLink _link = new FileLink(_bus, Directory.GetCurrentDirectory());
        private static bool _onFileLink = false;

        /// <summary>
        /// Puts fresh gear on the file link's bus, by default at 0 and 1 and one without a short
        /// address; the bus keeps its search address, which the core caches. A query first lets
        /// the frames still queued reach the old gear.
        /// </summary>
        public static Bus use(params Gear[] pGear)
        {
            if (_onFileLink)
            {
                Server.run(CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED);
            }
            _bus.Gears.Clear();
            _bus.Gears.AddRange(pGear.Length > 0 ? pGear : Bus.fromArgs(new string[0]).Gears);
            if (!_onFileLink)
            {
                connect(FILE_STREAM);
            }
            return _bus;
        }

        /// <summary>
        /// Runs pBody with the core on SERIAL COM7, a socat pty pair whose other end the stand-in
        /// serves, then goes back to the file link.
        /// </summary>
        public static void onSerial(Bus pBus, Action pBody)
        {
            use();
            _bus.Gears.Clear();
            File.Delete("COM7");
            File.Delete("bag.tty");
            using Process socat = Process.Start("socat", "pty,raw,echo=0,link=COM7 pty,raw,echo=0,link=bag.tty");
            try
            {
                until(() => File.Exists("COM7") && File.Exists("bag.tty"));
                using (new SerialLink(pBus, "bag.tty"))
                {
                    connect(SERIAL_COM7);
                    pBody();
                    connect(FILE_STREAM);
                }
            }
            finally
            {
                socat.Kill();
            }
        }

        public static void connect(string pJson)
        {
            _onFileLink = false;
            Server.run(CMD_EXELIQO_SET_COMMUNICATOR, Encoding.ASCII.GetBytes(pJson));
            Thread.Sleep(300);
            until(() => Server.run(CMD_EXELIQO_IS_INTERFACE_CONNECTED)[0] == 0xFF);
            _onFileLink = pJson == FILE_STREAM;
        }

        public static void until(Func<bool> pCondition, int pSeconds = 10)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!pCondition())
            {
                Assert.True(sw.Elapsed.TotalSeconds < pSeconds, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
