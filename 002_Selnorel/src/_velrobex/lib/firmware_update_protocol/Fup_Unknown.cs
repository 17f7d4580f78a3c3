/*
 * Fallback Fup for devices whose update protocol is unknown. executeUpdate leaves the device list
 * unchanged and only logs a red error through the inherited _logger.
 */
using _velrobex.lib.device;
using System;
using System.Collections.Generic;

namespace _velrobex.lib.firmware_update_protocol
{
    class Fup_Unknown : Fup
    {
        public Fup_Unknown(byte[] pGtin)
            :base(pGtin)
        {
        }

        protected override void executeUpdate(ref List<Device> pDevices)
        {
            _logger.log(@"
                The firmware update protocol for the chosen controller 
                and device is unknown! No firmware update possible!
            ", ConsoleColor.Red, true);
        }
    }
}
