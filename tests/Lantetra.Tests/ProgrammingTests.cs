// ECG programming: EcgProgrammer and write protocol A put the seeded ECG's project into
// the DaliStandIn gear through the core (BusBench), read it back and verify it.
using System.Reflection;
using System.Runtime.CompilerServices;
using DaliStandIn;
using lantetra.lib.controller;
using lantetra.lib.db_manager;
using lantetra.lib.ecg_programmer;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.exception;
using lantetra.lib.fw_version;
using lantetra.lib.project;
using Xunit;

namespace Lantetra.Tests
{
    /// <summary>
    /// The "Bus" collection puts these tests with any other class of that name, so xUnit runs them
    /// one after another while BusBench.use swaps the bus behind the shared core.
    /// </summary>
    [Collection("Bus")]
    public class ProgrammingTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts from a new
        /// controller and project.
        /// </summary>
        private readonly EcgController _controller;
        private readonly EcgProgrammer _programmer;

        public ProgrammingTests()
        {
            // The controller's constructor builds WPF parts, so the fields the programming uses are set here.
            var db = TestDatabase.open();
            // GetUninitializedObject runs no constructor or field initializer, so only the fields
            // set below hold values and every other field of the controller stays at its default.
            _controller = (EcgController)RuntimeHelpers.GetUninitializedObject(typeof(EcgController));
            // The GTIN matches Bus.DEFAULT_GTIN so gear built with that GTIN belongs to this
            // project; the 32 hex digits give the 16 bytes the live test expects at bank 3 offsets
            // 82 to 97.
            var project = new EcgProject { EcgId = 1, Firmware = new FwVersion(1, "1.0"), Gtin = new List<byte>(Bus.DEFAULT_GTIN), ProjectCodeEntire = "00112233445566778899AABBCCDDEEFF" };
            // Every default setting the test database returns for (1, 1) is added to the project.
            new DbEcgConfigurationManager(db).getEcgDefaultSettings(1, 1).ForEach(project.addSetting);
            // 0x02 0x58 differs from a zeroed bank, so the tests can tell a written gear from an
            // untouched one at bank 3 offsets 0 and 1.
            project.getSetting(3, 0, 2).Values = new List<byte> { 0x02, 0x58 };
            set("_ecgProject", project);
            set("_exeliqo", BusBench.Core);
            set("_dbDeviceManager", new DbDeviceManager(db));
            set("_dbEcgConfigurationManager", new DbEcgConfigurationManager(db));
            _programmer = new EcgProgrammer(_controller);
        }

        /// <summary>
        /// GetField returns null for a name it can't find, so renaming one of these controller
        /// fields makes the constructor throw a NullReferenceException.
        /// </summary>
        private void set(string pField, object pValue) => typeof(EcgController).GetField(pField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_controller, pValue);

        [Fact]
        public void liveTestWritesSettingsGuidTimestampChecksumAndExecuteThenVerifies()
        {
            Gear gear = new Gear(0, Bus.DEFAULT_GTIN, 0);
            BusBench.use(new Bus(gear));

            _programmer.writeVerifyConfiguration(_controller.getEndianness());

            byte[] bank3 = gear.bank(3);
            foreach (EcgSetting s in _controller.getSettings())
            {
                // Each setting's bytes must appear in bank 3 starting at its DataOffset.
                Assert.Equal(s.Values, bank3.Skip(s.DataOffset).Take(s.Values.Count));
            }
            Assert.Equal(new byte[] { 0x02, 0x58 }, bank3[0..2]);
            Assert.Equal(Convert.FromHexString("00112233445566778899AABBCCDDEEFF"), bank3[82..98]);
            // The timestamp's first byte is the year modulo 100, so a year ending in 07 is stored
            // as 7.
            Assert.Equal((byte)(DateTime.Now.Year % 100), bank3[98]);
            // Minus sum over settings, GUID and timestamp, high byte first at 103.
            Assert.Equal(0, (bank3[0..103].Sum(b => b) + (bank3[103] << 8 | bank3[104])) & 0xFFFF);
            // Byte 0 of bank 4 set to 0x01 shows that the execute command reached the gear.
            Assert.Equal(0x01, gear.bank(4)[0]);
        }

        [Fact]
        public void installationWritesOnlyTheGivenAddressReadsItBackAndVerifyFindsAMismatch()
        {
            // The default bus is read here as holding at least two gears, indexed 0 and 1.
            Bus bus = BusBench.use();

            _programmer.writeConfiguration(ProgrammingMode.INSTALLATION, 1, _controller.getEndianness(Bus.DEFAULT_GTIN));
            // DALI-2 writes are sent without reply; the execute command is the last of them.
            for (int i = 0; i < 500 && bus.Gears[1].bank(4)[0] != 0x01; i++) Thread.Sleep(20);
            // The poll waits at most 500 × 20 ms = 10 s; after it, gear 1 holds the seeded bytes
            // while gear 0 stays zero, so only address 1 was written.
            Assert.Equal(new byte[] { 0x02, 0x58 }, bus.Gears[1].bank(3)[0..2]);
            Assert.Equal(new byte[] { 0, 0 }, bus.Gears[0].bank(3)[0..2]);

            // Changing the gear's byte directly shows that the read-back takes the gear's contents
            // over the project's 0x58.
            bus.Gears[1].bank(3)[1] = 0x2C;
            _programmer.readConfiguration(1, Endianness.BIG_ENDIAN);
            Assert.Equal(new byte[] { 0x02, 0x2C }, _controller.getSetting(3, 0, 2).Values);
            // Gear 0 still holds zeros, while the project now holds 0x02 0x2C, so verifying
            // against address 0 must fail.
            Assert.Throws<ValueMissmatchException>(() => _programmer.verifyConfiguration(0, Endianness.BIG_ENDIAN));
        }

        [Fact]
        public void factoryWriteProgramsTheGearAndSeesItRestart()
        {
            Gear gear = new Gear(3, Bus.DEFAULT_GTIN, 0);
            BusBench.use(new Bus(gear));

            // Erase, address one gear, identify it by GTIN, write broadcast, then see it drop off.
            _programmer.writeConfiguration(ProgrammingMode.FACTORY, 0xFF, _controller.getEndianness(Bus.DEFAULT_GTIN));

            Assert.Equal(new byte[] { 0x02, 0x58 }, gear.bank(3)[0..2]);
            Assert.Equal(0x01, gear.bank(4)[0]);
            // Losing its short address is how the test sees the gear restart after the broadcast
            // write.
            Assert.Equal(Gear.NO_ADDRESS, gear.ShortAddress);
        }

        [Fact]
        public void writeWithNoGearAnsweringRaisesWriteValueException()
        {
            BusBench.use(new Bus());
            // An empty bus has no gear to answer at address 0, so the write fails.
            Assert.Throws<WriteValueException>(() => _programmer.writeConfiguration(ProgrammingMode.INSTALLATION, 0, Endianness.BIG_ENDIAN));
        }
    }
}
