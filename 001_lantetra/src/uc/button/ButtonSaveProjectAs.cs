/*
 * Labels a HelperButtonPopUp from resources and draws a floppy disk with its corner cut away from
 * (22,12) to (15,22) to make room for a pen.
 */
namespace lantetra.uc.button
{
    class ButtonSaveProjectAs : HelperButtonPopUp
    {
        public ButtonSaveProjectAs()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_SaveProjectAs;

            // Floppy disk with a pen over its corner.
            addPath("F1 M 2,2 L 18,2 L 22,6 L 22,12 L 16,18 L 15,22 L 2,22 Z M 6,4 L 6,9 L 16,9 L 16,4 Z M 6,13 L 6,20 L 13,20 L 14,16 L 17,13 Z");

            // The pen is a second path laid along the cut corner, from (23,14) down to its tip at
            // (16,23).
            addPath("F1 M 23,14 L 25,16 L 19,22 L 16,23 L 17,20 Z");
        }
    }
}
