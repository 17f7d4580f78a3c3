/*
 * Builds a read-only summary of an ECG controller's settings, grouped by configuration group, and
 * renders it as WPF text rows, marking locked groups with an icon. The constructor runs init,
 * which keeps only groups whose names resolve in the resources. init filters each group's settings
 * through SettingActiveMapping and the resource lookup, turns each raw value into display text by
 * UI type, and stores only non-empty groups. When parameter protection is present, init also reads
 * and validates the feature password. print later replays the stored groups to
 * _projectOverviewView, which is this control by default but can be replaced through
 * setProjectOverviewView; print does not rebuild the data.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_configuration_group;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.exeliqo_def;
using lantetra.lib.factory;
using lantetra.lib.interfaces;
using lantetra.lib.transformator;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;

namespace lantetra.lib.project_overview
{

    /// <summary>
    /// Interaktionslogik für ProjectOverview.xaml
    /// </summary>
    public partial class ProjectOverview : UserControl, IProjectOverviewView
    {
        /// <summary>
        /// Filled once by init, in configuration-group order. addGroup only adds groups that hold
        /// at least one row.
        /// </summary>
        private List<ProjectOverviewSettingGroup> _settingGroups = new List<ProjectOverviewSettingGroup>();

        /// <summary>
        /// Receives print's output. The constructor points it at this control, so printGroup and
        /// printSetting below draw the rows.
        /// </summary>
        protected IProjectOverviewView _projectOverviewView = null;

        private EcgController _controller = null;
        private TransformatorFactory _transformatorFactory = null;
        /// <summary>
        /// Replaced by the factory's result for each slider setting in addSliderSetting.
        /// </summary>
        private ITransformator _transformator = new VoidTransformator();

        /// <summary>
        /// Collects the feature password in init. It stays empty when protection is absent or
        /// validation fails, and printGroup draws the lock icon only when it is non-empty.
        /// </summary>
        string _password = string.Empty;

        public ProjectOverview(EcgController pController)
        {
            InitializeComponent();

            _controller = pController;
            _projectOverviewView = this;
            // The factory needs the controller, and init uses both, so this assignment must come
            // before init runs.
            _transformatorFactory = new TransformatorFactory(_controller);

            init();
        }

        void init()
        {
            var configurationGroups = _controller.getConfigurationGroups(-1);

            // With no groups nothing is built, but the password step below still runs.
            if (configurationGroups != null)
            {
                var resourceManager = Properties.Resources.ResourceManager;



                for (int j = 0; j < configurationGroups.Count; j++)
                {
                    EcgConfigurationGroup ecgConfigurationGroup = configurationGroups[j];

                    // A group whose resource symbol has no string is skipped along with all of its
                    // settings.
                    var ecgConfigurationGroupName = resourceManager.GetString(ecgConfigurationGroup.ResourceSymbol);

                    if (ecgConfigurationGroupName == null)
                        continue;

                    ProjectOverviewSettingGroup projectOverviewSettingGroup = new ProjectOverviewSettingGroup(ecgConfigurationGroup.ID, ecgConfigurationGroupName);

                    // The default settings supply only locations; the current setting, with its
                    // present value, is read through getSetting by bank, offset and length.
                    var settings = _controller.getEcgDefaultSettingsByGroupId(ecgConfigurationGroup.ID);

                    foreach (var ecgSetting in settings)
                    {
                        var setting = _controller.getSetting(ecgSetting.MemBnkNum, ecgSetting.DataOffset, ecgSetting.DataLen);

                        // This runs before the null check below. isSettingActive returns true for
                        // a null setting, so a null setting passes here and is then skipped by
                        // that check.
                        var isSettingActive = SettingActiveMapping.isSettingActive(_controller, setting);

                        if (isSettingActive == false)
                        {
                            continue;
                        }

                        if ((setting == null) || (setting.ResourceSymbol == null))
                            continue;

                        var settingName = resourceManager.GetString(setting.ResourceSymbol);

                        if (settingName == null)
                            continue;

                        int settingValue = buildSettingValue(setting);

                        generateProjectOverviewEntry(ref projectOverviewSettingGroup, settingValue, settingName, setting);
                    }

                    addGroup(projectOverviewSettingGroup);
                }
            }

            if (_controller.hasFeatureParameterProtection())
            {
                // Reads the eight-byte setting at bank 3, offset 11 and treats each byte as one
                // character.
                var featurePasswordSetting = _controller.getSetting(3, 11, 8);

                // Zero bytes are skipped wherever they occur, not only at the end. For example,
                // bytes 0x41, 0x00, 0x42 give "AB".
                foreach (byte value in featurePasswordSetting.Values)
                {
                    char c = (char)value;

                    if (c != 0x00)
                    {
                        _password += c;
                    }
                }

                // A password that fails validation is discarded, so no lock icon will be drawn.
                if ((_password != string.Empty) && (_velrobex.lib.utilities.Utilities.validateParameterPassword(_password) == false))
                {
                    _password = string.Empty;
                }
            }
        }

        /// <summary>
        /// Combines the bytes most-significant-first into an int. Little-endian multi-byte values
        /// are reversed first, so bytes {0x34, 0x12} become {0x12, 0x34}, giving 0x1234 = 4660. A
        /// single byte is returned as is.
        /// </summary>
        private int buildSettingValue(EcgSetting pSetting)
        {
            List<byte> values = new List<byte>(pSetting.Values);

            if (pSetting.Endianness == Endianness.LITTLE_ENDIAN && pSetting.IsMultiByteValue == true)
            {
                values.Reverse();
            }

            int value = 0;

            for (int i = 0; i < values.Count; i++)
            {
                value |= values[i] << (8 * ((values.Count - 1) - i));
            }

            return (value);
        }

        /// <summary>
        /// Picks the row type by UI type id. Any id not listed here adds no row.
        /// </summary>
        private void generateProjectOverviewEntry(ref ProjectOverviewSettingGroup pGroup, int pValue, string pSettingName, EcgSetting pSetting)
        {
            if (pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_NUMERIC ||
                pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_OPTION_NUMERIC ||
                pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_CHARACTER)
            {
                // Numeric, option-numeric and character settings all go through a transformator
                // and are shown with their unit.
                addSliderSetting(ref pGroup, pValue, pSettingName, pSetting);
            }
            else if (pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_ONOFF ||
                     pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_ONOFF_NUMERIC)
            {
                addCheckboxSetting(ref pGroup, pValue, pSettingName);
            }
            else if (pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_DROPDOWN)
            {
                addComboBoxSetting(ref pGroup, pSettingName, pSetting);
            }
            else if (pSetting.SettingUiTypeId == (uint)SettingUiTypeId.SETTING_UI_TYPE_RADIO)
            {
                addRadioSetting(ref pGroup, pSetting);
            }
        }

        /// <summary>
        /// A row is added only when the controller returns an option text other than the empty
        /// string.
        /// </summary>
        private void addComboBoxSetting(ref ProjectOverviewSettingGroup pGroup, string pSettingName, EcgSetting pSetting)
        {
            var selectedComboBoxItemText = _controller.getEcgSettingOptionText(pSetting);

            if (selectedComboBoxItemText != string.Empty)
                pGroup.addSetting(pSettingName, selectedComboBoxItemText);
        }

        /// <summary>
        /// The selected option's text becomes the row name and the "active" text the value; the
        /// setting's own name is not shown.
        /// </summary>
        private void addRadioSetting(ref ProjectOverviewSettingGroup pGroup, EcgSetting pSetting)
        {
            var optionText = _controller.getEcgSettingOptionText(pSetting);

            if (optionText != string.Empty)
            {
                pGroup.addSetting(optionText, Properties.Resources.text_active);
            }
        }

        /// <summary>
        /// Any positive value shows the active text; zero or a negative value shows the inactive
        /// text.
        /// </summary>
        private void addCheckboxSetting(ref ProjectOverviewSettingGroup pGroup, int pValue, string pSettingName)
        {
            string cvalue = string.Empty;

            if (pValue > 0)
                cvalue = Properties.Resources.text_active;
            else
                cvalue = Properties.Resources.text_inactive;

            pGroup.addSetting(pSettingName, cvalue);
        }

        private void addSliderSetting(ref ProjectOverviewSettingGroup pGroup, int pValue, string pSettingName, EcgSetting pSetting)
        {
            // A transformator is produced for this setting's location. transform may change pValue
            // in place through ref before formatting. For example, 25 with unit "s" shows "25 s"
            // if the transform leaves the value unchanged.
            _transformator = _transformatorFactory.produceTransformator(pSetting.MemBnkNum, pSetting.DataOffset, pSetting.DataLen, "");

            _transformator.transform(ref pValue);

            pGroup.addSetting(pSettingName, pValue + " " + pSetting.Unit);
        }

        private void addGroup(ProjectOverviewSettingGroup pGroup)
        {
            if (pGroup.NumSettings > 0)
                _settingGroups.Add(pGroup);
        }

        /// <summary>
        /// Redirects print's output; a null view makes print do nothing.
        /// </summary>
        public void setProjectOverviewView(IProjectOverviewView pView)
        {
            _projectOverviewView = pView;
        }

        /// <summary>
        /// Builds the lock bitmask first, then sends each group a header row followed by its
        /// setting rows, in stored order.
        /// </summary>
        public void print()
        {
            if (_projectOverviewView != null)
            {
                int fGroupLockStates = 0;
                var groupLockBitPositions = ExeliqoDef.MAP_GROUP_ID_ON_BIT_POS;

                if (_controller.hasFeatureParameterProtection())
                {
                    // The two-byte setting at bank 3, offset 9 is combined into an int the same
                    // way buildSettingValue does. Without protection the mask stays 0 and no group
                    // shows as locked.
                    var settinglockedGroups = _controller.getSetting(3, 9, 2);

                    List<byte> settingValues = new List<byte>(settinglockedGroups.Values);

                    if (settinglockedGroups.Endianness == Endianness.LITTLE_ENDIAN && settinglockedGroups.IsMultiByteValue)
                    {
                        settingValues.Reverse();
                    }

                    int numSettingValues = settingValues.Count;

                    for (int i = 0; i < numSettingValues; i++)
                    {
                        fGroupLockStates |= settingValues[i] << (8 * (numSettingValues - i - 1));
                    }
                }

                foreach (ProjectOverviewSettingGroup group in _settingGroups)
                {
                    bool groupLockState = false;

                    // Group IDs index MAP_GROUP_ID_ON_BIT_POS one-based: ID n uses entry n-1. IDs
                    // past the table length count as unlocked. For example, if the entry for ID 2
                    // holds 5 and the mask is 0x0020, group 2 is locked.
                    if (!(group.ID > groupLockBitPositions.Length))
                    {
                        var locateBitPos = groupLockBitPositions[group.ID - 1];

                        groupLockState = (fGroupLockStates & (1 << locateBitPos)) != 0;
                    }

                    _projectOverviewView.printGroup(group.GroupName, groupLockState);

                    foreach (ProjectOverviewSettingGroup.SettingGroupElement element in group.Settings)
                    {
                        _projectOverviewView.printSetting(element.SettingName, element.SettingValue);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a header row with two 210-wide columns. The bold name, with the optional icon
        /// before it, goes in column 0, and the row is appended to StackPanel_ProjectOverview, so
        /// rows appear in call order.
        /// </summary>
        public void printGroup(string pGroupName, bool pIsLocked)
        {
            StackPanel groupPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0.0, 10.0, 0.0, 0.0)
            };

            Grid groupGrid = new Grid();

            ColumnDefinition columnDef = null;

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(210.0);
            groupGrid.ColumnDefinitions.Add(columnDef);

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(210.0);
            groupGrid.ColumnDefinitions.Add(columnDef);

            groupPanel.Children.Add(groupGrid);

            StackPanel textPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            TextBlock groupName = new TextBlock()
            {
                FontWeight = FontWeights.Bold,
                Text = pGroupName
            };

            // The icon appears only when the group is locked and a valid password exists. The
            // image path is built from the application folder.
            if (pIsLocked == true && _password != string.Empty)
            {
                Image passwordEnabledIcon = new Image();

                var lockedImage = new BitmapImage();
                lockedImage.BeginInit();
                lockedImage.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "locked.png"), UriKind.RelativeOrAbsolute);
                lockedImage.EndInit();
                passwordEnabledIcon.Source = lockedImage;
                passwordEnabledIcon.Height = 12.0;
                passwordEnabledIcon.Width = 12.0;

                // The icon is added before the name, so it appears to the left of the name in the
                // horizontal panel.
                textPanel.Children.Add(passwordEnabledIcon);
            }

            textPanel.Children.Add(groupName);
            Grid.SetColumn(textPanel, 0);

            groupGrid.Children.Add(textPanel);

            StackPanel_ProjectOverview.Children.Add(groupPanel);
        }

        /// <summary>
        /// Builds a row with five columns: 210, 3, 210, 3, 210. The wrapping name spans columns 0
        /// to 2 (423 units) and the value sits in column 4, separated by the 3-wide column 3. Rows
        /// are appended in call order.
        /// </summary>
        public void printSetting(string pSettingName, string pSettingValue)
        {
            StackPanel settingPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            Grid settingGrid = new Grid();

            ColumnDefinition columnDef = null;

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(210.0);
            settingGrid.ColumnDefinitions.Add(columnDef);

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(3.0);
            settingGrid.ColumnDefinitions.Add(columnDef);

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(210.0);
            settingGrid.ColumnDefinitions.Add(columnDef);

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(3.0);
            settingGrid.ColumnDefinitions.Add(columnDef);

            columnDef = new ColumnDefinition();
            columnDef.Width = new GridLength(210.0);
            settingGrid.ColumnDefinitions.Add(columnDef);

            settingPanel.Children.Add(settingGrid);

            TextBlock settingName = new TextBlock()
            {
                Text = pSettingName,
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetColumn(settingName, 0);
            Grid.SetColumnSpan(settingName, 3);

            TextBlock settingValue = new TextBlock()
            {
                Text = pSettingValue
            };
            Grid.SetColumn(settingValue, 4);

            settingGrid.Children.Add(settingName);
            settingGrid.Children.Add(settingValue);

            StackPanel_ProjectOverview.Children.Add(settingPanel);
        }

        /// <summary>
        /// Built per configuration group in init: the group's id, its localized name, and ordered
        /// name/value rows that print later replays.
        /// </summary>
        private class ProjectOverviewSettingGroup
        {
            private uint _id = 0;
            private string _groupName = string.Empty;
            
            private List<SettingGroupElement> _settings = new List<SettingGroupElement>();

            public ProjectOverviewSettingGroup(uint pId, string pGroupName)
            {
                _id = pId;
                _groupName = pGroupName;
            }

            /// <summary>
            /// print uses this to find the group's lock bit.
            /// </summary>
            public uint ID
            {
                get
                {
                    return _id;
                }
                set
                {
                    _id = value;
                }
            }

            public string GroupName
            {
                get
                {
                    return _groupName;
                }
            }

            public List<SettingGroupElement> Settings
            {
                get
                {
                    return _settings;
                }
                set
                {
                    _settings = value;
                }
            }

            public class SettingGroupElement
            {
                private string _settingName = string.Empty;
                private string _settingValue = string.Empty;

                public SettingGroupElement(string pSettingName, string pSettingValue)
                {
                    _settingName = pSettingName;
                    _settingValue = pSettingValue;
                }

                public string SettingName
                {
                    get
                    {
                        return _settingName;
                    }
                    set
                    {
                        _settingName = value;
                    }
                }

                public string SettingValue
                {
                    get
                    {
                        return _settingValue;
                    }
                    set
                    {
                        _settingValue = value;
                    }
                }
            }

            /// <summary>
            /// addGroup uses this count to drop empty groups.
            /// </summary>
            public int NumSettings
            {
                get
                {
                    return _settings.Count;
                }
            }

            public void addSetting(string pSettingName, string pSettingValue)
            {
                _settings.Add(new SettingGroupElement(pSettingName, pSettingValue));
            }
        }
    }
}
