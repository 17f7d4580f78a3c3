/*
 * A ButtonExeliqo with a resource-text label and a pulse icon drawn as one closed outline, so it
 * fills as a single shape.
 */
namespace lantetra.uc.button
{
    class ButtonDimmingMethod : ButtonExeliqo
    {
        public ButtonDimmingMethod()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_DimmingMethod;

            // A pulse train, as drawn for PWM dimming.
            addPath("F1 M 2,20 L 2,6 L 8,6 L 8,18 L 12,18 L 12,6 L 18,6 L 18,18 L 22,18 L 22,20 L 16,20 L 16,8 L 14,8 L 14,20 L 6,20 L 6,8 L 4,8 L 4,20 Z");
        }
    }
}
