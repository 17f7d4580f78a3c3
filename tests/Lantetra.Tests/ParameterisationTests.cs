/*
 * Queries a controller whose project holds a seeded ECG's default settings. The tests check
 * groups, setting layouts, options, feature flags, value transformation and which settings count
 * as active. seededEcg opens a test database, looks up firmware 1.0 for the given ECG id and
 * copies its default settings into a new project. It sets the two database managers and that
 * project on the controller by reflection, so each call starts from the seeded defaults.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using lantetra.lib.controller;
using lantetra.lib.db_manager;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.factory;
using lantetra.lib.project;
using lantetra.lib.project_overview;
using Xunit;

namespace Lantetra.Tests
{
    /// <summary>
    /// What the configuration navigation, GrpCfgView and ProjectOverview ask the controller
    /// for, on the shipped seed. The controller is built without its WPF constructor; its project holds
    /// the seeded ECG with its default settings, as initEcgSettings fills it.
    /// </summary>
    public class ParameterisationTests
    {
        private static EcgController seededEcg(uint pEcgId = 1)
        {
            var db = TestDatabase.open();
            var c = (EcgController)RuntimeHelpers.GetUninitializedObject(typeof(EcgController));
            // A local function closing over c, so each call sets one private field of this
            // controller.
            void set(string pField, object pValue) => typeof(EcgController).GetField(pField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, pValue);
            var devices = new DbDeviceManager(db);
            var configuration = new DbEcgConfigurationManager(db);
            var project = new EcgProject { EcgId = pEcgId, Firmware = devices.getFwVersionByString(pEcgId, "1.0") };
            configuration.getEcgDefaultSettings(pEcgId, project.Firmware.ID).ForEach(project.addSetting);
            set("_dbDeviceManager", devices);
            set("_dbEcgConfigurationManager", configuration);
            set("_ecgProject", project);
            return c;
        }

        [Fact]
        public void groupsAndSettingsOfEveryKindComeFromTheSeed()
        {
            var c = seededEcg();
            var groups = c.getConfigurationGroups(0);
            Assert.Equal(new[] { "cfg_output_current", "cfg_clo", "cfg_dimming_method", "cfg_recovery_function", "cfg_temperature", "cfg_dc_detection" },
                         groups.Select(g => g.ResourceSymbol));
            // Distinct UI kinds over all groups, sorted by enum value, so the expected array
            // follows the enum's order.
            var kinds = groups.SelectMany(g => c.getEcgDefaultSettingsByGroupId(g.ID)).Select(s => (SettingUiTypes)s.SettingUiTypeId).Distinct().OrderBy(k => k);
            Assert.Equal(new[] { SettingUiTypes.CHECKBOX, SettingUiTypes.SLIDER, SettingUiTypes.RADIO,
                                 SettingUiTypes.GRAPH_TEMPERATURE, SettingUiTypes.GRAPH_CLO, SettingUiTypes.SLIDER_DC_DETECTION, SettingUiTypes.CHECKBOX_DC_DETECTION, SettingUiTypes.COMBOBOX }, kinds);

            EcgSetting current = Assert.Single(c.getEcgDefaultSettingsByGroupId(1));
            // Bank 3, offset 0, two bytes, in mA from 100 to 700; the default 0x01F4 is 500.
            Assert.Equal((3, 0, 2, "mA", 100, 700), ((int)current.MemBnkNum, (int)current.DataOffset, (int)current.DataLen, current.Unit, current.MinValue, current.MaxValue));
            Assert.Equal(new byte[] { 0x01, 0xF4 }, current.Values);

            EcgSetting method = Assert.Single(c.getEcgDefaultSettingsByGroupId(3));
            // The dimming method is a choice of 0, 1 or 2, and the text for its value is the
            // amplitude one.
            Assert.Equal(new[] { 0, 1, 2 }, c.getEcgSettingOptions(method).Select(o => o.Value));
            Assert.Equal("text_dimming_method_amplitude", c.getEcgSettingOptionText(method));

            Assert.False(c.hasFeatureParameterProtection());
        }

        [Fact]
        public void typeFDeviceHasParameterProtectionAndItsOutputCurrentLowByteFirst()
        {
            // ECG 2 is seeded with type id 6, and its group 6 holds the parameter protection and
            // password settings.
            var c = seededEcg(2);
            Assert.Equal(6u, c.getEcgTypeId());
            Assert.True(c.hasFeatureParameterProtection());
            Assert.Equal(new[] { (3, 9, 2, SettingUiTypes.PARAMETER_PROTECTION), (3, 11, 8, SettingUiTypes.PASSWORD) },
                         c.getEcgDefaultSettingsByGroupId(6).Select(s => ((int)s.MemBnkNum, (int)s.DataOffset, (int)s.DataLen, (SettingUiTypes)s.SettingUiTypeId)).OrderBy(t => t));
            // 0xF4 0x01, read low byte first, is 0x01F4 = 500.
            Assert.Equal(new byte[] { 0xF4, 0x01 }, c.getSetting(3, 0x15, 2).Values);
        }

        [Fact]
        public void dcLevelSliderShowsPercentWithinItsSeededLimits()
        {
            var c = seededEcg();
            EcgSetting level = c.getEcgDefaultSettingsByGroupId(7).Single(s => s.SettingUiTypeId == (uint)SettingUiTypes.SLIDER_DC_DETECTION);
            Assert.Equal((11, 0, 100), ((int)level.DataOffset, level.MinValue, level.MaxValue));
            var t = new TransformatorFactory(c).produceTransformator(level.MemBnkNum, level.DataOffset, level.DataLen, "");
            int value = 127;
            // The raw value 127 comes out as 50 through the transformer the factory picks for bank
            // 3, offset 11.
            t.transform(ref value);
            Assert.Equal(50, value);
        }

        [Fact]
        public void dcSettingsAreInactiveInTheOverviewWhileTheirSwitchIsOff()
        {
            var c = seededEcg();
            EcgSetting level = c.getSetting(3, 11, 1);
            // The level at offset 11 starts inactive, while the output current at offset 0 is
            // active.
            Assert.False(SettingActiveMapping.isSettingActive(c, level));
            Assert.True(SettingActiveMapping.isSettingActive(c, c.getSetting(3, 0, 2)));

            EcgSetting key = c.getSetting(3, 10, 1);
            // Setting the byte at offset 10 to 1 and storing it with setSetting makes the level
            // active.
            key.Values = new List<byte> { 1 };
            c.setSetting(key);
            Assert.True(SettingActiveMapping.isSettingActive(c, level));
        }
    }
}
