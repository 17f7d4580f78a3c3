/*
 * Defines a button with a localized label whose icon is built from two path geometries on the same
 * square grid used by ButtonFactoryProgramming.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonInstallationProgramming.xaml
    /// </summary>
    internal class ButtonInstallationProgramming : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonInstallationProgramming() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_InstallationProgramming;
            // This square is the same as the first one in ButtonFactoryProgramming and the only
            // one in ButtonSingleProgramming.
            addPath("F1 M 21.868,448.517 L 29.029,448.517 L 29.029,455.632 L 21.868,455.632 L 21.868,448.517 Z");
            // This string repeats that square and adds five more from the same 3-by-3 grid,
            // leaving three of the nine cells empty.
            addPath("F1 M 21.868,448.517 L 29.029,448.517 L 29.029,455.632 L 21.868,455.632 L 21.868,448.517 Z M 21.868,457.108 L 29.029,457.108 L 29.029,464.224 L 21.868,464.224 L 21.868,457.108 Z M 21.868,465.700 L 29.029,465.700 L 29.029,472.815 L 21.868,472.815 L 21.868,465.700 Z M 30.461,465.700 L 37.621,465.700 L 37.621,472.815 L 30.461,472.815 L 30.461,465.700 Z M 39.054,448.517 L 46.214,448.517 L 46.214,455.632 L 39.054,455.632 L 39.054,448.517 Z M 39.054,472.815 L 39.054,465.700 L 46.214,465.700 L 46.214,472.815 L 39.054,472.815 Z");
        }
        #endregion
    }
}
