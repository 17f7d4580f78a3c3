using System.IO;
using System.Linq;
using DaliStandIn;
using Xunit;
using static Core.Tests.DeviceBench;

namespace Core.Tests
{
    [Collection("Device")]
    public class DeviceFirmwareTests
    {
        private static string image(string pName, int pLength)
        {
            string path = Path.Combine(Path.GetTempPath(), pName);
            // Each byte is its index cut to eight bits, so index 300 holds 44.
            File.WriteAllBytes(path, Enumerable.Range(0, pLength).Select(i => (byte)i).ToArray());
            return path;
        }

        private static uint update(byte pProtocol, string pPath)
        {
            Server.scan();
            until(() => Server.getScanProgressInPercent() == 100);
            uint remaining = 0;
            Server.updateFirmware(Bus.DEFAULT_GTIN, pProtocol, pPath);
            until(() =>
            {
                // Max keeps the largest estimate, so a zero reported at the end does not hide an
                // earlier non-zero one.
                remaining = System.Math.Max(remaining, Server.getFirmwareUpdateRemainingDurationInSeconds());
                byte progress = Server.getFirmwareUpdateProgressInPercent();
                // A progress of 0xFF fails the test at once instead of waiting for 100.
                Assert.NotEqual(0xFF, progress);
                return progress == 100;
            }, 150);
            return remaining;
        }

        [Fact]
        public void stm8UpdateWritesEveryBlockAndTheCommit()
        {
            Bus bus = use();
            // Six blocks: six float steps of 16.67 add up to just below 100.
            update(2, image("device-fw.bin", 6 * 128));

            until(() => bus.Gears[0].bank(0x0A)[6] == 0x07 && bus.Gears[1].bank(0x0A)[6] == 0x07);
            until(() => Server.queryVersionNumber(0) == 0x08);
        }

        [Fact]
        public void hedUpdateSendsAllBlocksThenStartAndResetWork()
        {
            Gear hed = new Gear(0, Bus.DEFAULT_GTIN, 0, true);
            use(hed);
            // A result above zero shows that a remaining duration was reported at some point
            // during the update.
            Assert.True(update(3, image("device-hed.bin", 16384)) > 0);
            until(() => !hed.HedMode);
            Assert.Equal(111, hed.HedBlockIndex);

            // hedCmdStart is called again until it returns true.
            until(() => Server.hedCmdStart(0));
            Assert.True(hed.HedMode);
            Assert.True(Server.hedCmdReset(0));
            until(() => !hed.HedMode);
        }
    }
}
