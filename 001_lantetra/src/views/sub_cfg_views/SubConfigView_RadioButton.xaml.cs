/*
 * Provides the WPF sub-views that edit single device settings and the plot model behind the
 * editable 2D curves. Each sub-view gets a controller plus a memory bank number, data offset and
 * length. It reads the matching EcgSetting through getSetting while it is constructed, builds its
 * controls from it, and writes changed bytes back with setSetting as soon as the user acts, with
 * no separate apply step. The radio button view stores one byte chosen from the controller's
 * option list, the parameter protection view packs one checkbox per configuration group into a
 * 16-bit mask, and the password view stores ASCII bytes padded with zeros to eight. The abstract
 * plot model keeps a point list between two end points, clamps and rounds points taken from screen
 * coordinates, removes neighbours that get too close while a point is moved, and rebuilds its
 * single line series on each draw.
 */
namespace lantetra.views.sub_cfg_views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using System.Resources;
    using lantetra.Properties;
    using lantetra.lib.ecg_setting_option;
    using lantetra.lib.grid_manager;

    public partial class SubConfigView_RadioButton : System.Windows.Controls.UserControl
    {
        private EcgController _controller = null;

        // Active memory bank number of VELROBEX ECG
        protected byte _memoryBankNumber = 0;
        // Data offset in memory bank of VELROBEX ECG device for setting
        protected byte _memoryBankDataOffset = 0;
        // Data length in memory bank of VELROBEX ECG device for setting
        protected byte _memoryBankDataLength = 0;
        /// <summary>
        /// Placeholder until init runs; it is replaced by whatever getSetting returns, and the
        /// click handler checks it for null before writing.
        /// </summary>
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);

        /// <summary>
        /// InitializeComponent must come first so Grid_RadioButton exists when init adds rows. The
        /// memory location is stored before init because init reads these fields to fetch the
        /// setting.
        /// </summary>
        public SubConfigView_RadioButton(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            InitializeComponent();

            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            init();
        }

        #region initialization

        /// <summary>
        /// Builds one label and radio button per option, but only when the setting has a resource
        /// symbol and exactly one value byte; otherwise the grid stays empty. Because it is virtual
        /// and called from the constructor, an override runs before any derived constructor body.
        /// </summary>
        protected virtual void init()
        {
            // get settings from VELROBEX base
            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            if (_setting != null && _setting.ResourceSymbol != null && _setting.Values != null && _setting.Values.Count == 1)
            {
                // The stored byte decides which button starts checked. For example, with value 2
                // only the option whose Value is 2 is checked, and no button is checked if no
                // option matches.
                int settingVal = _setting.Values[0];

                // resource manager for this file
                ResourceManager resourceManager = Properties.Resources.ResourceManager;
                // get option from VELROBEX base
                System.Collections.Generic.List<EcgSettingOption> _ecgSettingOptions = _controller.getEcgSettingOptions(_setting);

                // Each shown option takes two grid rows, with its content in the first and the
                // second left empty, so content rows are 0, 2, 4 and so on.
                int rowCount = 0;
                foreach (EcgSettingOption ecgSettingOption in _ecgSettingOptions)
                {
                    // Options without a resource symbol get no row and no button, so they cannot
                    // be chosen in this view.
                    if (ecgSettingOption.ResourceSymbol == null)
                    {
                        continue;
                    }

                    GridManager.addRow(Grid_RadioButton, 50);
                    GridManager.addRow(Grid_RadioButton, 3);

                    // option value
                    TextBlock textBlock = new TextBlock() { Text = resourceManager.GetString(ecgSettingOption.ResourceSymbol), TextWrapping = TextWrapping.Wrap };
                    // GetString returns null for an unknown key, which leaves the label empty. The
                    // label sits in column 0 and the button in column 2.
                    Grid.SetColumn(textBlock, 0);
                    Grid.SetRow(textBlock, rowCount);
                    Grid_RadioButton.Children.Add(textBlock);

                    // radio button value
                    RadioButton radioButton = new RadioButton() { GroupName = _setting.ResourceSymbol, Tag = ecgSettingOption.Value, IsChecked = (ecgSettingOption.Value == settingVal) };
                    // All buttons share the setting's resource symbol as GroupName, so WPF
                    // unchecks the others when one is chosen; Tag carries the option value the
                    // click handler writes. Setting IsChecked in code does not raise Click, so
                    // building the view writes nothing.
                    radioButton.Click += RadioButton_TrueFalse_Clicked;
                    Grid.SetColumn(radioButton, 2);
                    Grid.SetRow(radioButton, rowCount);
                    Grid_RadioButton.Children.Add(radioButton);

                    rowCount += 2;
                }
            }
        }
        #endregion initialization

        /// <summary>
        /// Writes the clicked option immediately by replacing the setting's value list with a
        /// single byte made from the button's Tag and passing it to setSetting. Clicking the button
        /// that is already checked writes the same value again. Convert.ToByte throws if the option
        /// value lies outside 0 to 255.
        /// </summary>
        private void RadioButton_TrueFalse_Clicked(object sender, RoutedEventArgs e)
        {
            if(_setting != null && sender is RadioButton)
            {
                RadioButton radioButton = sender as RadioButton;
                _setting.Values = new System.Collections.Generic.List<byte>(new byte[] { Convert.ToByte(radioButton.Tag) });

                _controller.setSetting(_setting);
            }
            else
            {
                // ERROR: cannot write data to VELROBEX base
            }
        }
    }
}

namespace lantetra.views.sub_cfg_views
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using System.Resources;
    using lantetra.Properties;
    using lantetra.lib.ecg_configuration_group;
    using lantetra.lib.enums;
    using lantetra.lib.exeliqo_def;
    using lantetra.lib.grid_manager;

    /// <summary>
    /// Interaction logic for SubConfigView_ParameterProtection.xaml
    /// </summary>
    public partial class SubConfigView_ParameterProtection : System.Windows.Controls.UserControl
    {
        private EcgController _controller = null;

        // Active memory bank number of VELROBEX ECG
        protected byte _memoryBankNumber = 0;
        // Data offset in memory bank of VELROBEX ECG device for parameter protection
        protected byte _memoryBankDataOffset = 0;
        // Data length in memory bank of VELROBEX ECG device for parameter protection
        protected byte _memoryBankDataLength = 0;
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);

        /// <summary>
        /// Filled once in init and reused by save to rebuild the mask, so the groups scanned there
        /// match the checkboxes built from them.
        /// </summary>
        private List<EcgConfigurationGroup> _configurationGroups = null;

        public SubConfigView_ParameterProtection(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            InitializeComponent();

            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            init();
        }

        #region initialization

        /// <summary>
        /// Decodes the stored protection word into one checkbox per configuration group. Controls
        /// are built only when the setting holds exactly two bytes. These are treated as one 16-bit
        /// mask in which each group owns the bit given by its entry in MAP_GROUP_ID_ON_BIT_POS.
        /// </summary>
        private void init()
        {
            _configurationGroups = _controller.getConfigurationGroups(0);

            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            if (_setting != null && _setting.Values != null && _setting.Values.Count == 2)
            {
                // Copied so that reversing for byte order leaves the setting's own list unchanged.
                List<byte> valByteList = new List<byte>(_setting.Values);
                // For little-endian multi-byte values the list is reversed so the most significant
                // byte comes first, which is the order the loop below expects.
                if (_setting.Endianness == Endianness.LITTLE_ENDIAN && _setting.IsMultiByteValue)
                {
                    valByteList.Reverse();
                }

                int groupSettingsBitMask = 0;
                int numBytesToConvert = valByteList.Count;
                // Shifts each byte into place, most significant first. Example: stored
                // little-endian bytes [0x01, 0x80] are reversed to [0x80, 0x01] and give 0x8001,
                // bits 15 and 0. The same bytes without reversal give 0x0180, bits 8 and 7.
                for (int byteCnt = 0; byteCnt < numBytesToConvert; byteCnt++)
                {
                    groupSettingsBitMask |= (valByteList[byteCnt] << (8 * (numBytesToConvert - byteCnt - 1)));
                }

                // resource manager for this file
                ResourceManager resourceManager = Properties.Resources.ResourceManager;
                // Entry n-1 holds the bit position for group ID n.
                byte[] map = ExeliqoDef.MAP_GROUP_ID_ON_BIT_POS;

                int rowCount = 0;
                foreach (EcgConfigurationGroup ecgConfigGroup in _configurationGroups)
                {
                    // 255 marks a group with no bit. IDs beyond the map length keep it and are
                    // skipped below, as is any mapped position above 15, because the mask has only
                    // 16 bits.
                    byte bitPosOfConfigIdInProtFacilities = 255;
                    if (ecgConfigGroup.ID <= map.Length)
                    {
                        bitPosOfConfigIdInProtFacilities = map[ecgConfigGroup.ID - 1];
                    }

                    // invalid configuration group ID - do not show it on frontend
                    if (bitPosOfConfigIdInProtFacilities > 15)
                    {
                        continue;
                    }

                    // Two rows per group with content in the first, so content rows advance by 2.
                    GridManager.addRow(Grid_ParameterProtection, 50);
                    GridManager.addRow(Grid_ParameterProtection, 3);

                    // option value
                    TextBlock textBlock = new TextBlock() { Text = Properties.Resources.text_protect + " " + resourceManager.GetString(ecgConfigGroup.ResourceSymbol), VerticalAlignment = VerticalAlignment.Center };
                    // The label joins the shared protect text with the group's localized name; an
                    // unknown key yields null and the name part shows empty.
                    Grid.SetColumn(textBlock, 0);
                    Grid.SetRow(textBlock, rowCount);
                    Grid_ParameterProtection.Children.Add(textBlock);

                    // checkbox value
                    CheckBox checkBox_ProtectGroup = new CheckBox() { Style = (Style)this.FindResource("CheckBoxVelrobex"), IsChecked = false, VerticalAlignment = VerticalAlignment.Center, Name = "CheckBox_ProtectGroup_" + ecgConfigGroup.ID };
                    // The name encodes the group ID so save can find this checkbox again, and
                    // FindResource throws if the style key is not found. Attaching the handler
                    // before IsChecked is set writes nothing, because setting IsChecked in code
                    // raises Checked, not Click.
                    checkBox_ProtectGroup.Click += save;
                    // Checked when the group's bit is set. For example, with mask 0x8001 a group
                    // mapped to bit 15 starts checked and one mapped to bit 3 does not.
                    checkBox_ProtectGroup.IsChecked = (groupSettingsBitMask & (1 << bitPosOfConfigIdInProtFacilities)) != 0;
                    Grid.SetColumn(checkBox_ProtectGroup, 2);
                    Grid.SetRow(checkBox_ProtectGroup, rowCount);
                    Grid_ParameterProtection.Children.Add(checkBox_ProtectGroup);

                    rowCount += 2;
                }
            }
        }
        #endregion initialization

        /// <summary>
        /// Runs on any checkbox click and rebuilds the whole mask from every checkbox rather than
        /// toggling one bit. The mask starts at zero, so bits that no shown group maps to are
        /// written as zero. For each group it scans the grid children for the checkbox named after
        /// its ID, costing groups times children comparisons.
        /// </summary>
        private void save(object sender, RoutedEventArgs e)
        {
            byte[] map = ExeliqoDef.MAP_GROUP_ID_ON_BIT_POS;
            ushort newConfigGroupSettings = 0;
            foreach (EcgConfigurationGroup configGroup in _configurationGroups)
            {
                foreach (var childControl in Grid_ParameterProtection.Children)
                {
                    if (!(childControl is CheckBox))
                    {
                        continue;
                    }

                    CheckBox checkBox = childControl as CheckBox;
                    if (checkBox.Name != "CheckBox_ProtectGroup_" + configGroup.ID)
                    {
                        continue;
                    }

                    // convert group ID to bit position
                    if (configGroup.ID <= map.Length)
                    {
                        // Uses the same ID-to-bit mapping as init, so each checkbox stays paired
                        // with the bit it was read from.
                        byte bitPosOfConfigIdInProtFacilities = map[configGroup.ID - 1];
                        // set or reset bit of configuration group
                        if (checkBox.IsChecked == true)
                        {
                            // Example: checked groups on bits 15 and 0 give 0x8001.
                            newConfigGroupSettings |= (ushort)(1 << bitPosOfConfigIdInProtFacilities);
                        }
                        else
                        {
                            newConfigGroupSettings &= (ushort)~(1 << bitPosOfConfigIdInProtFacilities);
                        }
                    }
                }
            }

            // The length comes from the memory location passed to the constructor; bytes after the
            // first two stay zero.
            byte[] newSettings = new byte[_memoryBankDataLength];
            // The high byte is written first and the low byte second, so 0x8001 becomes [0x80,
            // 0x01].
            newSettings[0] = (byte)((newConfigGroupSettings >> 8) & 0xFF);
            newSettings[1] = (byte)((newConfigGroupSettings >> 0) & 0xFF);

            // Replacing Values before setSetting sends the complete word in one write.
            _setting.Values = new List<byte>(newSettings);
            _controller.setSetting(_setting);
        }
    }
}

namespace lantetra.views.sub_cfg_views
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.Properties;
    using _velrobex.lib.utilities;
    using System.Resources;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SubConfigView_Password.xaml
    /// </summary>
    public partial class SubConfigView_Password : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stored length of the password: shorter text is padded with 0x00 up to it in
        /// savePassword, and a reset writes exactly this many zero bytes.
        /// </summary>
        private const int MAX_PASSWORD_LENGTH = 8;

        // common settings of default setting file
        protected static Settings _settings = Settings.Default;
        // Valid parameter color
        protected SolidColorBrush _colorValid = new SolidColorBrush(Color.FromArgb(_settings.ColorNeutral.A, _settings.ColorNeutral.R, _settings.ColorNeutral.G, _settings.ColorNeutral.B));
        // Invalid parameter color
        protected SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));

        protected EcgController _controller = null;
        /// <summary>
        /// Fetched in the constructor; save and reset write through it only when it is not null.
        /// </summary>
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);

        // Active memory bank number of VELROBEX ECG
        protected byte _memoryBankNumber = 0;
        // Data offset in memory bank of VELROBEX ECG device for setting
        protected byte _memoryBankDataOffset = 0;
        // Data length in memory bank of VELROBEX ECG device for setting
        protected byte _memoryBankDataLength = 0;

        /// <summary>
        /// Loads the description from the setting's resource symbol, or leaves it empty when the
        /// key is unknown. Setting Password in code raises no KeyUp, so loading writes nothing
        /// back.
        /// </summary>
        public SubConfigView_Password(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            InitializeComponent();

            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            if (_setting != null && _setting.Values != null)
            {
                if (_setting.ResourceSymbol != null)
                {
                    // resource manager for this file
                    ResourceManager resourceManager = Properties.Resources.ResourceManager;
                    TextBlock_Description.Text = resourceManager.GetString(_setting.ResourceSymbol) ?? string.Empty;
                }
                
                TextBox_Password.Password = string.Empty;
                // Each byte is cast to a char and kept only if that single character passes
                // validateParameterPassword. Rejected bytes are dropped individually rather than
                // ending the loop.
                foreach (byte val in _setting.Values)
                {
                    char valChar = (char)val;
                    if (Utilities.validateParameterPassword(valChar.ToString()))
                    {
                        TextBox_Password.Password += valChar.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the trimmed text as ASCII bytes followed by zero padding. For example, "abc"
        /// gives three character bytes and five 0x00 bytes. Text that is already eight or more
        /// bytes long gets no padding and is written at its own length. Text that fails validation
        /// triggers a reset instead.
        /// </summary>
        private void savePassword()
        {
            if (Utilities.validateParameterPassword(TextBox_Password.Password))
            {
                if (_setting != null)
                {
                    List<byte> settingValues = new List<byte>(Utilities.convertAsciiStringToByteArray(TextBox_Password.Password.Trim()));
                    for (int i = settingValues.Count; i < MAX_PASSWORD_LENGTH; i++)
                    {
                        settingValues.Add(0x00);
                    }
                    _setting.Values = settingValues;

                    _controller.setSetting(_setting);
                }
            }
            else
            {
                resetPassword();
            }
        }

        /// <summary>
        /// Stores an empty password as eight zero bytes. The text in the box is not changed, so it
        /// can still show characters the device no longer holds.
        /// </summary>
        private void resetPassword()
        {
            // new empty setting
            if (_setting != null)
            {
                List<byte> settingValues = new List<byte>();
                for (int i = 0; i < MAX_PASSWORD_LENGTH; i++)
                {
                    settingValues.Add(0x00);
                }
                _setting.Values = settingValues;
                _controller.setSetting(_setting);
            }
        }

        /// <summary>
        /// Each key release writes to the device at once. Valid text is saved and the box gets the
        /// neutral color; invalid text turns the box to the error color and clears the stored
        /// password. Keys that leave the text unchanged, such as arrows, still cause a write.
        /// </summary>
        private void TextBox_Password_KeyUp(object sender, KeyEventArgs e)
        {
            if (!Utilities.validateParameterPassword(TextBox_Password.Password))
            {
                TextBox_Password.Background = _colorError;
                resetPassword(); // if password is invalid, reset password
            }
            else
            {
                TextBox_Password.Background = _colorValid;
                savePassword();
            }
        }
    }
}

namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using System.Collections.Generic;
    using System.Linq;
    using lib.interfaces;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;

    /// <summary>
    /// Temperature graph view with no members of its own; any members IDestructable and
    /// IInitializable require are inherited from SubConfigView_2DGraph_Activatable.
    /// </summary>
    internal class SubConfigView_2DGraph_Temperature : SubConfigView_2DGraph_Activatable,
        IDestructable,
        IInitializable
    {
        /// <summary>
        /// Passes the controller unchanged to the base constructor.
        /// </summary>
        public SubConfigView_2DGraph_Temperature(EcgController pController) : base(pController) { }
    }
}

namespace lantetra.views.sub_cfg_views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using lantetra.lib.controller;

    /// <summary>
    /// Keeps the editable point list apart from the plotted series. Callers change Points through
    /// addPoint, updatePoint and clearPoints, and draw copies the sorted list into a fresh line
    /// series. The first and last points are ends that updatePoint moves only vertically.
    /// </summary>
    public abstract class SubConfigView_2DGraphModel : PlotModel
    {
         /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the points.
        /// </summary>
        public List<DataPoint> Points { get; private set; }

        /// <summary>
        /// Replaced with a new series on every draw, and draw replaces it before adding it to the
        /// model, so this initial instance is not the one plotted.
        /// </summary>
        private LineSeries FirstSeries = new LineSeries();

        protected const double EPS_AXIS = 0.000001; // only necessary because of imprecise projection of first 0 coordinate point for temperature controller adjustment x-axis

        /// <summary>
        /// Both thresholds are percentages of the X span; with the default axis of about 0 to 50,
        /// each is about 1.0 unit.
        /// </summary>
        private const int ADD_POINT_THRESHOLD_DISTANCE_IN_PERCENT = 2;
        private const int REMOVE_POINT_THRESHOLD_DISTANCE_IN_PERCENT = 2;

        /// <summary>
        /// Cap on the number of points, counting the two ends; both addPoint overloads refuse to
        /// add beyond it.
        /// </summary>
        protected int _numMaxPoints = 11;
        protected bool _graphIsActive = false;
        private bool _updateGraph = false;

        private string _xTitleShort = string.Empty;
        private string _yTitleShort = string.Empty;

        /// <summary>
        /// The default X range is 0 to 50, padded by EPS_AXIS on both sides. With zoom and pan
        /// disabled the visible range stays as set.
        /// </summary>
        protected Axis X = new LinearAxis { Position = AxisPosition.Bottom, Minimum = -EPS_AXIS, Maximum = 50.0 + EPS_AXIS, MajorGridlineStyle = LineStyle.Solid, MajorGridlineColor = OxyColors.White, AxislineStyle = LineStyle.Solid, AxislineColor = OxyColors.White, TextColor = OxyColors.White, Title = "Time [h]", TitleColor = OxyColors.White, TicklineColor = OxyColors.White, AxisTitleDistance = 25, IsZoomEnabled = false, IsPanEnabled = false };
        /// <summary>
        /// The default Y range is 0 to 20, padded the same way.
        /// </summary>
        protected LinearAxis Y = new LinearAxis { Position = AxisPosition.Left, Minimum = -EPS_AXIS, Maximum = 20.0 + EPS_AXIS, MajorGridlineStyle = LineStyle.Solid, MajorGridlineColor = OxyColors.White, AxislineStyle = LineStyle.Solid, AxislineColor = OxyColors.White, TextColor = OxyColors.White, Title = "Current [mA]", TitleColor = OxyColors.White, TicklineColor = OxyColors.White, AxisTitleDistance = 25, IsZoomEnabled = false, IsPanEnabled = false };

        protected EcgController _controller = null;

        /// <summary>
        /// Points is created before the virtual init is called, so an override can already use it.
        /// An override runs before any derived constructor body and can rely only on field
        /// initializers.
        /// </summary>
        public SubConfigView_2DGraphModel(EcgController pController)
        {
            _controller = null;
            _controller = pController;

            this.PlotAreaBorderThickness = new OxyThickness(1);
            this.PlotAreaBorderColor = OxyColors.White;

            Title = string.Empty;
            Points = new List<DataPoint>();

            init();
        }

        /// <summary>
        /// Möglichkeit der Aktualisierung eines Arbeitspunktes. Ist false, dann kann kein besonderer Arbeitspunkt gesetzt werden.
        /// </summary>
        public bool UpdateGraph
        {
            get
            {
                return _updateGraph;
            }
            set
            {
                _updateGraph = value;
            }
        }

        /// <summary>
        /// Funktion, um Punkt für graphische Beurteilung zu erstellen.
        /// </summary>
        protected void resetPoints()
        {
            // Leaves exactly two points at the X ends, both at the top of Y. Rounding strips the
            // EPS_AXIS padding, so with the defaults the points are (0, 20) and (50, 20).
            clearPoints();
            Points.Add(new DataPoint(Math.Round(X.Minimum), Math.Round(Y.Maximum)));
            Points.Add(new DataPoint(Math.Round(X.Maximum), Math.Round(Y.Maximum)));
        }

        /// <summary>
        /// Funktion, um Punkt für graphische Beurteilung zu entfernen.
        /// </summary>
        public void clearPoints()
        {
            Points.Clear();
        }

        /// <summary>
        /// Funktion, um zusätzlichen Punkt für graphische Beurteilung zu erstellen.
        /// </summary>
        /// <param name="pPoint">Punkt</param>
        public void addPoint(DataPoint pPoint)
        {
            // A point is dropped when any existing point lies closer in X than 2% of the X span,
            // about 1.0 by default. For example, with a point at X 10, X 10.8 is ignored and X
            // 11.2 is kept. The check uses the unclamped X, while the stored point is clamped and
            // rounded.
            bool pointAlreadyExists = Points.Exists(p => Math.Abs(pPoint.X - p.X) < (X.Maximum - X.Minimum) / 100.0 * ADD_POINT_THRESHOLD_DISTANCE_IN_PERCENT);
            if (!pointAlreadyExists)
            {
                // Ignored without notice once the cap is reached. Unlike the screen overload, this
                // neither redraws nor sorts, so the list stays in insertion order until the next
                // draw.
                if (Points.Count < _numMaxPoints)
                {
                    double newX = mapToLimitX(pPoint.X);
                    double newY = mapToLimitY(pPoint.Y);

                    Points.Add(new DataPoint(newX, newY));
                }
            }
        }

        protected virtual void init()
        {
            // Adds both axes to the plot model; an override that skips this base call leaves the
            // axes out of the model.
            this.Axes.Add(X);
            this.Axes.Add(Y);
        }

        /// <summary>
        /// X-Achse.
        /// </summary>
        /// <returns>X-Achse.</returns>
        public Axis getAxisX()
        {
            // Returns the live axis object, so changes made through it act on the plot directly.
            return X;
        }

        /// <summary>
        /// Y-Achse.
        /// </summary>
        /// <returns>Y-Achse.</returns>
        public Axis getAxisY()
        {
            return Y;
        }

        /// <summary>
        /// Setzt X-Achsenbeschriftung.
        /// </summary>
        /// <param name="pTitle">Titel</param>
        public void setXAxisTitle(string pTitle, string pTitleShort)
        {
            X.Title = pTitle;
            _xTitleShort = pTitleShort;
        }

        /// <summary>
        /// Setzt den minimalen Wert der X-Achse.
        /// </summary>
        /// <param name="pValue">Minimaler Wert</param>
        public void setXAxisMinValue(double pValue)
        {
            // The EPS_AXIS padding keeps the requested value inside the visible range: 0 becomes
            // -0.000001, and mapToLimitX clamps back to exactly 0.
            X.Minimum = pValue - EPS_AXIS;
        }

        /// <summary>
        /// Setzt den maximalen Wert der X-Achse.
        /// </summary>
        /// <param name="pValue">Maximaler Wert</param>
        public void setXAxisMaxValue(double pValue)
        {
            // For example, 50 becomes 50.000001, and mapToLimitX clamps to exactly 50.
            X.Maximum = pValue + EPS_AXIS;
        }

        /// <summary>
        /// Abstand zwischen den Striches der X-Achse.
        /// </summary>
        /// <param name="pMajorStep">Abstand</param>
        public void setXAxisMajorStep(double pMajorStep)
        {
            // Changes only tick spacing; the stored points are not touched.
            X.MajorStep = pMajorStep;
        }

        /// <summary>
        /// Setzt Y-Achsenbeschriftung.
        /// </summary>
        /// <param name="pTitle">Titel</param>
        public void setYAxisTitle(string pTitle, string pTitleShort)
        {
            Y.Title = pTitle;
            _yTitleShort = pTitleShort;
        }

        /// <summary>
        /// Setzt den minimalen Wert der Y-Achse.
        /// </summary>
        /// <param name="pValue">Minimaler Wert</param>
        public void setYAxisMinValue(double pValue)
        {
            // Padded like the X minimum, so mapToLimitY clamps to the requested value.
            Y.Minimum = pValue - EPS_AXIS;
        }

        /// <summary>
        /// Setzt den maximalen Wert der Y-Achse.
        /// </summary>
        /// <param name="pValue">Maximaler Wert</param>
        public void setYAxisMaxValue(double pValue)
        {
            // Padded like the X maximum, so mapToLimitY clamps to the requested value.
            Y.Maximum = pValue + EPS_AXIS;
        }

        /// <summary>
        /// Abstand zwischen den Striches der Y-Achse.
        /// </summary>
        /// <param name="pMajorStep">Abstand</param>
        public void setYAxisMajorStep(double pMajorStep)
        {
            Y.MajorStep = pMajorStep;
        }

        /// <summary>
        /// Replaces how X tick values are turned into text; other axis settings stay as they are.
        /// </summary>
        public void setXAxisLabelFormatter(Func<Double, String> pFormatter)
        {
            X.LabelFormatter = pFormatter;
        }

        /// <summary>
        /// The short titles are only stored by the setters and returned here; they do not change
        /// the axes.
        /// </summary>
        public string XTitleShort { get { return _xTitleShort; } }
        public string YTitleShort { get { return _yTitleShort; } }

        /// <summary>
        /// Wird der Graph gezeichnet oder nicht. Für inaktiv geschaltete Graphen wird z. B. die Benutzereingabe außer Kraft gesetzt.
        /// </summary>
        public bool GraphIsActive { get { return _graphIsActive; }
            // Only the line color in draw depends on it here, gray when inactive and yellow-green
            // when active, and a change shows after the next draw.
            set
            {
                _graphIsActive = value;
            }
        }

        /// <summary>
        /// Graphische Beurteilung zeichnen.
        /// </summary>
        public void draw()
        {
            // A fresh series each time, so points removed from the list also disappear from the
            // plot.
            FirstSeries = new LineSeries();
            FirstSeries.MarkerType = MarkerType.Circle;
            FirstSeries.MarkerFill = OxyColors.White;
            FirstSeries.MarkerSize = 5;
            if (!GraphIsActive)
            {
                FirstSeries.Color = OxyColors.Gray;
            }
            else
            {
                FirstSeries.Color = OxyColors.YellowGreen;
            }

            // Fewer than two points, including an empty list after clearPoints, restores the two
            // end points before drawing.
            if (Points.Count < 2)
            {
                resetPoints();
            }

            // Sorting by X makes the line run left to right and gives updatePoint the neighbour
            // order it relies on.
            sortPoints();

            foreach (DataPoint p in Points)
            {
                FirstSeries.Points.Add(p);
            }

            // Clearing first keeps exactly one series in the model.
            this.Series.Clear();
            this.Series.Add(FirstSeries);
        }

        /// <summary>
        /// Punkte sortieren.
        /// </summary>
        private void sortPoints()
        {
            // Sortieren
            Points.Sort(
                delegate(DataPoint p1, DataPoint p2)
                {
                    // Orders by X only; List.Sort is not stable, so points with equal X may change
                    // places.
                    if (p1.X < p2.X)
                    {
                        return -1;
                    }
                    else if (p1.X > p2.X)
                    {
                        return 1;
                    }
                    else // p1.X == p2.X
                    {
                        return 0;
                    }
                }
            );
        }

        /// <summary>
        /// Möglichkeit geschaffen Punkte zu erzeugen, welche an den Kurveneigenschaften orientiert sind.
        /// </summary>
        /// <param name="pRef">Referenzierter Punkt</param>
        /// <param name="pNew">Neuer Punkt</param>
        /// <returns>true, wenn der Punkt hinzugefügt wurde, ansonsten false</returns>
        public bool addPoint(DataPoint pRef, ScreenPoint pNew)
        {
            // Converts a screen position to data coordinates, clamps and rounds it, and adds it
            // only if its X is at least 0.2 and more than 2% of the X span away from pRef. With
            // the default span, both rules together mean more than about 1.0. Only pRef is
            // compared, not other points. On success the list is redrawn, which also sorts it, and
            // true is returned; at the cap nothing is converted and false is returned.
            bool added = false;
            if (Points.Count < _numMaxPoints)
            {
                DataPoint dp = Axis.InverseTransform(pNew, X, Y);

                // Wenn außerhalb der X-Achse dann wird der Punkt an dieser Achse gesperrt.
                double newX = mapToLimitX(dp.X);
                // Wenn außerhalb der Y-Achse dann wird der Punkt an dieser Achse gesperrt.
                double newY = mapToLimitY(dp.Y);
                // The distance uses the clamped and rounded X, so the stored point is exactly the
                // one that passed the check.
                double distance = Math.Abs(pRef.X - newX);

                const float thresholdMin = 0.2f; // initial distance must be larger to create new set point
                bool distanceToLowerValueExceedsThreshold = distance >= thresholdMin;
                bool distanceToLowerValueExceedsThresholdX = distance > ((X.Maximum - X.Minimum) / 100.0 * ADD_POINT_THRESHOLD_DISTANCE_IN_PERCENT);

                //Collision Detection
                if (distanceToLowerValueExceedsThreshold && distanceToLowerValueExceedsThresholdX)
                {
                    Points.Add(new DataPoint(newX, newY));
                    draw();
                    added = true;
                }
            }
            return added;
        }

        /// <summary>
        /// Funktion, um Punkt an die aktuellen Achsengrenzen anzupassen.
        /// </summary>
        /// <param name="pX">X-Wert</param>
        /// <returns>Anpassten Wert</returns>
        private double mapToLimitX(double pX)
        {
            // Values at or beyond the padded ends snap to the requested limits: with the default
            // axis, 60 becomes 50 and -3 becomes 0. Anything else is rounded to one decimal, so
            // 12.34 becomes 12.3.
            double newX = 0;

            // unterer und oberer Rand von X-Achse
            if (pX >= X.Maximum - EPS_AXIS)
            {
                newX = X.Maximum - EPS_AXIS;
            }
            else if (pX <= X.Minimum - EPS_AXIS)
            {
                newX = X.Minimum + EPS_AXIS;
            }
            else
            {
                newX = Math.Round(pX,1);
            }
            return newX;
        }

        /// <summary>
        /// Funktion, um Punkt an die aktuellen Achsengrenzen anzupassen.
        /// </summary>
        /// <param name="pY">Y-Wert</param>
        /// <returns>Anpassten Wert</returns>
        private double mapToLimitY(double pY)
        {
            // Clamps like mapToLimitX but rounds to whole numbers, with midpoints going to the
            // even neighbour. With the default 0 to 20 axis, 25 becomes 20, -1 becomes 0, 7.6
            // becomes 8 and 2.5 becomes 2.
            double newY = 0;

            // Punkt nicht ausserhalb der initialen Kanten setzten
            if (pY >= Y.Maximum - EPS_AXIS)
            {
                newY = Y.Maximum - EPS_AXIS;
            }
            else if (pY <= Y.Minimum - EPS_AXIS)
            {
                newY = Y.Minimum + EPS_AXIS;
            }
            else
            {
                newY = Math.Round(pY);
            }

            return newY;
        }

        /// <summary>
        /// Ermöglicht das Zuschneiden von Punkt auf Graphen.
        /// </summary>
        /// <param name="pRef">Referenzierter Punkt</param>
        /// <param name="pNew">Screen-Punkt</param>
        /// <returns>Neuen Punkt auf Graph</returns>
        public DataPoint updatePoint(DataPoint pRef, ScreenPoint pNew)
        {
            // Returns DataPoint.Undefined and changes nothing when pRef matches no point exactly
            // in both X and Y. Passing back the point this method last returned keeps moving the
            // same point.
            DataPoint newPoint = DataPoint.Undefined;
            int index = Points.FindIndex(x => x.X == pRef.X && x.Y == pRef.Y);
            if (index >= 0)
            {
                DataPoint dp = Axis.InverseTransform(pNew, X, Y);
                double newY = 0;
                double newX = 0;

                newY = mapToLimitY(dp.Y);

                // End points keep their X and move only vertically; interior points follow the
                // cursor in X as well.
                if (index > 0 && index < Points.Count - 1)
                {
                    newX = mapToLimitX(dp.X);
                }
                else // first and last point
                {
                    newX = pRef.X;
                }
                newPoint = new DataPoint(newX, newY);

                // Neighbours come from the list order, which the last draw sorted by X. A
                // neighbour is removed when the moved point comes within 0.2 or 2% of the X span
                // of it, whichever is larger.
                if (index > 0 && index < Points.Count - 1)
                {
                    DataPoint previousPoint = Points[index - 1];
                    DataPoint nextPoint = Points[index + 1];
                    double distance = 0;

                    // Check for previous point
                    distance = Math.Abs(previousPoint.X - newX);
                    if (distance < 0.2f * 1 || distance < (X.Maximum - X.Minimum) / 100.0 * REMOVE_POINT_THRESHOLD_DISTANCE_IN_PERCENT)
                    {
                        // Removing the previous point shifts the moved point down one slot. If the
                        // removed point was the left end, the moved point takes its X and becomes
                        // the new end. For example, dragging index 1 to X 0.5 with the end at 0
                        // removes the end and stores the point at X 0.
                        Points.RemoveAt(index - 1);
                        if (index <= 1)
                        {
                            newPoint = new DataPoint(previousPoint.X, newPoint.Y);
                        }
                        index--;
                    }

                    // Check for next point
                    distance = Math.Abs(nextPoint.X - newX);
                    // nextPoint was read before any removal; after index-- the slot at index + 1
                    // still holds that point.
                    if (distance < 0.2f * 1 || distance < (X.Maximum - X.Minimum) / 100.0 * REMOVE_POINT_THRESHOLD_DISTANCE_IN_PERCENT)
                    {
                        Points.RemoveAt(index + 1);
                        // When the removed point was the right end, the moved point takes its X
                        // and becomes the new right end.
                        if (index >= Points.Count - 1)
                        {
                            newPoint = new DataPoint(nextPoint.X, newPoint.Y);
                        }
                    }
                }

                // Stores the point and redraws, which re-sorts the list if the point was dragged
                // past another point.
                Points[index] = newPoint;
                draw();
            }
            return newPoint;
        }
    }
}
