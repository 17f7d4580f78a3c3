/*
 * Labels a ButtonExeliqo from resources and draws a padlock: an arched shackle 3 units thick,
 * spanning x 6 to 18, above a 16x12 body.
 */
namespace lantetra.uc.button
{
    class ButtonParameterProtection : ButtonExeliqo
    {
        public ButtonParameterProtection()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_ParameterProtection;

            // Padlock: shackle and body as two subpaths.
            addPath("F1 M 6,10 L 6,7 A 6,6 0 0 1 18,7 L 18,10 L 15,10 L 15,7 A 3,3 0 0 0 9,7 L 9,10 Z M 4,11 L 20,11 L 20,23 L 4,23 Z");
        }
    }
}
