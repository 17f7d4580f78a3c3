/*
 * Checks the monitors, the ECG label PDF and the label's encoded code for the seeded ECG.
 * selectSeededEcg builds a controller without running its constructor. It sets only the project,
 * device manager and configuration manager fields by reflection, so every other field keeps its
 * default value. The label tests produce their label through EcgLabelFactory from that controller.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using iTextSharp.text.pdf;
using lantetra.lib._2dcode;
using lantetra.lib.controller;
using lantetra.lib.db_manager;
using lantetra.lib.ecg_label;
using lantetra.lib.factory;
using lantetra.lib.fw_version;
using lantetra.lib.monitor;
using lantetra.lib.project;
using Xunit;

namespace Lantetra.Tests
{
    public class MonitoringPdfTests
    {
        /// <summary>
        /// The seeded ECG with its firmware and default settings, as the entry page selects them. The
        /// controller's constructor and selection methods touch WPF, so its fields are set here.
        /// </summary>
        private static EcgController selectSeededEcg()
        {
            var db = TestDatabase.open();
            var c = (EcgController)RuntimeHelpers.GetUninitializedObject(typeof(EcgController));
            // A new project code on each call, so the PDF check matches the label from this run.
            var project = new EcgProject { EcgId = 1, Firmware = new FwVersion(1, "1.0"), OrderNumber = 1001, ProjectCodeEntire = Guid.NewGuid().ToString("N") };
            new DbEcgConfigurationManager(db).getEcgDefaultSettings(1, 1).ForEach(project.addSetting);
            set(c, "_ecgProject", project);
            set(c, "_dbDeviceManager", new DbDeviceManager(db));
            set(c, "_dbEcgConfigurationManager", new DbEcgConfigurationManager(db));
            return c;
        }

        private static void set(EcgController c, string f, object v) => typeof(EcgController).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, v);

        [Fact]
        public void monitorsOfTheEcgAndFirmwareComeWithEachUsersStoredState()
        {
            var manager = new DbEcgMonitorManager(TestDatabase.open());
            EcgMonitor m = Assert.Single(manager.getMonitors(1, 2, 1));
            Assert.Equal(("Temperature", 2u, true), (m.Name, m.TransformerId, m.Enabled));

            // Turning the monitor off for 2 leaves it on when listed with 3, so the state is
            // stored per that second argument.
            manager.updateMonitorState(m.ID, 2, false);
            Assert.False(manager.getMonitors(1, 2, 1)[0].Enabled);
            Assert.True(manager.getMonitors(1, 3, 1)[0].Enabled);
            // Set back to on; the list must still hold exactly one monitor.
            manager.updateMonitorState(m.ID, 2, true);
            Assert.True(Assert.Single(manager.getMonitors(1, 2, 1)).Enabled);
        }

        [Fact]
        public void ecgLabelPdfIsWrittenWithItsSettingsAndCode()
        {
            EcgController c = selectSeededEcg();
            EcgLabel label = new EcgLabelFactory(c).produceEcgLabel();
            Assert.IsType<EcgLabel_A>(label);
            string path = Path.Combine(Path.GetTempPath(), "label-" + Guid.NewGuid().ToString("N") + ".pdf");

            label.generateEcgLabel(path);

            var reader = new PdfReader(path);
            Assert.Equal(1, reader.NumberOfPages);
            // The raw content stream of page 1, decoded byte for byte so its text operators can be
            // searched.
            string content = Encoding.Latin1.GetString(reader.GetPageContent(1));
            Assert.Contains("Project code: " + c.getEcgProject().ProjectCode, content);
            Assert.Contains("Iout = 500 mA", content);
            // Do is the PDF operator that paints an XObject, which is how an image appears in the
            // content stream.
            Assert.Contains(" Do", content);
        }

        [Fact]
        public void ecgLabelCodeHoldsOrderNumberFirmwareSettingsAndAClosingChecksum()
        {
            string code = new EcgLabelFactory(selectSeededEcg()).produceEcgLabel().encodeSettings();
            uint orderNumber = 0;
            string fw = null;
            EcgLabel.fetchEcgInfoFromLabelCode(code, ref orderNumber, ref fw);
            Assert.Equal((1001u, "1.0"), (orderNumber, fw));

            byte[] b = Convert.FromHexString(code);
            // 9 + 0x69 = 114 bytes in all.
            Assert.Equal(9 + 0x69, b.Length);
            Assert.Equal(new byte[] { 0xFF, 1, 0, 0, 0, 0x01, 0xF4 }, b[4..11]);
            // Type A: the bytes of the payload but the last two, minus-summed, big endian.
            int sum = b[9..(9 + 0x67)].Sum(x => x) + (b[9 + 0x67] << 8 | b[9 + 0x68]);
            // The payload runs from b[9] to b[111], 0x67 = 103 bytes. b[112] and b[113] hold a
            // checksum that brings the byte sum up to a multiple of 65536; for example, a byte sum
            // of 0x1234 needs 0xEDCC.
            Assert.Equal(0, sum & 0xFFFF);

            // The code must also render as a Data Matrix image of non-zero width.
            Assert.True(new DataMatrixCode().generate(code).Width > 0);
        }
    }
}
