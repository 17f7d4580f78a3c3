/*
 * Concrete icon button drawn from four rectangular paths, with a black background in every state
 * and a yellow bottom border. Its init override sets these values before calling base.init, which
 * then copies them into the current brushes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace lantetra.uc.button
{
    class ButtonEcg : ButtonExeliqo
    {
        public ButtonEcg()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Ecg;

            addPath("F1 M 58.129,134.477 L 58.129,137.477 L 62.129,137.477 L 62.129,134.477 L 58.129,134.477 Z");

            addPath("F1 M 11.129, 144.477 L 57.129, 144.477 L 57.129, 134.477 L 11.129, 134.477 L 11.129, 144.477 Z");

            addPath("F1 M 5.129,144.477 L 10.129,144.477 L 10.129,134.477 L 5.129,134.477 L 5.129,144.477 Z");

            addPath("F1 M 58.129,144.477 L 62.129,144.477 L 62.129,138.477 L 58.129,138.477 L 58.129,144.477 Z");
        }

        protected override void init()
        {
            _viewport = new Rect(-0.2, 0, 1, 1);
            TextBlock_ButtonName.Margin = new Thickness(120, 0, 0, 0);
            // All three background brushes are the same black, so hovering and switching off leave
            // the background unchanged.
            _colorBackground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); //black
            _colorBackgroundActive = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); //black
            _colorBackgroundOff = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)); //black

            // Thickness takes left, top, right and bottom, so only the lower edge gets the 3-unit
            // border.
            Button_Exeliqo.BorderBrush = Brushes.Yellow;
            Button_Exeliqo.BorderThickness = new Thickness(0, 0, 0, 3);

            base.init();
        }
    }
}
