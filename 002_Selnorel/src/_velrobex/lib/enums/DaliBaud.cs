/*
 * Baud choices; the implicit values run from BAUD_4800 at 0 to BAUD_500K at 6.
 */
namespace _velrobex.lib.enums
{
    public enum DaliBaud
    {
        BAUD_4800,
        BAUD_2400,
        BAUD_1600,
        BAUD_1200,
        BAUD_600,
        BAUD_AUTO,
        BAUD_500K
    }
}
