/*
 * Literal label; the page's inner rectangle runs against the outer one, so F1 leaves it hollow,
 * and the lines inside are filled.
 */
namespace lantetra.uc.button
{
    class ButtonDeviceReport : ButtonExeliqo
    {
        public ButtonDeviceReport()
        {
            TextBlock_ButtonName.Text = "Device Report";

            // A report page with text lines.
            addPath("F1 M 4,1 L 20,1 L 20,23 L 4,23 Z M 6,3 L 6,21 L 18,21 L 18,3 Z M 8,6 L 16,6 L 16,8 L 8,8 Z M 8,11 L 16,11 L 16,13 L 8,13 Z M 8,16 L 13,16 L 13,18 L 8,18 Z");
        }
    }
}
