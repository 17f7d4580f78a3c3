/*
 * Defines a pop-up button on HelperButtonPopUp whose constructor sets a localized label and adds
 * nine path geometries that together form the icon. There is no init override, so all further
 * setup comes from the base classes.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Klasse einer Interaktionslogik für ButtonExportDataMatrixCode.xaml
    /// </summary>
    internal class ButtonExportDataMatrixCode : HelperButtonPopUp {

        #region Construction and Initialization
        public ButtonExportDataMatrixCode() {
            // The label comes from the resource class and is read once, at construction.
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_ExportDataMatrixCode;
            // Each of the nine strings uses the F1 fill rule with only M, L and Z commands, so
            // every part is a straight-edged polygon.
            addPath("F1 M 23.129,2573.477 L 23.129,2571.477 L 25.129,2571.477 L 25.129,2569.477 L 21.129,2569.477 L 21.129,2573.477 L 23.129,2573.477 Z");
            addPath("F1 M 23.222,2574.307 L 24.910,2574.307 L 24.910,2572.619 L 23.222,2572.619 L 23.222,2574.307 Z");
            addPath("F1 M 10.129,2585.477 L 10.129,2587.477 L 14.129,2587.477 L 14.129,2585.477 L 10.129,2585.477 Z");
            addPath("F1 M 10.129,2585.477 L 10.129,2582.477 L 9.129,2582.477 L 9.129,2585.477 L 10.129,2585.477 Z");
            addPath("F1 M 21.129,2574.477 L 21.129,2573.477 L 18.129,2573.477 L 18.129,2574.477 L 21.129,2574.477 Z");
            addPath("F1 M 7.191,2586.963 L 8.879,2586.963 L 8.879,2585.275 L 7.191,2585.275 L 7.191,2586.963 Z");
            // This is the longest geometry. After its stepped first figure closes, a second figure
            // starting at 2.129,2565.477 spans 27 units across (2.129 to 29.129) and 26 units down
            // (2565.477 to 2591.477), surrounding the first.
            addPath("F1 M 28.129,2573.477 L 26.129,2573.477 L 26.129,2574.307 L 26.129,2578.477 L 23.129,2578.477 L 23.129,2579.477 L 21.129,2579.477 L 21.129,2581.477 L 20.129,2581.477 L 20.129,2587.477 L 14.129,2587.477 L 14.129,2590.477 L 10.129,2590.477 L 10.129,2587.477 L 9.129,2587.477 L 9.129,2589.477 L 7.129,2589.477 L 7.129,2590.477 L 4.129,2590.477 L 4.129,2587.477 L 5.129,2587.477 L 5.129,2585.275 L 5.129,2582.477 L 9.129,2582.477 L 9.129,2580.477 L 5.129,2580.477 L 5.129,2577.477 L 9.129,2577.477 L 9.129,2580.477 L 10.129,2580.477 L 10.129,2579.477 L 12.129,2579.477 L 12.129,2574.477 L 10.129,2574.477 L 10.129,2573.477 L 7.129,2573.477 L 7.129,2569.477 L 10.129,2569.477 L 10.129,2573.477 L 12.254,2573.477 L 18.129,2573.477 L 18.129,2569.477 L 21.129,2569.477 L 21.129,2566.477 L 25.129,2566.477 L 25.129,2569.477 L 28.129,2569.477 L 28.129,2573.477 Z M 2.129,2565.477 L 2.129,2591.477 L 29.129,2591.477 L 29.129,2565.477 L 2.129,2565.477 Z");
            addPath("F1 M 18.129,2579.477 L 12.129,2579.477 L 12.129,2580.477 L 10.129,2580.477 L 10.129,2581.477 L 12.129,2581.477 L 12.129,2580.477 L 14.129,2580.477 L 14.129,2581.477 L 20.129,2581.477 L 20.129,2579.477 L 18.129,2579.477 Z");
            // The last two paths are added as separate geometries rather than as extra figures in
            // the large path, so each is filled on its own under the F1 rule.
            addPath("F1 M 21.129,2574.477 L 21.129,2577.477 L 20.129,2577.477 L 20.129,2579.477 L 21.129,2579.477 L 21.129,2578.477 L 23.129,2578.477 L 23.129,2574.477 L 21.129,2574.477 Z");
        }
        #endregion
    }
}
