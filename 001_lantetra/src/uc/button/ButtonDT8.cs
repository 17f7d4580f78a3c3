namespace lantetra.uc.button
{
    class ButtonDT8 : ButtonExeliqo
    {
        public ButtonDT8()
        {
            TextBlock_ButtonName.Text = "DT8";

            // Colour temperature: a disc split into a warm and a cool half.
            addPath("F1 M 12,2 A 10,10 0 0 0 12,22 Z M 13,2 A 10,10 0 0 1 13,22 L 13,20 A 8,8 0 0 0 13,4 Z");
        }
    }
}
