/*
 * Labels a ButtonExeliqo from resources and draws a radius-3 disc at (12,12) between two
 * 2-unit-wide bars running from y 4 to y 20.
 */
namespace lantetra.uc.button
{
    class ButtonSensor : ButtonExeliqo
    {
        public ButtonSensor()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Sensor;

            // A sensor head between two bars.
            addPath("F1 M 9,12 A 3,3 0 1 0 15,12 A 3,3 0 1 0 9,12 Z M 4,4 L 6,4 L 6,20 L 4,20 Z M 18,4 L 20,4 L 20,20 L 18,20 Z");
        }
    }
}
