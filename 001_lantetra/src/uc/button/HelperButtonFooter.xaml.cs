/*
 * Shared base for footer buttons such as ButtonExport and ButtonLiveTest. It starts with an empty
 * label and, in init, gives the normal and active backgrounds one opaque black brush before
 * running ButtonExeliqo.init.
 */
namespace lantetra.uc.button {

    /// <summary>
    /// Klasse einer Interaktionslogik für HelperButtonFooter.xaml
    /// </summary>
    internal class HelperButtonFooter : ButtonExeliqo {

        #region Construction and Initialization
        public HelperButtonFooter() {
            // Derived constructors run after this one, so they can replace the empty text, as
            // ButtonLiveTest does.
            TextBlock_ButtonName.Text = string.Empty;
        }

        protected override void init() {
            _colorBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            _colorBackgroundActive = _colorBackground;
            base.init();
        }
        #endregion
    }
}
