/*
 * Uses the base update sequence, constants and frame layout unchanged, and only supplies the image
 * as a VelrobexStm8Firmware built from the given bytes.
 */
using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.utilities;
using _velrobex.lib.enums;
using _velrobex.lib.protocol;
using Selnorel.lib.firmware;

namespace _velrobex.lib.firmware_update_protocol
{
        class Fup_VelrobexStm8DaliSlave : Fup
    {
        public Fup_VelrobexStm8DaliSlave(byte[] pGtin, byte[] pImageData)
            : base(pGtin)
        {
            _firmware = new VelrobexStm8Firmware(pImageData);
        }

    }
}
