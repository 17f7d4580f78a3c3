namespace lantetra.uc.button
{
    class ButtonOpenLogfile : ButtonExeliqo
    {
        public ButtonOpenLogfile()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_OpenLogfile;

            // A page with a folded corner and text lines.
            addPath("F1 M 4,1 L 15,1 L 20,6 L 20,23 L 4,23 Z M 6,3 L 6,21 L 18,21 L 18,8 L 13,8 L 13,3 Z M 8,11 L 16,11 L 16,12 L 8,12 Z M 8,14 L 16,14 L 16,15 L 8,15 Z M 8,17 L 16,17 L 16,18 L 8,18 Z");
        }
    }
}
