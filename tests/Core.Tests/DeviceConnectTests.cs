using DaliStandIn;
using Xunit;
using static _exeliqo.lib.core.Exeliqo.EExeliqoCommands;
using static Core.Tests.DeviceBench;

namespace Core.Tests
{
    [Collection("Device")]
    public class DeviceConnectTests
    {
        [Fact]
        public void connectsOverSerialCom7AndOverTheFileLink()
        {
            onSerial(Bus.fromArgs(new string[0]), () =>
            {
                Assert.Equal(0xFF, Server.run(CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED)[0]);
                Assert.Equal(0xFF, Server.run(CMD_EXELIQO_IS_SINGLE_DEVICE_CONNECTED)[0]);
            });
            // The file link's bus is empty, so the gear are gone only once the switch is made.
            Assert.Equal(0x00, Server.run(CMD_EXELIQO_IS_ANY_DEVICE_CONNECTED)[0]);
        }
    }
}
