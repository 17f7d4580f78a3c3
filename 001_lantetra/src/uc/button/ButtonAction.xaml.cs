/*
 * Defines a button that takes its label from the localized resources and builds its icon from four
 * separate path geometries added in the constructor. All colours, layout and click behaviour come
 * from ButtonExeliqo.
 */
using Resources = lantetra.Properties.Resources;

namespace lantetra.uc.button {
    /// <summary>
    /// Logika interakcji dla klasy ButtonAction.xaml
    /// </summary>
    internal class ButtonAction : ButtonExeliqo {

        #region Construction and Initialization
        public ButtonAction() {
            // The label is read from the resource class when the button is constructed, so it
            // reflects the resource culture in effect at that moment.
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Action;
            // The four path strings match those in ButtonScanDevices call for call, so both
            // buttons draw the same icon; they differ in label and in ButtonScanDevices setting
            // opaque black backgrounds.
            addPath("F1 M 39.013,1477.404 C 40.439,1478.016 42.089,1477.358 42.698,1475.930 C 43.314,1474.508 42.653,1472.855 41.231,1472.244 C 39.802,1471.633 38.153,1472.293 37.544,1473.719 C 36.930,1475.145 37.589,1476.793 39.013,1477.404 Z");
            addPath("F1 M 36.830,1489.613 L 40.698,1480.598 C 41.070,1479.729 40.669,1478.725 39.804,1478.352 L 38.094,1477.621 C 37.231,1477.248 36.226,1477.650 35.855,1478.518 L 35.694,1478.887 L 27.876,1480.492 C 26.950,1480.678 26.355,1481.578 26.540,1482.503 C 26.731,1483.427 27.626,1484.026 28.551,1483.840 L 34.054,1482.711 L 31.630,1488.354 C 31.261,1489.220 31.660,1490.223 32.526,1490.596 L 33.769,1491.127 L 39.268,1502.656 C 39.680,1503.508 40.698,1503.866 41.549,1503.457 C 42.398,1503.049 42.756,1502.029 42.349,1501.180 L 36.830,1489.613 Z");
            addPath("F1 M 45.509,1487.881 L 41.406,1481.545 L 39.783,1485.323 L 42.649,1489.748 C 43.163,1490.537 44.231,1490.760 45.013,1490.244 C 45.804,1489.730 46.024,1488.670 45.509,1487.881 Z");
            addPath("F1 M 32.256,1491.387 C 31.669,1491.191 31.231,1490.762 30.991,1490.239 L 27.783,1494.408 L 23.026,1494.654 C 22.087,1494.701 21.359,1495.506 21.407,1496.447 C 21.456,1497.388 22.259,1498.114 23.201,1498.066 L 29.574,1497.719 L 33.704,1492.308 L 33.384,1491.760 L 32.256,1491.387 Z");
        }
        #endregion
    }
}
