/*
 * Holds GUI constants; 255 is the largest byte value.
 */
using lantetra.lib.enums;


namespace lantetra.lib.def
{
    public static class GuiDef
    {
        public const byte
            DUMMY_SETTING_MEMORY_BANK_NUMBER = 255;
    }
}
