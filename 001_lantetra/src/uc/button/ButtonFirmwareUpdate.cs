/*
 * Literal label; the chip body's inner square runs against the outer one, so F1 leaves it hollow.
 * The pins are separate rectangles, and a second path puts the arrow inside that hollow.
 */
namespace lantetra.uc.button
{
    class ButtonFirmwareUpdate : ButtonExeliqo
    {
        public ButtonFirmwareUpdate()
        {
            TextBlock_ButtonName.Text = "Firmware Update";

            // A chip with pins, and an arrow pointing up into it.
            addPath("F1 M 5,5 L 19,5 L 19,19 L 5,19 Z M 7,7 L 7,17 L 17,17 L 17,7 Z M 8,1 L 10,1 L 10,4 L 8,4 Z M 14,1 L 16,1 L 16,4 L 14,4 Z M 8,20 L 10,20 L 10,23 L 8,23 Z M 14,20 L 16,20 L 16,23 L 14,23 Z M 1,8 L 4,8 L 4,10 L 1,10 Z M 1,14 L 4,14 L 4,16 L 1,16 Z M 20,8 L 23,8 L 23,10 L 20,10 Z M 20,14 L 23,14 L 23,16 L 20,16 Z");

            addPath("F1 M 12,8 L 16,12 L 13,12 L 13,16 L 11,16 L 11,12 L 8,12 Z");
        }
    }
}
