/*
 * A ButtonExeliqo labelled "Backend"; each head in the icon is a full circle drawn as two half
 * arcs.
 */
namespace lantetra.uc.button
{
    class ButtonBackend : ButtonExeliqo
    {
        public ButtonBackend()
        {
            TextBlock_ButtonName.Text = "Backend";

            // Two users, one behind the other.
            addPath("F1 M 6,7 A 3,3 0 1 0 12,7 A 3,3 0 1 0 6,7 Z M 3,20 C 3,14 15,14 15,20 Z M 13,5 A 3,3 0 1 0 19,5 A 3,3 0 1 0 13,5 Z M 16,12 C 19,12 22,14 22,18 L 17,18 C 17,15 16,13 14,12 Z");
        }
    }
}
