/*
 * Contract for any command that turns itself into raw bytes for sending.
 */
namespace Selnorel.lib.interfaces
{
    interface IVelrobexCommand
    {
        byte[] getCommandBytes();
    }
}
