using lantetra.lib.db.service;
using lantetra.lib.enums;
using lantetra.lib.devicedata;
using HardwareInfo.cs.lib.hardware;
using HardwareInfo.cs.lib.register.module;
using HardwareInfo.cs.lib.register.controllgear;
using HardwareInfo.cs.lib.register.bus_participant;


namespace lantetra.lib.def
{
    public static class GuiDef
    {
        /// <summary>
        /// 255 is the highest byte value, which keeps it apart from ordinary bank numbers.
        /// </summary>
        public const byte
            DUMMY_SETTING_MEMORY_BANK_NUMBER = 255;
    }
}
