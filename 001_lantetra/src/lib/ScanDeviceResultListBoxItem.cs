/*
 * Holds the display state of one scanned device entry in a list box: a name, GTIN bytes, a DALI
 * address, firmware, and check, light and visibility flags. Several members are virtual with fixed
 * defaults (hidden button, black border, zero border width), so a subclass can change the look. In
 * this base class their setters discard the value. The formatting properties turn raw fields into
 * display strings and give an empty string when the data is missing or out of range. Two brushes
 * are built from the application settings each time an item is created.
 */
using System.Windows;
using System.Windows.Media;

namespace lantetra.lib
{
    public class ScanDeviceResultListBoxItem
    {
        #region fields
        private string                      _ecgName               = string.Empty;
        private byte[]                      _gtin                  = null;
        /// <summary>
        /// -1 is the unassigned default, and DaliAddressToString shows it as an empty string.
        /// </summary>
        private sbyte                       _daliAddress           = -1;
        private string                      _firmware              = string.Empty;
        protected bool                      _isChecked             = false;
        private bool                        _lightOn               = false;
        private Visibility                  _visibility            = Visibility.Hidden;
        private Visibility                  _buttonVisibility      = Visibility.Hidden;
        #endregion

        #region properties
        /// <summary>
        /// One settings reference shared by all items, read by the brush initializers below
        /// whenever an item is constructed.
        /// </summary>
        protected static Properties.Settings _settings             = Properties.Settings.Default;

        /// <summary>
        /// Each item builds its own brush from the four channels of the stored color, so a settings
        /// change affects only items created afterwards.
        /// </summary>
        protected SolidColorBrush           _colorBlack            = new SolidColorBrush( Color.FromArgb( _settings.ColorBlack.A      , _settings.ColorBlack.R     , _settings.ColorBlack.G     , _settings.ColorBlack.B     ) );
        protected SolidColorBrush           _colorOk               = new SolidColorBrush( Color.FromArgb( _settings.ColorOk.A         , _settings.ColorOk.R        , _settings.ColorOk.G        , _settings.ColorOk.B        ) );
        #endregion

        public Visibility ButtonVisibility
        {
            get { return _buttonVisibility; }
            set { _buttonVisibility = value; }
        }

        public virtual Visibility ButtonInvisibility
        {
            get { return Visibility.Hidden; }
            set { /* Do nothing*/ }
        }

        public virtual SolidColorBrush BorderColor // Border color
        {
            get { return Brushes.Black; }
            set { /* Do nothing*/ }
        }

        public bool LightOn
        {
            get
            {
                return _lightOn;
            }
            set
            {
                _lightOn = value;
            }
        }

        /// <summary>
        /// Reads the current value through the property and stores the inverse, so the result is
        /// the same as LightOn = !LightOn.
        /// </summary>
        public void toggleLightOn()
        {
            _lightOn =  !LightOn;
        }

        public virtual Thickness BorderWidth // Border
        {
            get { return new Thickness( 0, 0, 0, 0 ); }
            set { /* Do nothing */ }
        }

       public virtual bool Checked
        {
            get{ return _isChecked; }
            set{ _isChecked = value; }
        }

        public Visibility Visibility
        {
            get{ return _visibility; }
            set{ _visibility = value; }
        }

        public virtual string EcgName
        {
            // A null assigned through the setter is reported as an empty string.
            get{ return _ecgName != null ? _ecgName : string.Empty; }
            set{ _ecgName = value; }
        }

        public byte[] Gtin
        {
            get{ return _gtin; }
            set{ _gtin = value; }
        }

        public virtual string GtinToString
        {
            get
            {
                // Only a 6-byte array is formatted, as six two-digit uppercase hex pairs joined by
                // colons; { 0x01, 0xAB, 0x00, 0x10, 0xFF, 0x02 } gives "01:AB:00:10:FF:02". Null
                // or any other length gives an empty string.
                return _gtin != null && 6 == _gtin.Length ? string.Format( "{0:X2}", _gtin[ 0 ] ) + ":" + string.Format( "{0:X2}", _gtin[ 1 ] ) + ":" + string.Format( "{0:X2}", _gtin[ 2 ] ) + ":" +
                													string.Format( "{0:X2}", _gtin[ 3 ] ) + ":" + string.Format( "{0:X2}", _gtin[ 4 ] ) + ":" + string.Format( "{0:X2}", _gtin[ 5 ] ) :
                    														string.Empty;
            }
        }

        public sbyte DaliAddress
        {
            get{ return _daliAddress; }
            set{ _daliAddress = value; }
        }

        public virtual string DaliAddressToString
        {
            // Only 0 to 63 is shown; the -1 default and any other negative value give an empty
            // string.
            get{ return _daliAddress >= 0 && _daliAddress < 64 ? _daliAddress.ToString() : string.Empty; }
        }

        public virtual string Firmware
        {
            // Only null becomes "unknown". The empty-string default is returned unchanged.
            get{ return null != _firmware ? _firmware : "unknown"; }
            set{ _firmware = value; }
        }

        public string LightOnOff
        {
            // Always the same fixed label; the setter ignores its value.
            get{ return "Light"; }
            set{ /* Do nothing */ }
        }

    }//class ScanDeviceResultListBoxItem
}//namespace lantetra.lib
