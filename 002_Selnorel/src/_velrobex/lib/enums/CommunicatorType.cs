/*
 * Communicator kinds; SERIAL and FILE_STREAM take the values 2 and 3 implicitly.
 */
namespace _velrobex.lib.enums
{
    public enum CommunicatorType
    {
        NONE = 0,
        SERIAL_AUTO = 1,
        SERIAL,
        FILE_STREAM
    }
}
