namespace lantetra.uc.button
{
    class ButtonDaliMode : ButtonExeliqo
    {
        public ButtonDaliMode()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_DaliMode;

            // Two bus lines joined by a device block.
            addPath("F1 M 2,6 L 22,6 L 22,8 L 2,8 Z M 2,16 L 22,16 L 22,18 L 2,18 Z M 9,9 L 15,9 L 15,15 L 9,15 Z");
        }
    }
}
