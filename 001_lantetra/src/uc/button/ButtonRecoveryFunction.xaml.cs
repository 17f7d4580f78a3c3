/*
 * Defines a button with a localized label and a single path icon, with all other behaviour from
 * ButtonExeliqo.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Logika interakcji dla klasy ButtonRecoveryFunction.xaml
    /// </summary>
    internal class ButtonRecoveryFunction : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonRecoveryFunction() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_RecoveryFunction;
            // The single closed figure combines straight L segments with cubic C curves and is
            // filled under the F1 (nonzero) rule.
            addPath("F1 M 46.916,1354.733 L 44.400,1362.148 L 36.817,1357.341 L 40.068,1356.503 C 38.976,1353.628 36.216,1351.573 32.958,1351.573 C 28.743,1351.573 25.329,1354.991 25.329,1359.204 C 25.329,1363.421 28.676,1366.835 32.889,1366.835 C 32.963,1366.835 32.922,1370.710 32.911,1370.710 C 26.475,1370.710 21.167,1365.472 21.167,1359.034 C 21.167,1352.599 26.384,1347.380 32.821,1347.380 C 38.026,1347.380 42.413,1350.802 43.909,1355.511 L 46.916,1354.733 Z");
        }
        #endregion
    }
}
