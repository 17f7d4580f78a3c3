/*
 * Shows one device setting, addressed by memory bank number, data offset and data length, as a
 * slider with a text box, and writes every change back through the controller. init reads the
 * setting, converts its raw value with a transformator from the factory, clamps it to the
 * setting's range and fills both controls. saveSettings runs the reverse path: it back-transforms
 * the slider value into big-endian bytes and stores them. The text box handlers and
 * setValueManually end in a call to Slider_ValueChanged, which rounds, syncs the text and saves.
 * _initialized keeps that handler inert until init has finished, and a dummy setting copies every
 * saved value into its target settings.
 */
using lantetra.lib.controller;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lantetra.lib.transformator;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.factory;
using lantetra.lib.interfaces;

namespace lantetra.parameterization.sub_cfg_views
{
    /// <summary>
    /// Interaction logic for SubConfigView_Slider.xaml
    /// </summary>
    public partial class SubConfigView_Slider : UserControl
    {
        /// <summary>
        /// Supplies the setting, the transformator, and any dummy targets, and receives every save.
        /// </summary>
        protected EcgController _controller = null;
        /// <summary>
        /// init replaces this with the controller's result; init, getValue and saveSettings each
        /// check it for null.
        /// </summary>
        protected EcgSetting _setting = new EcgSetting(0, 0, 0);
        protected byte _memoryBankNumber = 0;
        protected byte _memoryBankDataOffset = 0;
        protected byte _memoryBankDataLength = 0;
        /// <summary>
        /// These defaults are overwritten in init, either from the setting's MinValue/MaxValue or
        /// with _initialValue for both, which pins the range to 700..700.
        /// </summary>
        protected int _minValue = 200;
        protected int _initialValue = 700;
        protected int _maxValue = 1100;
        /// <summary>
        /// Slider_ValueChanged does nothing while this is false, so values that init assigns to the
        /// controls are not written back to the controller.
        /// </summary>
        protected Boolean _initialized = false;

        /// <summary>
        /// Transforms byte values of databank to double
        /// </summary>
        protected ITransformator _transformator = new RoundTransformator();

        /// <summary>
        /// Filled only for dummy settings; it stays empty otherwise, so the loop at the end of
        /// saveSettings does nothing.
        /// </summary>
        protected List<EcgSetting> _targetSettings = new List<EcgSetting>();
        /// <summary>
        /// The address fields are assigned before init() because init uses them both to build the
        /// transformator and to fetch the setting.
        /// </summary>
        public SubConfigView_Slider(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            InitializeComponent();
            _controller = pController;
            _memoryBankNumber = pMemoryBankNumber;
            _memoryBankDataOffset = pMemoryBankDataOffset;
            _memoryBankDataLength = pMemoryBankDataLength;

            init();
        }

        protected virtual void init()
        {
            TransformatorFactory lTransformatorFactory = new TransformatorFactory(_controller);
            // The transformator is chosen from the same bank address as the setting, so transform
            // and backTransform match this value's encoding.
            _transformator = lTransformatorFactory.produceTransformator(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength, "");

            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
            // A setting qualifies only with at most two value bytes; the same test guards
            // saveSettings, so a larger setting is neither shown nor written.
            if (_setting != null && _setting.Values != null && _setting.Values.Count <= 2)
            {
                int lSettingValue;

                if (_setting.ResourceSymbol != null)
                {
                    // A resource key that is not found yields an empty description instead of
                    // null; a null ResourceSymbol leaves the text from the XAML.
                    TextBlock_Description.Text = Properties.Resources.ResourceManager.GetString(_setting.ResourceSymbol) ?? string.Empty;
                }


                if (_setting.Unit != string.Empty)
                {
                    // For example, a Unit of "V" is shown as "[V]".
                    TextBlock_Unit.Text = "[" + _setting.Unit + "]";
                }
                else
                {
                    TextBlock_Unit.Text = string.Empty;
                }

                _minValue = _setting.MinValue;

                _maxValue = _setting.MaxValue;

                if (_setting.isDummySetting())
                {
                    // A dummy setting takes its shown value from the first target setting; a new
                    // list is made so the setting does not share the target's list object.
                    _targetSettings = _controller.getDummyTargetSettings(_setting);
                    if (_targetSettings.Count > 0)
                    {
                        _setting.Values = new List<byte>(_targetSettings[0].Values);
                    }
                }

                lSettingValue = _setting.getValue();
                // Converts the raw stored number into the displayed number in place.
                _transformator.transform(ref lSettingValue);

                // Only the displayed value is clamped, and the stored bytes are untouched until a
                // save. For example, a transformed value of 1200 with MaxValue 1100 shows 1100,
                // and 150 with MinValue 200 shows 200.
                if (lSettingValue > _maxValue)
                {
                    lSettingValue = _maxValue;
                }
                else if (lSettingValue < _minValue)
                {
                    lSettingValue = _minValue;
                }

                Slider.Value = lSettingValue;
                Textbox_SliderValue.Text = lSettingValue.ToString();
            }
            else
            {
                // With no usable setting, the slider is fixed at _initialValue. saveSettings will
                // also refuse to write, because of its matching guard.
                _minValue = _initialValue;
                _maxValue = _initialValue;
                Slider.Value = _initialValue;
                Textbox_SliderValue.Text = _initialValue.ToString();
            }
            Slider.Minimum = _minValue;
            Slider.Maximum = _maxValue;

            // From here on, changes to the slider value reach saveSettings.
            _initialized = true;
        }

        #region interface methods
        /// <summary>
        /// helping delegate for dispatcherCall
        /// </summary>
        protected delegate void dispatcherCallback();

        /// <summary>
        /// _minValue, which the text box checks use, changes at once. The slider minimum is set on
        /// the control's dispatcher thread, waiting at most 100 ms, so this can be called from
        /// another thread; if the wait runs out, the queued update still runs later.
        /// </summary>
        public void setMinValue(double pValue)
        {
            _minValue = (int)pValue;
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => Slider.Minimum = pValue)).Wait(new TimeSpan(0, 0, 0, 0, 100));
        }

        /// <summary>
        /// Unlike the setters, this reads the control directly, so it has to be called on the UI
        /// thread, as WPF dependency objects require.
        /// </summary>
        public double getMinValue()
        {
            return Slider.Minimum;
        }

        /// <summary>
        /// Works like setMinValue: _maxValue changes at once, and the slider maximum is set through
        /// the dispatcher with a 100 ms wait.
        /// </summary>
        public void setMaxValue(double pValue)
        {
            _maxValue = (int)pValue;
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => Slider.Maximum = pValue)).Wait(new TimeSpan(0, 0, 0, 0, 100));
        }

        /// <summary>
        /// Returns the raw stored value without applying the transformator, so it can differ from
        /// the number on the slider; it returns 0 when there is no setting.
        /// </summary>
        public int getValue()
        {
            int lSettingValue = 0;
            if (_setting != null)
            {
                lSettingValue = _setting.getValue();
            }
            return lSettingValue;
        }

        /// <summary>
        /// Neither clamps against _minValue/_maxValue nor calls saveSettings itself; the slider
        /// keeps the value within its own Minimum and Maximum.
        /// </summary>
        public void setValue(double pValue)
        {
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => Slider.Value = pValue)).Wait(new TimeSpan(0, 0, 0, 0, 100));
        }
        #endregion

        #region special methods
        /// <summary>
        /// Value of Slider is saved to the current ECG-Setting
        /// </summary>
        protected void saveSettings()
        {
            if (_setting == null || _setting.Values == null || _setting.Values.Count > 2)
            {
                return;
            }

            // The cast truncates, but after Slider_ValueChanged has rounded, the value is already
            // whole.
            int lValue = (int)Slider.Value;

            // Converts the displayed number back into the raw encoding before it is split into
            // bytes.
            _transformator.backTransform(ref lValue);

            byte[] lData = new byte[_memoryBankDataLength];
            // Bytes are written most significant first. For example, a length of 2 and a value of
            // 700 (0x02BC) give i=0: 700 >> 8 = 0x02, and i=1: 700 & 0xff = 0xBC, so the result is
            // [0x02, 0xBC].
            for (int i = 0; i < _memoryBankDataLength; i++)
            {
                lData[i] = (byte)((lValue >> (8 * (_memoryBankDataLength - i - 1))) & 0xff);
            }

            // The setting is stored first, then each dummy target, and each gets its own copy of
            // the byte list.
            _setting.Values = new List<byte>(lData);
            _controller.setSetting(_setting);

            foreach (EcgSetting lEcgSetting in _targetSettings)
            {
                lEcgSetting.Values = new List<byte>(lData);
                _controller.setSetting(lEcgSetting);
            }
        }

        protected void setValueManually(double pValue)
        {
            // Does nothing if the value is unchanged. Otherwise it calls the handler directly; the
            // handler ignores its null arguments and rounds, updates the text and saves.
            if (pValue != Slider.Value)
            {
                Slider.Value = pValue;
                Slider_ValueChanged(null, null);
            }
        }
        #endregion

        #region Eventhandling
        /// <summary>
        /// Eventhandling for Textbox (TextBox_SliderValue)
        /// Value of Slider object is updated on TextBox focus lost event
        /// Value of TextBox is updated to Value of Slider on not valid inputs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Textbox_SliderValue_LostFocus(object sender, RoutedEventArgs e)
        {
            double lSliderValue;
            // Text that cannot be parsed, such as "abc", resets the slider and the text to
            // _minValue. A number outside the range is clamped, so "1500" with a maximum of 1100
            // becomes 1100.
            if (!Double.TryParse(Textbox_SliderValue.Text, out lSliderValue))
            {
                Slider.Value = _minValue;
                Textbox_SliderValue.Text = _minValue.ToString();
                
            }
            else
            {
                if (lSliderValue < _minValue)
                {
                    Slider.Value = _minValue;
                    Textbox_SliderValue.Text = _minValue.ToString();
                }
                else if (lSliderValue > _maxValue)
                {
                    Slider.Value = _maxValue;
                    Textbox_SliderValue.Text = _maxValue.ToString();
                }
                else
                {
                    Slider.Value = lSliderValue;
                }
            }
            // Called in every branch, so a save follows whenever the text box loses focus.
            Slider_ValueChanged(null, null);
        }

        /// <summary>
        /// Eventhandling for Textbox (TextBox_SliderValue)
        /// Increase or decrease of numeric content with arrow keys
        /// Update of content of Textbox to the slider values by pressing the Return key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Textbox_SliderValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Up)
            {
                // Steps by one whole unit, and the slider keeps the result within its Minimum and
                // Maximum.
                Slider.Value += 1;
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                Slider.Value -= 1;
            }
            else if (e.Key == System.Windows.Input.Key.Return)
            {
                double lSliderValue;

                // Invalid text leaves the slider unchanged. The handler call below still rewrites
                // the text box from the slider, which replaces the bad input.
                if (!Double.TryParse(Textbox_SliderValue.Text, out lSliderValue))
                {
                    // wrong input contents
                }
                else
                {
                    Slider.Value = lSliderValue;
                }
                Slider_ValueChanged(null, null);
            }

        }

        /// <summary>
        /// Applies the typed text live, but only when it parses and lies within
        /// _minValue.._maxValue. Otherwise the text is left alone so the user can keep typing; with
        /// a minimum of 200, typing "1000" ignores "1", "10" and "100" and applies only "1000".
        /// </summary>
        protected void Textbox_SliderValue_KeyUp(object sender, KeyEventArgs e)
        {
            double lSliderValue;
            if (!Double.TryParse(Textbox_SliderValue.Text, out lSliderValue))
            {
                return;
            }

            if (lSliderValue < _minValue)
            {
                return;
            }
            else if (lSliderValue > _maxValue)
            {
                return;
            }

            Slider.Value = lSliderValue;
            Slider_ValueChanged(null, null);
        }

        /// <summary>
        /// Eventhandling for Slider objects
        /// Value changed event from Slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // Rounds to a whole number with Math.Round's default to-even rule, so 700.6 becomes
            // 701 and 700.5 becomes 700. The text box always shows that rounded value.
            if (_initialized)
            {
                Slider.Value = Math.Round(Slider.Value, 0);
                Textbox_SliderValue.Text = Math.Round(Slider.Value, 0).ToString();
                saveSettings();
            }
        }
        #endregion
    }
}
