namespace lantetra.uc.button
{
    class ButtonWrite : HelperButtonBig
    {
        public ButtonWrite()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Write;

            // An arrow pointing up out of a tray.
            addPath("F1 M 12,2 L 18,9 L 14,9 L 14,17 L 10,17 L 10,9 L 6,9 Z M 2,16 L 4,16 L 4,20 L 20,20 L 20,16 L 22,16 L 22,22 L 2,22 Z");
        }
    }
}
