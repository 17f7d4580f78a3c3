/*
 * Abstract base for large helper buttons with an empty label by default and a black inactive
 * foreground. The gray background is the same for normal and hover, so hovering changes only the
 * foreground; the override sets these values before base.init reads them.
 */
using System.Windows.Media;

namespace lantetra.uc.button
{
    abstract class HelperButtonBig : ButtonExeliqo
    {
        public HelperButtonBig()
        {
            TextBlock_ButtonName.Text = string.Empty;
        }

        protected override void init()
        {
            _viewport = new System.Windows.Rect(-0.07, 0.0, 1.0, 1.0);

            TextBlock_ButtonName.Margin = new System.Windows.Thickness(220, 0, 0, 0);

            _colorInactive = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); //black
            _colorBackground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); //gray
            _colorBackgroundActive = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); //gray

            base.init();
        }
    }
}
