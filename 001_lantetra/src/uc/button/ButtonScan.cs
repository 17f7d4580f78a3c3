/*
 * Labels a ButtonExeliqo from resources and draws a magnifier; the inner arcs use sweep flag 1
 * against the outer arcs' 0, so nonzero fill leaves a ring.
 */
namespace lantetra.uc.button
{
    class ButtonScan : ButtonExeliqo
    {
        public ButtonScan()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Scan;

            // Magnifying glass.
            addPath("F1 M 2,10 A 8,8 0 1 0 18,10 A 8,8 0 1 0 2,10 Z M 5,10 A 5,5 0 1 1 15,10 A 5,5 0 1 1 5,10 Z M 15,16 L 17,14 L 23,20 L 21,22 Z");
        }
    }
}
