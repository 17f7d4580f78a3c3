/*
 * Defines a button with a fixed label and one path of five closed rectangles; its init override
 * shifts the icon, moves the label 120 units right, makes both background brushes opaque black and
 * adds a red bottom border before the base setup runs.
 */
using System.Windows;
using System.Windows.Media;

namespace lantetra.uc.button {
    /// <summary>
    /// ButtonDali360.xaml 的互動邏輯
    /// </summary>
    internal class ButtonDali360 : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonDali360() {
            // The label is a literal rather than a resource entry, so it stays the same in every
            // culture.
            TextBlock_ButtonName.Text = "DALI";
            addPath("F1 M 49.973,856.639 L 30.059,856.639 L 30.059,834.733 L 49.973,834.733 L 49.973,856.639 Z M 28.066,856.639 L 18.109,856.639 L 18.109,852.656 L 28.066,852.656 L 28.066,856.639 Z M 28.066,850.664 L 18.109,850.664 L 18.109,846.682 L 28.066,846.682 L 28.066,850.664 Z M 28.066,844.690 L 18.109,844.690 L 18.109,840.707 L 28.066,840.707 L 28.066,844.690 Z M 28.066,838.715 L 18.109,838.715 L 18.109,834.733 L 28.066,834.733 L 28.066,838.715 Z");
        }

        protected override void init() {
            _viewport = new Rect(-0.2, 0, 1, 1);
            TextBlock_ButtonName.Margin = new Thickness(120, 0, 0, 0);
            _colorBackground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            _colorBackgroundActive = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            Button_Exeliqo.BorderBrush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 51, 51));
            // Thickness takes left, top, right and bottom, so only a 3-unit bottom edge is drawn,
            // in the brush set just above.
            Button_Exeliqo.BorderThickness = new Thickness(0, 0, 0, 3);
            // Called after the assignments, so the viewport, margin and brushes are already in
            // place when the base setup runs.
            base.init();
        }
        #endregion
    }
}
