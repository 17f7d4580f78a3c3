/*
 * WPF user control that shows one setting, found by memory bank number, offset and length, as a
 * description and a combo box of its options. The constructor stores the address and calls init.
 * init reads the setting, fills the description from the resources, maps a dummy setting onto its
 * target settings, adds an item for each option that has a resource symbol and selects the item
 * matching the current value. Choosing an item writes its value into the setting and into every
 * target setting through the controller, merging the bits of bit-field settings.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.ecg_setting_option;
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using System.Windows.Controls;

    /// <summary>A combo box to select the option of a setting.
    /// Interaction logic for SubConfigView_ComboBox.xaml
    /// </summary>
    public partial class SubConfigView_ComboBox : UserControl
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        protected EcgController _controller = null;
        /// <summary>
        /// Placeholder until init replaces it with the controller's setting for the stored address.
        /// </summary>
        protected EcgSetting _setting = new EcgSetting(0,0,0);

        protected byte _memoryBankNumber = 0;
        protected byte _memoryBankDataOffset = 0;
        protected byte _memoryBankDataLength = 0;

        /// <summary>
        /// Target settings of a dummy setting; empty for ordinary settings, in which case a
        /// selection writes only _setting.
        /// </summary>
        protected List<EcgSetting> _targetSettings = new List<EcgSetting>();
        /// <summary>
        /// Built in code rather than in XAML; init puts it in column 2 of Grid_ComboBox.
        /// </summary>
        protected ComboBox _comboBox = new ComboBox();

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_ComboBox(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            // Runs first, so Grid_ComboBox and TextBlock_Description exist when init uses them.
            this.InitializeComponent();

            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            // init is virtual and runs from this constructor, so an override runs before the
            // derived constructor body; SubConfigView_ComboBox_Activatable assigns its activation
            // setting only afterwards.
            init();
        }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected virtual void init()
        {
            // reset settings
            _setting = _controller.getSetting(this._memoryBankNumber, this._memoryBankDataOffset, this._memoryBankDataLength);

            // Only a single-byte setting with a resource symbol gets a combo box; otherwise the
            // control stays empty, with no description and no combo box.
            if (_setting != null && _setting.ResourceSymbol != null && _setting.Values != null && _setting.Values.Count == 1)
            {
                ResourceManager rm = lantetra.Properties.Resources.ResourceManager;
                string resourceString = rm.GetString(_setting.ResourceSymbol);
                if (resourceString == null)
                {
                    // A symbol missing from the resources shows as an empty description rather
                    // than null.
                    resourceString = string.Empty;
                }
                else
                {
                    // do nothing
                }

                TextBlock_Description.Text = resourceString;

                // if setting is dummy setting -> replace setting, now its connected to an existing setting
                if (_setting.isDummySetting())
                {
                    // A dummy setting has no value of its own; its targets supply the displayed
                    // value and receive every later selection.
                    _targetSettings = _controller.getDummyTargetSettings(_setting);

                    // copy the first setting receive from dummy settings to dummy sett
                    if (_targetSettings.Count > 0)
                    {
                        // A dummy setting takes its value from the first target only. For a bit
                        // field the value is masked in place, not shifted: getValue 0xB6 with Mask
                        // 0x3 and BitPos 2 gives 0xB6 & 0x0C = 0x04.
                        if (_targetSettings[0].IsBitField == true)
                        {
                            // get the first target setting -> check bitmask and set masked bits
                            _setting.Values = new List<byte>(new byte[] { (byte)(_targetSettings[0].getValue() & (_targetSettings[0].Mask << _targetSettings[0].BitPos)) });
                        }
                        else
                        {
                            // get the first target setting
                            _setting.Values = new List<byte>(_targetSettings[0].Values);
                        }
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else
                {
                    // do nothing, already mapped
                }

                // get the current setting
                int currentValue = _setting.getValue();

                // get options
                List<EcgSettingOption> options = _controller.getEcgSettingOptions(_setting);

                // Counts only the items actually added, so skipped options do not shift the index
                // of later items.
                int j = 0;
                // Stays -1, leaving no item selected, when no option matches the current value.
                int indexActualOption = -1;
                foreach (EcgSettingOption o in options)
                {
                    if (o.ResourceSymbol == null)
                    {
                        // Options without a resource symbol have no label and are left out of the
                        // list.
                        continue;
                    }
                    else
                    {
                        // do nothing
                    }

                    ComboBoxItem newOption = new ComboBoxItem() { Content = rm.GetString(o.ResourceSymbol), Tag = o.Value };
                    _comboBox.Items.Add(newOption);

                    // If several options share the current value, the last one added is selected.
                    if (o.Value == currentValue)
                    {
                        indexActualOption = j;
                    }
                    else
                    {
                        // do nothing
                    }

                    j++;
                }

                _comboBox.Name = _setting.ResourceSymbol;
                // Set before the handler is attached, so the initial selection writes nothing
                // back.
                _comboBox.SelectedIndex = indexActualOption;

                _comboBox.SelectionChanged += ComboBox_SelectionChanged;

                // set combo box in column 2 of the grid wherein this control is integrated
                Grid.SetColumn(_comboBox, 2);

                // add to grid
                this.Grid_ComboBox.Children.Add(_comboBox);
            }
            else
            {
                // do nothing if no setting is provided
            }
        }

        /// <summary>
        /// Writes pValue as a single byte. For a bit field it clears the masked bits and ORs in
        /// pValue, so pValue must already sit at BitPos. For example, 0xB6 with Mask 0x3, BitPos 2
        /// and pValue 0x08 gives 0xB2 | 0x08 = 0xBA.
        /// </summary>
        private void updateSettingValue(EcgSetting pSetting, byte pValue)
        {
            if (pSetting != null)
            {
                if (pSetting.IsBitField)
                {
                    // get actual value
                    int val = pSetting.getValue();

                    // remove bits from original value
                    val &= ~((int)pSetting.Mask << pSetting.BitPos);

                    // insert new bits
                    val |= pValue;

                    // overwrite setting
                    pSetting.Values = new List<byte>(new byte[] { (byte)(val & 0xFF) });
                }
                else
                {
                    // A non-bit-field setting is replaced by this one byte, whatever its previous
                    // length.
                    pSetting.Values = new List<byte>(new byte[] { pValue });
                }
            }
            else
            {
                // do nothing
            }
        }

        //-------------------------------------------------------------------------------------------
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_setting != null && sender is ComboBox)
            {
                ComboBox cBox = sender as ComboBox;

                ComboBoxItem cBoxItem = (ComboBoxItem)cBox.SelectedItem;

                if (cBoxItem != null)
                {
                    // Tag holds the option value stored in init; Convert.ToByte throws
                    // OverflowException for values outside 0 to 255.
                    byte val = Convert.ToByte(cBoxItem.Tag);
                    updateSettingValue(_setting, val);
                    // The control's own setting is sent first, then each target with the same
                    // value, each merged under its own mask.
                    _controller.setSetting(_setting);


                    foreach (EcgSetting targetSetting in _targetSettings)
                    {
                        updateSettingValue(targetSetting, val);
                        _controller.setSetting(targetSetting);
                    }
                }
                else
                {
                    // do nothing
                }
            }
            else
            {
                // do nothing
            }
        }

        //-------------------------------------------------------------------------------------------
    }
}
