/*
 * A ButtonExeliqo with a resource-text label and one rectangle as its icon.
 */
namespace lantetra.uc.button
{
    class ButtonChannel_1 : ButtonExeliqo
    {
        public ButtonChannel_1()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Channel1;

            // One output bar.
            addPath("F1 M 10,3 L 14,3 L 14,21 L 10,21 Z");
        }
    }
}
