using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonExportPdf.xaml
    /// </summary>
    internal class ButtonExportPdf : HelperButtonPopUp {

        #region Construction and Initialization
        /// <summary>
        /// Derives from HelperButtonPopUp, not ButtonExeliqo. The pop-up behaviour comes from that
        /// base, with the label and icon added here.
        /// </summary>
        public ButtonExportPdf() {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_ExportPdf;
            // The page icon sits at y about 2052 to 2077. It relies on viewport scaling like the
            // others.
            addPath("F1 M 21.076,2052.343 L 25.643,2056.950 L 21.076,2056.950 L 21.076,2052.343 Z M 22.272,2069.594 L 9.695,2069.594 L 9.695,2070.636 L 22.272,2070.636 L 22.272,2069.594 Z M 9.701,2066.082 L 9.701,2067.191 L 22.258,2067.191 L 22.258,2066.101 L 9.701,2066.082 Z M 22.272,2062.761 L 9.695,2062.761 L 9.695,2063.804 L 22.272,2063.804 L 22.272,2062.761 Z M 22.272,2059.325 L 9.695,2059.325 L 9.695,2060.367 L 22.272,2060.367 L 22.272,2059.325 Z M 17.678,2055.894 L 9.695,2055.894 L 9.695,2056.936 L 17.678,2056.936 L 17.678,2055.894 Z M 9.695,2074.066 L 16.520,2074.066 L 16.520,2072.938 L 9.695,2072.938 L 9.695,2074.066 Z M 6.256,2077.485 L 6.256,2052.429 L 19.924,2052.429 L 19.931,2058.093 L 25.616,2058.122 L 25.616,2077.485 L 6.256,2077.485 Z");
        }
        #endregion
    }
}
