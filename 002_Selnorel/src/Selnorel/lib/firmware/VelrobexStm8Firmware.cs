/*
 * Adds no behaviour of its own; all handling comes from Firmware.
 */
namespace Selnorel.lib.firmware
{
    class VelrobexStm8Firmware : Firmware
    {
        public VelrobexStm8Firmware(byte[] pImageData) : base(pImageData)
        {
        }
    }
}
