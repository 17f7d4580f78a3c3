/*
 * A ButtonExeliqo with the literal label "Address" and one filled path as its icon.
 */
namespace lantetra.uc.button
{
    class ButtonAddress : ButtonExeliqo
    {
        public ButtonAddress()
        {
            TextBlock_ButtonName.Text = "Address";

            // A hash sign for the short address.
            addPath("F1 M 7,2 L 10,2 L 10,22 L 7,22 Z M 14,2 L 17,2 L 17,22 L 14,22 Z M 2,7 L 22,7 L 22,10 L 2,10 Z M 2,14 L 22,14 L 22,17 L 2,17 Z");
        }
    }
}
