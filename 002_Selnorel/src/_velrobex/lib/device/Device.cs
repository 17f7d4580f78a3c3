/*
 * Holds a device's changeable one-byte address and its GTIN. The constructor stores the given
 * array itself, replacing the six-byte default.
 */
namespace _velrobex.lib.device
{
    public class Device
    {
        private byte _address = 0x00;
        private byte[] _gtin = new byte[6];

        public Device(byte pAddress, byte[] pGtin)
        {
            _address = pAddress;
            _gtin = pGtin;
        }

        public byte Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public byte[] Gtin
        {
            get { return _gtin; }
        }
    }
}
