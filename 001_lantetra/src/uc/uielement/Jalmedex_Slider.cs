using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lantetra.lib.controller;
using lantetra.lib.interfaces;

namespace lantetra.uc.uielement
{
    /// <summary>
    /// Labelled slider of the DALI views. Releasing the mouse on it asks the controller to send the
    /// value, which the controller passes on to the view shown (IDapSend).
    /// </summary>
    public class Jalmedex_Slider : UserControl
    {
        private IDapSend _dapSend = null;
        private Slider _slider = new Slider();
        private TextBlock _textBlockValue = new TextBlock();

        public Jalmedex_Slider(DaliController pController, string pLabel, int pValue, int pMin, int pMax)
        {
            _dapSend = pController;

            _slider.Minimum = pMin;
            _slider.Maximum = pMax;
            _slider.Value = pValue;
            _slider.Width = 254;
            _slider.IsSnapToTickEnabled = true;
            _slider.TickFrequency = 1;
            // The thumb jumps to a click on the track at mouse down, so the release sends that value.
            _slider.IsMoveToPointEnabled = true;
            _slider.VerticalAlignment = VerticalAlignment.Center;
            _slider.ValueChanged += (sender, e) => _textBlockValue.Text = getValue().ToString();
            _slider.PreviewMouseLeftButtonUp += slider_PreviewMouseLeftButtonUp;

            _textBlockValue.Text = getValue().ToString();
            _textBlockValue.MinWidth = 30;
            _textBlockValue.Margin = new Thickness(5, 0, 0, 0);
            _textBlockValue.VerticalAlignment = VerticalAlignment.Center;

            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock() { Text = pLabel, MinWidth = 120, VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(_slider);
            panel.Children.Add(_textBlockValue);
            Content = panel;
        }

        public int getValue()
        {
            return (int)_slider.Value;
        }

        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dapSend != null)
            {
                _dapSend.dapSend();
            }
        }
    }
}
