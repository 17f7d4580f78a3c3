/*
 * Defines a button with a localized label and one path icon that overrides the click-handled
 * notification. Because the override never calls the base method, it replaces the base behaviour
 * entirely: it sets the active colour, flips the lock flag and sets the hand cursor.
 */
using System.Windows.Input;
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Logika interakcji dla klasy ButtonLogging.xaml
    /// </summary>
    internal class ButtonLogging : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonLogging() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Logging;
            addPath("F1 M 21.076,1859.833 L 25.643,1864.441 L 21.076,1864.441 L 21.076,1859.833 Z M 22.271,1877.084 L 9.695,1877.084 L 9.695,1878.126 L 22.271,1878.126 L 22.271,1877.084 Z M 9.701,1873.572 L 9.701,1874.682 L 22.260,1874.682 L 22.260,1873.591 L 9.701,1873.572 Z M 22.271,1870.251 L 9.695,1870.251 L 9.695,1871.294 L 22.271,1871.294 L 22.271,1870.251 Z M 22.271,1866.816 L 9.695,1866.816 L 9.695,1867.858 L 22.271,1867.858 L 22.271,1866.816 Z M 17.678,1863.384 L 9.695,1863.384 L 9.695,1864.426 L 17.678,1864.426 L 17.678,1863.384 Z M 9.695,1881.556 L 16.520,1881.556 L 16.520,1880.428 L 9.695,1880.428 L 9.695,1881.556 Z M 6.255,1884.976 L 6.255,1859.919 L 19.924,1859.919 L 19.932,1865.583 L 25.618,1865.612 L 25.618,1884.976 L 6.255,1884.976 Z");
        }

        public override void notifyButtonClickEventHandled() {
            ColorCurrent = _colorActive;
            // Each call inverts the flag, so two handled clicks in a row return it to its starting
            // value.
            _buttonStateLocked = !_buttonStateLocked;
            Button_Exeliqo.Cursor = Cursors.Hand;
        }
        #endregion
    }
}
