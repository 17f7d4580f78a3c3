/*
 * Opens a test database and looks up the seeded gear by its GTIN. It then checks the type,
 * memory-bank unlock key and default output current found for that gear with firmware 1.0.
 */
using lantetra.lib.db_manager;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.fw_version;
using lantetra.lib.structs;
using SQLite.Net;
using Xunit;

namespace Lantetra.Tests
{
    /// <summary>
    /// Device lookup against databases built from 001_lantetra/src/db/*.sql.
    /// </summary>
    public class DbTests
    {
        [Fact]
        public void seededGearResolvesToTypeAWithDefaultsAndUnlockKey()
        {
            SQLiteConnection db = TestDatabase.open();
            DbDeviceManager devices = new DbDeviceManager(db);
            Ecg_t ecg = devices.getEcgByGtin(new byte[] { 0x04, 0x06, 0x04, 0x12, 0x34, 0x56 });
            FwVersion fw = devices.getFwVersionByString(ecg.ID, "1.0");

            Assert.Equal((uint)EcgType.A, devices.getEcgTypeId(ecg.ID, fw.ID));
            Assert.Equal(0x000055u, devices.getMemoryBankUnlockKey(3, ecg.ID, fw.ID));
            EcgSetting outputCurrent = new DbEcgConfigurationManager(db).getEcgDefaultSettings(ecg.ID, fw.ID).Single(s => s.DataOffset == 0);
            // Two bytes, high byte first: 0x01F4 is 500.
            Assert.Equal(new byte[] { 0x01, 0xF4 }, outputCurrent.Values);
        }
    }
}
