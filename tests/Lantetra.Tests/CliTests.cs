// Command-line mode: the help lists the options under the names App parses, and a
// project file is written as Cli does it (EcgProgrammer, single mode) through the core into the
// stand-in gear. Cli itself is a WPF window; its waits and exit codes are not run here.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DaliStandIn;
using lantetra.lib.cli_option_manager;
using lantetra.lib.controller;
using lantetra.lib.db_manager;
using lantetra.lib.ecg_programmer;
using lantetra.lib.enums;
using lantetra.lib.exception;
using lantetra.lib.fw_version;
using lantetra.lib.project;
using Newtonsoft.Json;
using Xunit;

namespace Lantetra.Tests
{
    [Collection("Bus")]
    public class CliTests
    {
        [Fact]
        public void helpListsEveryOptionUnderTheNameAppParses()
        {
            string app = File.ReadAllText(TestDatabase.repoFile("001_lantetra/src/selnorel_gui/App.xaml.cs"));
            IEnumerable<string> parsed = Regex.Matches(app, "case \"-(\\w+)\"").Select(m => m.Groups[1].Value);
            Assert.Equal(parsed.OrderBy(x => x), CliOptionManager.Options.Select(o => o.Name).OrderBy(x => x));
        }

        /// <summary>
        /// The controller after Cli's initController and loadProject: its constructor and loadProject
        /// touch WPF, so the fields are set here and the project file is read as loadProject reads it.
        /// </summary>
        private static EcgController loadProjectFile()
        {
            var db = TestDatabase.open(out string folder);
            var project = new EcgProject { EcgId = 1, Firmware = new FwVersion(1, "1.0"), Gtin = new List<byte>(Bus.DEFAULT_GTIN) };
            new DbEcgConfigurationManager(db).getEcgDefaultSettings(1, 1).ForEach(project.addSetting);
            project.getSettings()[0].Values = new List<byte> { 0x02, 0x58 };
            string file = Path.Combine(folder, "p.exeliqo");
            File.WriteAllText(file, JsonConvert.SerializeObject(project));

            var c = (EcgController)RuntimeHelpers.GetUninitializedObject(typeof(EcgController));
            set(c, "_exeliqo", BusBench.Core);
            set(c, "_dbDeviceManager", new DbDeviceManager(db));
            set(c, "_ecgProject", JsonConvert.DeserializeObject<EcgProject>(File.ReadAllText(file)));
            return c;
        }

        /// <summary>
        /// Polls for up to 5 s, as Cli waits for the interface and the device.
        /// </summary>
        private static bool waitFor(Func<bool> pCondition)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!pCondition() && sw.ElapsedMilliseconds < 5000) Thread.Sleep(10);
            return pCondition();
        }

        private static void set(EcgController c, string f, object v) => typeof(EcgController).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, v);

        [Fact]
        public void projectFileIsWrittenIntoTheSingleGearAndExecuted()
        {
            EcgController c = loadProjectFile();
            Gear gear = new Gear(0, Bus.DEFAULT_GTIN, 0);
            BusBench.use(new Bus(gear));
            Assert.True(waitFor(() => BusBench.Core.isSingleDeviceConnected()));

            new EcgProgrammer(c).writeConfiguration(ProgrammingMode.SINGLE, 255, c.getEndianness(), true);

            Assert.True(waitFor(() => gear.bank(4)[0] == 0x01));
            Assert.Equal(new byte[] { 0x02, 0x58 }, gear.bank(3)[0..2]);
        }

        [Fact]
        public void withoutGearTheWriteFailsAsUnsupportedEcg()
        {
            EcgController c = loadProjectFile();
            BusBench.use(new Bus());
            Assert.Throws<InvalidGtinException>(() => new EcgProgrammer(c).writeConfiguration(ProgrammingMode.SINGLE, 255, c.getEndianness(), true));
        }
    }
}
