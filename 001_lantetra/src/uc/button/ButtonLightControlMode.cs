/*
 * A ButtonExeliqo with a resource-text label and a bulb icon made of three separate figures:
 * glass, then two socket bars.
 */
namespace lantetra.uc.button
{
    class ButtonLightControlMode : ButtonExeliqo
    {
        public ButtonLightControlMode()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_LightControlMode;

            // Light bulb: glass and socket.
            addPath("F1 M 6,9 A 6,6 0 1 1 18,9 C 18,12 15,14 15,16 L 9,16 C 9,14 6,12 6,9 Z M 9,17 L 15,17 L 15,19 L 9,19 Z M 10,20 L 14,20 L 14,22 L 10,22 Z");
        }
    }
}
