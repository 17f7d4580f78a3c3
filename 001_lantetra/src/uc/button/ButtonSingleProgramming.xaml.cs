/*
 * Defines a button with a localized label and one square path, leaving everything else to
 * ButtonExeliqo.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonSingleProgramming.xaml
    /// </summary>
    internal class ButtonSingleProgramming : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonSingleProgramming() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_SingleProgramming;
            // The square, about 7.16 by 7.12 units, is the top-left cell of
            // ButtonFactoryProgramming's nine.
            addPath("F1 M 21.868,448.517 L 29.029,448.517 L 29.029,455.632 L 21.868,455.632 L 21.868,448.517 Z");
        }

        #endregion
    }
}
