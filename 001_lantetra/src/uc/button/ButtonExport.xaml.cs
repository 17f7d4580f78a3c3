/*
 * Defines an icon-only footer button. The constructor clears the label and adds two paths; init
 * sets a full-size viewport and an opaque black off-state brush, then hands over to
 * HelperButtonFooter.init, which sets the normal and active backgrounds and calls
 * ButtonExeliqo.init.
 */
using System.Windows;
using System.Windows.Media;
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonExport.xaml
    /// </summary>
    internal class ButtonExport : HelperButtonFooter {

        #region Construction and Initialization
        public ButtonExport() {
            // HelperButtonFooter's constructor runs first and already sets this same empty text,
            // so the label stays empty either way.
            TextBlock_ButtonName.Text = string.Empty;
            addPath("F1 M 43.129,2309.250 L 43.129,2315.477 L 38.129,2315.477 L 38.129,2327.477 L 43.129,2327.477 L 43.129,2333.812 L 56.640,2321.531 L 43.129,2309.250 Z");
            addPath("F1 M 31.464,2309.022 L 36.032,2313.631 L 31.464,2313.631 L 31.464,2309.022 Z M 32.660,2326.273 L 20.084,2326.273 L 20.084,2327.316 L 32.660,2327.316 L 32.660,2326.273 Z M 20.091,2322.762 L 20.091,2323.871 L 32.648,2323.871 L 32.648,2322.781 L 20.091,2322.762 Z M 32.660,2319.441 L 20.084,2319.441 L 20.084,2320.484 L 32.660,2320.484 L 32.660,2319.441 Z M 32.660,2316.006 L 20.084,2316.006 L 20.084,2317.047 L 32.660,2317.047 L 32.660,2316.006 Z M 28.068,2312.574 L 20.084,2312.574 L 20.084,2313.615 L 28.068,2313.615 L 28.068,2312.574 Z M 20.084,2330.746 L 26.910,2330.746 L 26.910,2329.617 L 20.084,2329.617 L 20.084,2330.746 Z M 16.644,2334.166 L 16.644,2309.108 L 30.312,2309.108 L 30.322,2314.772 L 36.007,2314.803 L 36.007,2334.166 L 16.644,2334.166 Z");
        }

        protected override void init() {
            _viewport = new System.Windows.Rect(0, 0, 1, 1);
            // Only the off-state brush is set here; the normal and active backgrounds come from
            // HelperButtonFooter.init in the next step.
            _colorBackgroundOff = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            base.init();
        }
        #endregion
    }
}
