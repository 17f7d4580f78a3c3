using _velrobex.lib.enums;
using DaliStandIn;
using Xunit;
using static _exeliqo.lib.core.Exeliqo.EExeliqoCommands;
using static Core.Tests.DeviceBench;

namespace Core.Tests
{
    [Collection("Device")]
    public class DeviceMemoryTests
    {
        [Fact]
        public void memoryIsUnlockedReadWrittenAndReadBack()
        {
            Bus bus = use();
            Server.sendMemoryBankUnlockKey(0x12, 0x34, 0x56);
            Assert.Equal(new byte[] { 0x01, 0x00 }, Server.run(CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, 1, 0, 9, 2));
            // The read's answer comes after every frame of the key has reached the bus.
            Assert.Equal(0x123456u, bus.SearchAddress);

            Server.enableWriteMemory(1);
            Server.run(CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_0, 0x10);
            Server.run(CMD_EXELIQO_DALI_DATA_TRANSFER_REGISTER_1, 0x05);
            Assert.Equal(0xFF, Server.run(CMD_EXELIQO_WRITE_MEMORY_LOCATION, 0xAB, (byte)DaliEdition.DALI_I, 1)[0]);
            // DTR0 was loaded with 0x10 and reads 0x11 after the one-byte write, so the write
            // moved it on by one.
            Assert.Equal(0x11, Server.run(CMD_EXELIQO_QUERY_CONTENT_DTR0, 1)[3]);
            // The read-back uses the same 5 and 0x10 that were loaded into DTR1 and DTR0 before
            // the write.
            Assert.Equal(new byte[] { 0xAB }, Server.run(CMD_EXELIQO_DALI_READ_MEMORY_LOCATION, 1, 5, 0x10, 1));
            Assert.True(Server.identifyDeviceByAddress(1, Bus.DEFAULT_GTIN));
        }

        [Fact]
        public void lampLevelVersionBaudAndRawFramesReachTheGear()
        {
            Bus bus = use();
            Server.dapc(0, 200);
            Assert.True(Server.queryLampPowerOn(0));
            Assert.True(Server.daliOff(0));
            Assert.False(Server.queryLampPowerOn(0));
            Assert.Equal(0x08, Server.queryVersionNumber(1));

            Assert.True(Server.setBagDaliBaud(DaliBaud.BAUD_1200));
            // Selecting BAUD_1200 is expected to leave the bus at baud code 0x03.
            Assert.Equal(0x03, bus.Baud);
            // QUERY CONTROL GEAR to short address 1, answered with yes (FF).
            Assert.Equal(new byte[] { 0xAA, 0x02, 0x01, 0xFF, 0x00, 0x00, 0x54 }, Server.run(CMD_EXELIQO_SEND_BYTES, 0x2A, 0x00, 0x04, 0x03, 0x91, 0x00, 0x3E));
        }
    }
}
