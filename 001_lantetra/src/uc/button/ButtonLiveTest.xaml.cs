/*
 * Defines a footer button with a localized label and two path icons. Its init shifts the icon and
 * label, then runs HelperButtonFooter.init, which sets the black backgrounds before calling
 * ButtonExeliqo.init.
 */
using System.Windows;
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonLiveTest.xaml
    /// </summary>
    internal class ButtonLiveTest : HelperButtonFooter {

        #region Construction and Initialization
        public ButtonLiveTest() {
            // HelperButtonFooter's constructor runs first and clears the label; this assignment
            // then replaces the empty text with the resource value.
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_LiveTest;
            addPath("F1 M 57.150,2190.104 L 54.516,2192.389 L 62.028,2201.057 L 70.551,2181.000 L 67.342,2179.637 L 61.004,2194.549 L 57.150,2190.104 Z");
            addPath("F1 M 69.953,2185.443 L 68.651,2188.523 C 70.036,2190.141 70.878,2192.238 70.878,2194.531 C 70.878,2199.635 66.725,2203.787 61.620,2203.787 C 56.514,2203.787 52.363,2199.635 52.363,2194.531 C 52.363,2189.424 56.514,2185.275 61.620,2185.275 C 62.266,2185.275 62.896,2185.342 63.504,2185.469 L 64.692,2182.590 C 63.709,2182.338 62.684,2182.191 61.620,2182.191 C 54.805,2182.191 49.278,2187.711 49.278,2194.531 C 49.278,2201.348 54.805,2206.871 61.620,2206.871 C 68.443,2206.871 73.963,2201.348 73.963,2194.531 C 73.963,2190.928 72.413,2187.697 69.953,2185.443 Z");
        }

        protected override void init() {
            _viewport = new Rect(-0.15, 0, 1, 1);
            // The 100-unit left margin is paired here with a viewport offset of -0.15, where
            // ButtonDali360 and ButtonTestEcg use 120 units with -0.2.
            TextBlock_ButtonName.Margin = new Thickness(100, 0, 0, 0);
            base.init();
        }
        #endregion
    }
}
