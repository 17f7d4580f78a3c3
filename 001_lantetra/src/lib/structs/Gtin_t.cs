/*
 * Holds a six-byte GTIN in separate fields, each with its own getter and setter, plus a Gtin
 * property that reads all six bytes in order from Gtin0 to Gtin5.
 */
namespace lantetra.lib.structs
{
    /// <summary>
    /// Structure for a GTIN
    /// </summary>
    struct Gtin_t
    {
        /// <summary>
        /// The GTIN of the device
        /// </summary>
        private byte _gtin0;
        private byte _gtin1;
        private byte _gtin2;
        private byte _gtin3;
        private byte _gtin4;
        private byte _gtin5;

        /// <summary>
        /// Getter and setter of GTIN
        /// </summary>
        public byte Gtin0
        {
            get
            {
                return _gtin0;
            }
            set
            {
                _gtin0 = value;
            }
        }
        public byte Gtin1
        {
            get
            {
                return _gtin1;
            }
            set
            {
                _gtin1 = value;
            }
        }
        public byte Gtin2
        {
            get
            {
                return _gtin2;
            }
            set
            {
                _gtin2 = value;
            }
        }
        public byte Gtin3
        {
            get
            {
                return _gtin3;
            }
            set
            {
                _gtin3 = value;
            }
        }
        public byte Gtin4
        {
            get
            {
                return _gtin4;
            }
            set
            {
                _gtin4 = value;
            }
        }
        public byte Gtin5
        {
            get
            {
                return _gtin5;
            }
            set
            {
                _gtin5 = value;
            }
        }

        /// <summary>
        /// Read-only: whole-array assignment is not offered, so bytes are changed one at a time
        /// through Gtin0 to Gtin5.
        /// </summary>
        public byte[] Gtin
        {
            get
            {
                // A new array is built on every read, so changing the returned array leaves the
                // struct unchanged.
                byte[] temp = { _gtin0, _gtin1, _gtin2, _gtin3, _gtin4, _gtin5 };
                return temp;
            }
        }
    }
}
