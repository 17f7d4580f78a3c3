using lantetra.lib;

namespace lantetra.lib
{
    /// <summary>
    /// Klasse zu Auflistung gefundener LightPoints im ScanDeviceResultListBox im Umfang der Spalten: ECG Name - GTIN - Dali address
    /// </summary>
    public class ScanDeviceResultListBoxHeadlineItem : ScanDeviceResultListBoxItem
    {
        #region XAML Declaration Overrides
        /// <summary>
        /// declariert Borderfarbe
        /// </summary>
        public override System.Windows.Media.SolidColorBrush BorderColor
        {

            get
            {
                // Header row values are fixed; setters do nothing so bound writes have no effect.
                return System.Windows.Media.Brushes.White;
            }
            set
            {

            }
        }

        /// <summary>
        /// deklariert das Button-Objekt (hier: sichtbar)
        /// </summary>
        public override System.Windows.Visibility ButtonInvisibility
        {
            get
            {
                return System.Windows.Visibility.Visible;
            }
            set
            {

            }
        }

        /// <summary>
        /// deklariert Borderdicke
        /// </summary>
        public override System.Windows.Thickness BorderWidth
        {
            get
            {
                // Only a bottom border of 1 separates the header from the device rows.
                return new System.Windows.Thickness(0, 0, 0, 1);
            }
            set
            {

            }
        }

        /// <summary>
        /// deklariert Haekchen
        /// </summary>
        public override bool Checked
        {
            get
            {
                // The header is never shown as checked.
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// setzt Ecg-Namen
        /// </summary>
        public override string EcgName
        {
            get
            {
                // Column titles are returned as fixed text instead of device data.
                return "ECG Name";
            }
        }

        /// <summary>
        /// setzt GTIN Nummer
        /// </summary>
        public override string GtinToString
        {
            get
            {
                return "GTIN";
            }
        }

        /// <summary>
        /// setzt Dali Addresse
        /// </summary>
        public override string DaliAddressToString
        {
            get
            {
                return "DALI address";
            }
        }

        /// <summary>
        /// Heading text for the firmware column.
        /// </summary>
        public override string Firmware
        {
            get
            {
                return "Firmware";
            }
        }
        #endregion
    }
}
