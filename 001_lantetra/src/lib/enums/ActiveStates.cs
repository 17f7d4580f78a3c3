/*
 * Three-state activity flag; UNDEFINED is zero, so it is the default value.
 */
namespace lantetra.lib.enums
{
    public enum ActiveStates
    {
        UNDEFINED = 0,
        INACTIVE,
        ACTIVE
    }
}
