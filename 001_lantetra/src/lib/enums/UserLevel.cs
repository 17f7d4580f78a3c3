/*
 * User levels are numbered 1 to 3; zero, the default, is UNDEFINED.
 */
namespace lantetra.lib.enums
{
    public enum UserLevel
    {
        UNDEFINED = 0,
        ADMIN,
        ENGINEERING,
        PRODUCTION
    }
}
