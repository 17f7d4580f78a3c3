/*
 * Byte order choice; zero, the default value, is UNDEFINED.
 */
namespace lantetra.lib.enums
{
    public enum Endianness
    {
        UNDEFINED = 0,
        BIG_ENDIAN,
        LITTLE_ENDIAN
    }
}
