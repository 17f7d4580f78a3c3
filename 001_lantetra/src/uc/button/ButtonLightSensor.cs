/*
 * Labels a ButtonExeliqo from the Button_LightSensor resource and draws a sun: a radius-4 disc
 * centred at (12,12) with four 2x4 rays.
 */
namespace lantetra.uc.button
{
    class ButtonLightSensor : ButtonExeliqo
    {
        public ButtonLightSensor()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_LightSensor;

            // Sun: a disc with four rays.
            addPath("F1 M 8,12 A 4,4 0 1 0 16,12 A 4,4 0 1 0 8,12 Z M 11,1 L 13,1 L 13,5 L 11,5 Z M 11,19 L 13,19 L 13,23 L 11,23 Z M 1,11 L 5,11 L 5,13 L 1,13 Z M 19,11 L 23,11 L 23,13 L 19,13 Z");
        }
    }
}
