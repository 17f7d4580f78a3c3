/*
 * Labels a ButtonExeliqo with the fixed text "Login" instead of a resource string, and draws an
 * arrow entering a door.
 */
namespace lantetra.uc.button
{
    class ButtonLogin : ButtonExeliqo
    {
        public ButtonLogin()
        {
            TextBlock_ButtonName.Text = "Login";

            // An arrow entering a door.
            addPath("F1 M 13,2 L 22,2 L 22,22 L 13,22 L 13,20 L 20,20 L 20,4 L 13,4 Z M 2,11 L 10,11 L 10,7 L 16,12 L 10,17 L 10,13 L 2,13 Z");
        }
    }
}
