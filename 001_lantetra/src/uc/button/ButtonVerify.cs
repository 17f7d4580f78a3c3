/*
 * Labels a HelperButtonBig from resources and draws a check mark as one closed outline of six
 * points.
 */
namespace lantetra.uc.button
{
    class ButtonVerify : HelperButtonBig
    {
        public ButtonVerify()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Verify;

            // A check mark.
            addPath("F1 M 2,13 L 5,10 L 9,14 L 19,4 L 22,7 L 9,20 Z");
        }
    }
}
