using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.Properties;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace lantetra.views.sub_cfg_views
{
    /// <summary>
    /// Zwischenlogik zwischen dem xaml und dem controller. Wird eigesetzt, wenn ein ECG-Setting als CheckBox angezeigt werden soll.
    /// </summary>
    public partial class SubConfigView_CheckBox : UserControl
    {
        /// <summary>
        /// The controller is used unchecked in init and the click handler, so a null controller
        /// fails at construction.
        /// </summary>
        protected EcgController _controller = null;                     //Referenz auf den Kommunikationscontroller zur ECG
        /// <summary>
        /// Placeholder until init runs; init replaces it with the controller's result, which may be
        /// null.
        /// </summary>
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);        //EcgSetting, dem die View zugeordnet ist
        protected byte _memoryBankNumber = 0;                           //haelt Information ueber Number der MemoryBank dieses EcgSettings
        protected byte _memoryBankDataOffset = 0;                       //haelt Information ueber Dataoffset dieses EcgSettings
        protected byte _memoryBankDataLength = 0;                       //haelt Information ueber Datalength dieses EcgSettings
        protected List<EcgSetting> _targetSettings = new List<EcgSetting>();    //Liste der TargetSettings (falls es sich um ein Dummy handelt)

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        /// <param name="pController">Referenz auf den Controller</param>
        /// <param name="pMemoryBankNumber">Nummer der MemoryBank (kann auch eine Dummynummer sein, falls es sich um ein Dummy handelt)</param>
        /// <param name="pMemoryBankDataOffset">DataOffset innerhalb der betreffenden MemoryBank (kann auch eine Dummynummer sein, falls es sich um ein Dummy handelt)</param>
        /// <param name="pMemoryBankDataLength">DataLength innerhalb der betreffenden MemoryBank (kann auch eine Dummynummer sein, falls es sich um ein Dummy handelt)</param>
        public SubConfigView_CheckBox(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            // The named controls must exist before init sets the description text and check state.
            InitializeComponent();

            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            // Runs last so the bank number, offset and length it reads are already set.
            init();
        }

        /// <summary>
        /// stellt das Control auf aktiv
        /// </summary>
        protected void activate()
        {
            CheckBox_TrueFalse.IsEnabled = true;
            // FindResource throws if no style with this key is reachable from the control.
            CheckBox_TrueFalse.Style = (Style)FindResource("CheckBoxVelrobex");
        }

        /// <summary>
        /// stellt das Control auf inaktiv
        /// </summary>
        protected void deactivate()
        {
            CheckBox_TrueFalse.IsEnabled = false;            
            CheckBox_TrueFalse.Style = (Style)FindResource("CheckBoxVelrobexInactive");
        }

        /// <summary>
        /// initialisiert das Control
        /// </summary>
        protected virtual void init()
        {
            // Only a setting with exactly one value byte is shown; otherwise the text and checkbox
            // are left unset.
            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            if (
                    (_setting != null)
                &&  (_setting.Values != null)
                &&  (_setting.Values.Count == 1)
                )
            {
                //Headline
                if (_setting.ResourceSymbol != null)
                {
                    ResourceManager ResMan = lantetra.Properties.Resources.ResourceManager;
                    string tmp = ResMan.GetString(_setting.ResourceSymbol);
                    if (tmp == null)
                    {
                        // A symbol without a resource string shows an empty description rather
                        // than null.
                        tmp = string.Empty;
                    }
                    TextBlock_Description.Text = tmp;
                }

                //falls es sich um ein Dummy handelt, muessen die TargetSettings abgefragt werden
                if (_setting.isDummySetting())
                {
                    // A dummy setting mirrors its targets; the checkbox state is taken from the
                    // first target only.
                    _targetSettings = _controller.getDummyTargetSettings(_setting);
                    if (_targetSettings.Count > 0)
                    {
                        if (_targetSettings[0].IsBitField)
                        {
                            // Keeps only the target's own bits, so the box is checked when any
                            // masked bit is set. Example: value 0x05, mask 1, bit position 2 gives
                            // 0x05 & 0x04 = 0x04, checked.
                            _setting.Values = new List<byte>(new byte[] { (byte)(_targetSettings[0].getValue() & (_targetSettings[0].Mask << _targetSettings[0].BitPos)) });
                        }
                        else
                        {
                            // Copies the target's bytes into a new list, so editing the dummy's
                            // list does not change the target's list object.
                            _setting.Values = new List<byte>(_targetSettings[0].Values);
                        }
                    }
                }
               
                //setzt den Status der Checkbox
                CheckBox_TrueFalse.IsChecked = (_setting.Values[0] > 0);
            }
        }

        /// <summary>
        /// schreibt einen Wert in ein Setting (Achtung: Handelt es sich um ein BitField-Setting muss erst der Gesamtwert gelesen werden)
        /// </summary>
        /// <param name="pSetting">Setting, das geändert werden soll</param>
        /// <param name="pIsChecked">Wert der ChecbBox, der in das Setting geschrieben warden soll</param>
        private void updateSettingValue(EcgSetting pSetting, bool pIsChecked)
        {
            if (pSetting != null)
            {
                // A bit field shares its byte with other settings, so the whole current value is
                // read and only the masked bits are changed.
                if (pSetting.IsBitField)
                {
                    int tmpValue = pSetting.getValue();
                    if (pIsChecked)
                    {
                        // Sets every masked bit. Example: value 0x01, mask 3, bit position 2 gives
                        // 0x01 | 0x0C = 0x0D.
                        tmpValue |= (int)pSetting.Mask << pSetting.BitPos;
                    }
                    else
                    {
                        // Clears only the masked bits and keeps the rest. Example: 0x0D & ~0x0C =
                        // 0x01.
                        tmpValue &= ~((int)pSetting.Mask << pSetting.BitPos);
                    }
                    // Only the low byte is stored, so bits above 7 of the read value are dropped.
                    pSetting.Values = new List<byte>(new byte[] { (byte)(tmpValue & 0xff) });
                }
                else
                {
                    // A plain setting stores 1 for checked and 0 for unchecked as a single byte.
                    pSetting.Values = new List<byte>(new byte[] { (byte)(pIsChecked ? 1 : 0) });
                }
            }
        }

        /// <summary>
        /// Handler für Click-Event der CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_TrueFalse_Clicked(object sender, RoutedEventArgs e)
        {
            if (_setting != null)
            {
                // A plain two-state CheckBox has a value after a click; a three-state one could
                // give null here and throw.
                bool tmpValue = CheckBox_TrueFalse.IsChecked.Value;
                updateSettingValue(_setting, tmpValue);                
                // The dummy itself is written first, then every target gets the same state so all
                // stay in step.
                _controller.setSetting(_setting);

                //falls es sich um ein Dummy handelt, muessen die TargetSettings abgefragt werden
                foreach (EcgSetting target in _targetSettings)
                {
                    updateSettingValue(target, tmpValue);
                    _controller.setSetting(target);
                }
            }
        }
    }
}
