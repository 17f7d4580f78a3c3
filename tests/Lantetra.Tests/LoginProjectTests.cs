/*
 * Exercises the login and project layer through a Controller opened on the test database: seeded
 * role logins, the user create, edit and delete cycle, remember-me, a JSON round trip of a
 * project's setting bytes, and name cutting and substring ranges. Tests share database state, so
 * they run in one non-parallel collection.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.project;
using Newtonsoft.Json;
using Xunit;

namespace Lantetra.Tests
{
    /// <summary>
    /// This empty class only carries the collection name and its no-parallel rule, which
    /// LoginProjectTests joins.
    /// </summary>
    [CollectionDefinition("LoginProject", DisableParallelization = true)]
    public class LoginProjectCollection { }

    // DbManager keeps one static connection, so these run apart from other database tests.
    [Collection("LoginProject")]
    public class LoginProjectTests
    {
        /// <summary>
        /// xUnit builds a new instance per fact, so each test opens its own Controller.
        /// </summary>
        private readonly Controller _controller = new Controller(TestDatabase.open());

        [Fact]
        public void seededUsersLogInWithTheLevelOfTheirRoleAndAWrongPasswordIsRefused()
        {
            Assert.Equal(UserLevel.ADMIN, _controller.getUserLevel(_controller.login("admin", "password", false)));
            Assert.Equal(UserLevel.ENGINEERING, _controller.getUserLevel(_controller.login("engineer", "engineer", false)));
            Assert.Equal(UserLevel.PRODUCTION, _controller.getUserLevel(_controller.login("production", "production", false)));
            Assert.True(_controller.userIsAdmin("admin"));
            // A refused login returns 0; here the engineer account is given the admin password.
            Assert.Equal(0u, _controller.login("engineer", "password", false));
        }

        [Fact]
        public void createdUserLogsInAfterEditUntilDeleted()
        {
            // Level 2 maps to ENGINEERING and 3 to PRODUCTION, as the level checks below assert.
            Assert.True(_controller.createUser("tester", " secret ", "T", "S", 2));
            uint id = _controller.login("tester", " secret ", false);
            Assert.Equal(UserLevel.ENGINEERING, _controller.getUserLevel(id));

            // An empty password on edit keeps the old one.
            Assert.True(_controller.editUser(id, "tester2", "", "T", "S", 3));
            // The password created as " secret " is accepted here as "secret", and the id survives
            // the rename.
            Assert.Equal(id, _controller.login("tester2", "secret", false));
            Assert.Equal(UserLevel.PRODUCTION, _controller.getUserLevel(id));

            Assert.True(_controller.deleteUser(id));
            Assert.Equal(0u, _controller.login("tester2", "secret", false));
        }

        [Fact]
        public void rememberMeLetsANonAdminInWithoutPasswordButNotAnAdmin()
        {
            // The true flag records remember-me for this user, which the next lines rely on.
            Assert.NotEqual(0u, _controller.login("engineer", "engineer", true));
            Assert.False(_controller.userRequiresPassword("engineer"));
            Assert.NotEqual(0u, _controller.login("engineer", "--------", true));

            // The result is not checked; the call only sets the admin's remember-me flag.
            _controller.login("admin", "password", true);
            Assert.True(_controller.userRequiresPassword("admin"));
            Assert.Equal(0u, _controller.login("admin", "--------", true));
        }

        [Fact]
        public void savedAndLoadedProjectKeepsEverySettingsBytes()
        {
            EcgProject project = new EcgProject();
            project.setSetting(new EcgSetting(1, 4, 2) { IsMultiByteValue = true, Endianness = Endianness.LITTLE_ENDIAN, Values = new List<byte> { 0x12, 0x34 } });
            project.setSetting(new EcgSetting(1, 6, 2) { IsMultiByteValue = true, Values = new List<byte> { 0x56, 0x78 } });
            // Snapshots the bytes as hex, "1234" and "5678", before any serialization.
            string[] before = project.getSettings().Select(s => Convert.ToHexString(s.Values.ToArray())).ToArray();

            // EcgProject.save writes this JSON (it also stores PathSave through WPF's Application);
            // EcgController.loadProject reads it back. Saved twice, as the footer's Save does.
            JsonConvert.SerializeObject(project);
            EcgProject loaded = JsonConvert.DeserializeObject<EcgProject>(JsonConvert.SerializeObject(project));

            Assert.Equal(before, project.getSettings().Select(s => Convert.ToHexString(s.Values.ToArray())));
            Assert.Equal(before, loaded.getSettings().Select(s => Convert.ToHexString(s.Values.ToArray())));
        }

        [Fact]
        public void projectNameIsCutAndSubstringGivesTheRangeFromAnyStart()
        {
            // A 120-character name is cut to 100.
            Assert.Equal(100, new EcgProject { Name = new string('n', 120) }.Name.Length);
            // A count past the end yields the rest of the string rather than failing.
            Assert.Equal("ab", _velrobex.lib.utilities.Utilities.substring("ab", 0, 25));
            Assert.Equal("def", _velrobex.lib.utilities.Utilities.substring("abcdef", 3, 3));
            Assert.Equal("cdef", _velrobex.lib.utilities.Utilities.substring("abcdef", 2, 4));
        }
    }
}
