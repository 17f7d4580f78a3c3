/*
 * Abstract base for pop-up helper buttons with an empty label by default, a black inactive
 * foreground and a white background that turns to the settings red on hover. The override assigns
 * these fields before base.init, which copies them into the current brushes and bindings.
 */
using System.Windows.Media;

namespace lantetra.uc.button
{
    abstract class HelperButtonPopUp : ButtonExeliqo
    {
        public HelperButtonPopUp()
        {
            TextBlock_ButtonName.Text = string.Empty;
        }

        protected override void init()
        {
            _viewport = new System.Windows.Rect(-0.275, 0.0, 1.0, 1.0);

            TextBlock_ButtonName.Margin = new System.Windows.Thickness(40, 0, 0, 0);

            _colorBackground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            _colorInactive = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); //black
            _colorBackgroundActive = new SolidColorBrush(Color.FromArgb(_settings.ColorRed.A, _settings.ColorRed.R, _settings.ColorRed.G, _settings.ColorRed.B));

            base.init();
        }
    }
}
