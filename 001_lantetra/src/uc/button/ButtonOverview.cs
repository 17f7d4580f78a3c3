/*
 * Labels a ButtonExeliqo from the Button_Overview resource and draws a list icon: three 3x3
 * bullets, each beside a 13-unit-wide bar, spaced 6 units apart.
 */
namespace lantetra.uc.button
{
    class ButtonOverview : ButtonExeliqo
    {
        public ButtonOverview()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Overview;

            // A list: three bullets with their lines.
            addPath("F1 M 3,5 L 6,5 L 6,8 L 3,8 Z M 8,5 L 21,5 L 21,8 L 8,8 Z M 3,11 L 6,11 L 6,14 L 3,14 Z M 8,11 L 21,11 L 21,14 L 8,14 Z M 3,17 L 6,17 L 6,20 L 3,20 Z M 8,17 L 21,17 L 21,20 L 8,20 Z");
        }
    }
}
