/*
 * Pairs a command byte with a payload array in a mutable struct; copies of the struct share the
 * same array, so changing its bytes shows in every copy.
 */
namespace _velrobex.lib.protocol
{
    struct Payload_t
    {
        private byte _commandByte;
        private byte[] _payload;

        public Payload_t(byte pCommandByte, byte[] pPayload)
        {
            _commandByte = pCommandByte;
            _payload = pPayload;
        }

        public byte CommandByte
        {
            get
            {
                return _commandByte;
            }
            set
            {
                _commandByte = value;
            }
        }

        public byte[] Payload
        {
            get
            {
                return _payload;
            }
            set
            {
                _payload = value;
            }
        }
    }
}
