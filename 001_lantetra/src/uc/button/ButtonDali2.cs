/*
 * A ButtonExeliqo with the literal label "DALI-2" and two rectangles as its icon.
 */
namespace lantetra.uc.button
{
    class ButtonDali2 : ButtonExeliqo
    {
        public ButtonDali2()
        {
            TextBlock_ButtonName.Text = "DALI-2";

            // Two stacked bus devices.
            addPath("F1 M 4,3 L 20,3 L 20,10 L 4,10 Z M 4,14 L 20,14 L 20,21 L 4,21 Z");
        }
    }
}
