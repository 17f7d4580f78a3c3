namespace lantetra.uc.button
{
    class ButtonHelp : HelperButtonFooter
    {
        public ButtonHelp()
        {
            TextBlock_ButtonName.Text = string.Empty;

            // Question mark in a ring.
            addPath("F1 M 1,12 A 11,11 0 1 0 23,12 A 11,11 0 1 0 1,12 Z M 3,12 A 9,9 0 1 1 21,12 A 9,9 0 1 1 3,12 Z");

            addPath("F1 M 8,9 C 8,5 16,5 16,9 C 16,12 13,12 13,15 L 11,15 C 11,11 14,11 14,9 C 14,7 10,7 10,9 Z M 11,17 L 13,17 L 13,19 L 11,19 Z");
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
