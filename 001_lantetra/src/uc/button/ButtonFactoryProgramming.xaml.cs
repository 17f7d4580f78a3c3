/*
 * Defines a button with a localized label and one path icon, with colours, layout and behaviour
 * left to ButtonExeliqo.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Logika interakcji dla klasy ButtonFactoryProgramming
    /// </summary>
    internal class ButtonFactoryProgramming : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonFactoryProgramming() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_FactoryProgramming;
            // The string holds nine closed squares of about 7.16 by 7.12 units (for example 21.868
            // to 29.029 across and 448.517 to 455.632 down). They sit in three columns at x
            // 21.868, 30.461 and 39.054 and three rows at y 448.517, 457.108 and 465.700.
            addPath("F1 M 21.868,448.517 L 29.029,448.517 L 29.029,455.632 L 21.868,455.632 L 21.868,448.517 Z M 21.868,457.108 L 29.029,457.108 L 29.029,464.224 L 21.868,464.224 L 21.868,457.108 Z M 21.868,465.700 L 29.029,465.700 L 29.029,472.815 L 21.868,472.815 L 21.868,465.700 Z M 30.461,448.517 L 37.621,448.517 L 37.621,455.632 L 30.461,455.632 L 30.461,448.517 Z M 30.461,457.108 L 37.621,457.108 L 37.621,464.224 L 30.461,464.224 L 30.461,457.108 Z M 30.461,465.700 L 37.621,465.700 L 37.621,472.815 L 30.461,472.815 L 30.461,465.700 Z M 39.054,448.517 L 46.214,448.517 L 46.214,455.632 L 39.054,455.632 L 39.054,448.517 Z M 39.054,457.108 L 46.214,457.108 L 46.214,464.224 L 39.054,464.224 L 39.054,457.108 Z M 39.054,472.815 L 39.054,465.700 L 46.214,465.700 L 46.214,472.815 L 39.054,472.815 Z");
        }
        #endregion
    }
}
