/*
 * A ButtonExeliqo with a resource-text label and two separate rectangles in one path.
 */
namespace lantetra.uc.button
{
    class ButtonChannel_2 : ButtonExeliqo
    {
        public ButtonChannel_2()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Channel2;

            // Two output bars.
            addPath("F1 M 6,3 L 10,3 L 10,21 L 6,21 Z M 14,3 L 18,3 L 18,21 L 14,21 Z");
        }
    }
}
