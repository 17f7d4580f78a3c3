/*
 * Defines a button with a fixed label and one path icon, taking everything else from
 * ButtonExeliqo.
 */
namespace lantetra.uc.button {
    /// <summary>
    /// ButtonScanDali.xaml 的互動邏輯
    /// </summary>
    internal class ButtonScanDali : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonScanDali() {
            // A literal label, not a resource lookup, so it does not change with the resource
            // culture.
            TextBlock_ButtonName.Text = "Scan";
            // The string holds six figures: four blocks 4 units high, a 30 by 24 rectangle from
            // 19.041 to 49.041 and 1090.365 to 1114.365, and an outline one unit larger on each
            // side whose corners use C segments.
            addPath("F1 M 43.146,1107.365 L 35.041,1107.365 L 35.041,1103.365 L 43.146,1103.365 L 43.146,1107.365 Z M 43.146,1101.365 L 35.041,1101.365 L 35.041,1097.365 L 43.146,1097.365 L 43.146,1101.365 Z M 33.041,1107.365 L 24.908,1107.365 L 24.908,1103.365 L 33.041,1103.365 L 33.041,1107.365 Z M 33.041,1101.365 L 24.908,1101.365 L 24.908,1097.365 L 33.041,1097.365 L 33.041,1101.365 Z M 49.041,1090.365 L 19.041,1090.365 L 19.041,1114.365 L 49.041,1114.365 L 49.041,1090.365 Z M 49.041,1115.365 L 19.041,1115.365 C 18.488,1115.365 18.041,1114.918 18.041,1114.365 L 18.041,1090.365 C 18.041,1089.812 18.488,1089.365 19.041,1089.365 L 49.041,1089.365 C 49.594,1089.365 50.041,1089.812 50.041,1090.365 L 50.041,1114.365 C 50.041,1114.918 49.594,1115.365 49.041,1115.365 Z");
        }
        #endregion
    }
}
