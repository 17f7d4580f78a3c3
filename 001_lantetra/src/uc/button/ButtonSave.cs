namespace lantetra.uc.button
{
    class ButtonSave : HelperButtonFooter
    {
        public ButtonSave()
        {
            TextBlock_ButtonName.Text = string.Empty;

            // Floppy disk: body, label window and shutter.
            addPath("F1 M 2,2 L 18,2 L 22,6 L 22,22 L 2,22 Z M 6,4 L 6,9 L 16,9 L 16,4 Z M 6,13 L 6,20 L 18,20 L 18,13 Z");
        }

        /// <summary>
        /// Icon only, so the icon is not shifted to make room for a label.
        /// </summary>
        protected override void init()
        {
            _viewport = new System.Windows.Rect(0, 0, 1, 1);
            base.init();
        }
    }
}
