/*
 * DALI editions with the explicit values 0, 4 and 8.
 */
namespace _velrobex.lib.enums {
    public enum DaliEdition {
        INVALID = 0,
        DALI_I = 4,
        DALI_II = 8
    }
}
