using lantetra.lib.controller;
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
    /// Login, user backend and device lookup against databases built from 001_lantetra/src/db/*.sql.
    /// </summary>
    public class DbTests
    {
        [Fact]
        public void SeededUsersLogInWithTheirRoles()
        {
            Controller controller = new Controller(TestDatabase.open());
            Assert.Equal(UserLevel.ADMIN, controller.getUserLevel(controller.login("admin", "password", false)));
            Assert.Equal(UserLevel.ENGINEERING, controller.getUserLevel(controller.login("engineer", "engineer", false)));
            Assert.Equal(UserLevel.PRODUCTION, controller.getUserLevel(controller.login("production", "production", false)));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Controller controller = new Controller(TestDatabase.open());
            Assert.Equal(0u, controller.login("engineer", "password", false));
        }

        [Fact]
        public void CreatedUserLogsInUntilDeleted()
        {
            Controller controller = new Controller(TestDatabase.open());
            Assert.True(controller.createUser("tester", "secret", "Test", "User", 3));
            uint id = controller.login("tester", "secret", false);
            Assert.Equal(UserLevel.PRODUCTION, controller.getUserLevel(id));

            Assert.True(controller.editUser(id, "tester2", "other", "Test", "User", 2));
            Assert.Equal(0u, controller.login("tester2", "secret", false));
            Assert.Equal(UserLevel.ENGINEERING, controller.getUserLevel(controller.login("tester2", "other", false)));

            Assert.True(controller.deleteUser(id));
            Assert.Equal(0u, controller.login("tester2", "other", false));
        }

        [Fact]
        public void SeededGearResolvesToTypeAWithDefaultsAndUnlockKey()
        {
            SQLiteConnection db = TestDatabase.open();
            DbDeviceManager devices = new DbDeviceManager(db);
            Ecg_t ecg = devices.getEcgByGtin(new byte[] { 0x04, 0x06, 0x04, 0x12, 0x34, 0x56 });
            FwVersion fw = devices.getFwVersionByString(ecg.ID, "1.0");

            Assert.Equal((uint)EcgType.A, devices.getEcgTypeId(ecg.ID, fw.ID));
            Assert.Equal(0x000055u, devices.getMemoryBankUnlockKey(3, ecg.ID, fw.ID));
            EcgSetting outputCurrent = new DbEcgConfigurationManager(db).getEcgDefaultSettings(ecg.ID, fw.ID).Single(s => s.DataOffset == 0);
            Assert.Equal(new byte[] { 0x01, 0xF4 }, outputCurrent.Values);
        }
    }
}
