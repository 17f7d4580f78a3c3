/*
 * Values are distinct single bits, so they can be combined or masked.
 */
namespace lantetra.lib.enums
{
    public enum DimmingMethod
    {
        PWM = 0b00000010,
        AMPLITUDE = 0b00000100,
        MIXED = 0b00001000 
    }
}
