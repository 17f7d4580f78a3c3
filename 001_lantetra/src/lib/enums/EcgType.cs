/*
 * ECG type letters A to F are numbered 1 to 6; zero means undefined.
 */
namespace lantetra.lib.enums
{
    public enum EcgType
    {
        UNDEFINED = 0,

        A,
        B,
        C,
        D,
        E,
        F
    }
}
