/*
 * Maps a protocol id to an update class: 1 gives Fup_WelveraWizFirmware, 2 gives
 * Fup_VelrobexStm8DaliSlave, 3 gives Fup_HEDXX1, and 0 or any other id gives Fup_Unknown. The
 * classes for ids 1 to 3 are built through the Fup constructor, which starts the key manager
 * thread as soon as the object is created.
 */
using _velrobex.lib.firmware_update_protocol;

namespace _velrobex.lib.firmware_update_protocol_factory
{
    class FirmwareUpdateProtocolFactory
    {
        public FirmwareUpdateProtocolFactory()
        {
        }

        public Fup produceProtocol(byte[] pGtin, uint pProtocolId, byte[] pImageData)
        {
            Fup fwProto = null;


            switch (pProtocolId)
            {
                case 1:
                    {
                        fwProto = new Fup_WelveraWizFirmware(pGtin, pImageData);
                        break;
                    }

                case 2:
                    {
                        fwProto = new Fup_VelrobexStm8DaliSlave(pGtin, pImageData);
                        break;
                    }

                case 3:
                    {
                        fwProto = new Fup_HEDXX1(pGtin, pImageData);
                        break;
                    }


                case 0:
                default:
                    {
                        // Receives no GTIN and no image data.
                        fwProto = new Fup_Unknown(null);

                        break;
                    }

            }

            return fwProto;
        }



    }
}
