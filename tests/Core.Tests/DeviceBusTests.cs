using System.Linq;
using DaliStandIn;
using Xunit;
using static _exeliqo.lib.core.Exeliqo.EExeliqoCommands;
using static Core.Tests.DeviceBench;

namespace Core.Tests
{
    [Collection("Device")]
    public class DeviceBusTests
    {
        private static void scan()
        {
            Server.scan();
            // The scan runs in the background. The wait ends when progress reaches 100, and until
            // fails the test if that takes more than 10 seconds.
            until(() => Server.getScanProgressInPercent() == 100);
        }

        [Fact]
        public void scanListsTheAddressedGearWithTheirGtin()
        {
            use();
            scan();

            Assert.Equal(new byte[] { 0, 1 }, Server.getDeviceAddresses());
            Assert.Equal(2, Server.getNumConnectedDevices());
            foreach (byte a in Server.getDeviceAddresses())
            {
                Assert.Equal(Bus.DEFAULT_GTIN, Server.run(CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, a, 0, 3, 6));
            }
        }

        [Fact]
        public void addressingGivesTheGearWithoutAddressAFreeOne()
        {
            Bus bus = use();
            scan();

            Server.addressDevices();
            until(() => !Server.isAddressingRunning());

            Assert.Equal(new byte[] { 0, 1, 2 }, Server.getDeviceAddresses());
            // With the default gear at 0, 1 and "-", the third gear had no short address, so
            // addressing gave it 2, the first address after 0 and 1.
            Assert.Equal(2, bus.Gears[2].ShortAddress);
        }

        [Fact]
        public void duplicateShortAddressesAreFoundAndErased()
        {
            Bus bus = use();
            // Without a scan the device list is empty, so addressing hands out address 0 again.
            Server.clearDevices();
            Server.addressDevices();
            until(() => !Server.isAddressingRunning());
            Assert.Equal(new byte[] { 0 }, Server.getDeviceAddresses());

            Server.detectDuplicateShortAddresses();
            until(() => !Server.isDuplicateAddressDetectionRunning());
            Assert.True(Server.duplicateAddressFound());

            Server.resolveDuplicateAddresses();
            until(() => !Server.isAddressResolvingRunning());
            Assert.True(Server.duplicateAddressFound());
            Assert.Empty(Server.getDeviceAddresses());
            // The erase is expected to answer 0xFF. The loop then waits until no gear on the bus
            // has a short address left.
            Assert.Equal(0xFF, Server.run(CMD_EXELIQO_ERASE_SHORT_ADDRESS, 1)[0]);
            until(() => bus.Gears.All(g => g.ShortAddress == Gear.NO_ADDRESS));
        }
    }
}
