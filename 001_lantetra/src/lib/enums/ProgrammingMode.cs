/*
 * Programming modes are numbered 1 to 4; zero, the default, is UNDEFINED.
 */
namespace lantetra.lib.enums
{
    public enum ProgrammingMode
    {
        UNDEFINED = 0,
        SINGLE,
        SINGLE_REPEAT,
        INSTALLATION,
        FACTORY
    }
}
