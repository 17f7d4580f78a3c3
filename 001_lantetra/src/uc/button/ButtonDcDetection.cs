namespace lantetra.uc.button
{
    class ButtonDcDetection : ButtonExeliqo
    {
        public ButtonDcDetection()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_DcDetection;

            // The DC symbol: a full line over a dashed line.
            addPath("F1 M 2,8 L 22,8 L 22,10 L 2,10 Z M 2,14 L 6,14 L 6,16 L 2,16 Z M 9,14 L 15,14 L 15,16 L 9,16 Z M 18,14 L 22,14 L 22,16 L 18,16 Z");
        }
    }
}
