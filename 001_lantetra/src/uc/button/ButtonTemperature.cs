namespace lantetra.uc.button
{
    class ButtonTemperature : ButtonExeliqo
    {
        public ButtonTemperature()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Temperature;

            // Thermometer: a rounded tube ending in a bulb.
            addPath("F1 M 10,3 A 3,3 0 0 1 16,3 L 16,17 A 6,6 0 1 1 10,17 Z M 12,5 L 12,18 A 3,3 0 1 0 14,18 L 14,5 Z");
        }
    }
}
