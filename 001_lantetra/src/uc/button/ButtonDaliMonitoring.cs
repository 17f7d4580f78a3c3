namespace lantetra.uc.button
{
    class ButtonDaliMonitoring : ButtonExeliqo
    {
        public ButtonDaliMonitoring()
        {
            TextBlock_ButtonName.Text = "Monitoring";

            // A pulse line, as on a monitor.
            addPath("F1 M 1,12 L 7,12 L 9,5 L 13,20 L 16,9 L 17,12 L 23,12 L 23,14 L 16,14 L 16,16 L 13,24 L 9,10 L 8,14 L 1,14 Z");
        }
    }
}
