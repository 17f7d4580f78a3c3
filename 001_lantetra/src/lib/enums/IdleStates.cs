/*
 * Two states; NO_IDLE is zero and so the default value.
 */
namespace lantetra.lib.enums
{
    enum IdleStates
    {
        NO_IDLE = 0,
        IDLE
    }
}
