/*
 * Defines a button with a fixed label and four rectangular paths. Its init shifts the icon, moves
 * the label 120 units right, makes both backgrounds opaque black and adds a 3-unit white bottom
 * border before the base setup runs.
 */
using System.Windows;
using System.Windows.Media;

namespace lantetra.uc.button {
    /// <summary>
    /// Logika interakcji dla klasy ButtonTestEcg.xaml
    /// </summary>
    internal class ButtonTestEcg : ButtonExeliqo {
        #region Construction and Initialization
        public ButtonTestEcg() {
            // A literal, so the text stays the same in every culture.
            TextBlock_ButtonName.Text = "Test ECG";
            addPath("F1 M 58.129,134.477 L 58.129,137.477 L 62.129,137.477 L 62.129,134.477 L 58.129,134.477 Z");
            // The path markup syntax accepts the spaces after the commas, so this string parses
            // like the others.
            addPath("F1 M 11.129, 144.477 L 57.129, 144.477 L 57.129, 134.477 L 11.129, 134.477 L 11.129, 144.477 Z");
            addPath("F1 M 5.129,144.477 L 10.129,144.477 L 10.129,134.477 L 5.129,134.477 L 5.129,144.477 Z");
            addPath("F1 M 58.129,144.477 L 62.129,144.477 L 62.129,138.477 L 58.129,138.477 L 58.129,144.477 Z");
        }

        protected override void init() {
            _viewport = new Rect(-0.2, 0, 1, 1);
            TextBlock_ButtonName.Margin = new Thickness(120, 0, 0, 0);
            _colorBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            _colorBackgroundActive = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            Button_Exeliqo.BorderBrush = Brushes.White;
            Button_Exeliqo.BorderThickness = new Thickness(0, 0, 0, 3);
            base.init();
        }
        #endregion
    }
}
