/*
 * Prepares a firmware update: the GTIN goes to the base Fup, and the image bytes are wrapped in a
 * Firmware stored in _firmware.
 */
using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.utilities;
using _velrobex.lib.enums;
using _velrobex.lib.protocol;
using Selnorel.lib.firmware;

namespace _velrobex.lib.firmware_update_protocol
{
    class Fup_HEDXX1 : Fup
    {
        public Fup_HEDXX1(byte[] pGtin, byte[] pImageData)
            : base(pGtin)
        {
            _firmware = new Firmware(pImageData);
        }
    }
}
