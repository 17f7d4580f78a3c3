namespace lantetra.uc.button
{
    class ButtonHome : HelperButtonFooter
    {
        public ButtonHome()
        {
            TextBlock_ButtonName.Text = string.Empty;

            // House: roof and walls with a door.
            addPath("F1 M 12,2 L 23,12 L 20,12 L 20,22 L 14,22 L 14,15 L 10,15 L 10,22 L 4,22 L 4,12 L 1,12 Z");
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
