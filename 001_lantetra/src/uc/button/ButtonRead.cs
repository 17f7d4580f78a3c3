/*
 * Labels a HelperButtonBig from resources and draws a down arrow, tip at (12,17), pointing into an
 * open tray whose walls rise to y 16.
 */
namespace lantetra.uc.button
{
    class ButtonRead : HelperButtonBig
    {
        public ButtonRead()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Read;

            // An arrow pointing down into a tray.
            addPath("F1 M 10,2 L 14,2 L 14,10 L 18,10 L 12,17 L 6,10 L 10,10 Z M 2,16 L 4,16 L 4,20 L 20,20 L 20,16 L 22,16 L 22,22 L 2,22 Z");
        }
    }
}
