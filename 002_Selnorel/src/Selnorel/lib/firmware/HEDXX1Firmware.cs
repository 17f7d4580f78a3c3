using System;

namespace Selnorel.lib.firmware
{
    class HEDXX1Firmware : Firmware
    {
        public HEDXX1Firmware(byte[] pImageData) : base(pImageData)
        {
            // Skip the first 2048 bytes and keep the following 14 kB.
            var tmp = new byte[3584 * 4];
            // The image must hold at least 2048 + 14336 bytes, or Array.Copy throws.
            Array.Copy(_imageData,2048, tmp, 0, tmp.Length);
            _imageData = tmp;
        }
    }
}
