namespace lantetra.uc.button
{
    class ButtonMotionSensor : ButtonExeliqo
    {
        public ButtonMotionSensor()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_MotionSensor;

            // A walking figure: head, body and a stepping leg.
            addPath("F1 M 10,3 A 2,2 0 1 0 14,3 A 2,2 0 1 0 10,3 Z M 10,7 L 14,7 L 14,14 L 17,22 L 15,23 L 12,16 L 9,23 L 7,22 L 10,14 Z");
        }
    }
}
