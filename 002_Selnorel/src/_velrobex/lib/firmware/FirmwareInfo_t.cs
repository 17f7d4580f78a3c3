/*
 * Value type bundling a GTIN array, a protocol id and an update file path, all settable. Copies of
 * the struct share the same GTIN array, because only its reference is copied.
 */
namespace _velrobex.lib.firmware
{
    struct FirmwareInfo_t
    {
        private byte[] _gtin;
        private byte _protocolId;
        private string _pathToUpdateFile;

        public FirmwareInfo_t(byte[] pGtin, byte pProtocolId, string pPathToUpdateFile)
        {
            _gtin = pGtin;
            _protocolId = pProtocolId;
            _pathToUpdateFile = pPathToUpdateFile;
        }

        public byte[] GTIN
        {
            get { return _gtin; }
            set { _gtin = value; }
        }

        public byte ProtocolId
        {
            get { return _protocolId; }
            set { _protocolId = value; }
        }

        public string PathToUpdateFile
        {
            get { return _pathToUpdateFile; }
            set { _pathToUpdateFile = value; }
        }
    }
}
