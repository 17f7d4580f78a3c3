/*
 * Wraps a firmware image byte array and pulls parts out of it: a six-byte GTIN from fixed offsets
 * that subclasses may move, the image cut to getImageLength(), and the data packed into 32-bit
 * words in either byte order. WelveraWizFirmware shortens the length to the last word below offset
 * 0x1BBFC that is not all 0xFF. It can also split off the bytes after offset 112640 as a separate
 * Firmware. The constructor stores the caller's array itself, so writeByte changes that same
 * array.
 */
using System;
using _velrobex.lib.utilities;

namespace Selnorel.lib.firmware
{
    class WelveraWizFirmware : Firmware
    {
        public WelveraWizFirmware(byte[] pImageData) : base(pImageData)
        {
        }

        /// <summary>
        /// Returns a Firmware over the bytes from offset 112640 to the end. With 112640 bytes or
        /// fewer, the returned Firmware wraps null.
        /// </summary>
        public Firmware getForeignFirmware()
        {
            byte[] tmp = null;

            if (_imageData.Length > 112640)
            {
                var newLength = _imageData.Length - 112640;
                tmp = Utilities.SubArray(_imageData, 112640, newLength);
            }

            return new Firmware(tmp);
        }

        public override int getImageLength()
        {
            // algorithm:
            // Loop word-wise in reverse order towards the beginning. Check whether there is a word (0xFFFFFFFF) at
            // the end. Continue until there is no word. Return the length of the image.

            var fimageData = _imageData;
            int i = 0;

            var fcontinue = true;

            // The loop has already stepped back 4 when it exits, hence the +4 below. Example: if
            // bytes 0x100–0x103 are 0x12 0xFF 0xFF 0xFF and everything above them is 0xFF, the
            // check fails at i = 0x104, i becomes 0x100, and 0x104 is returned. The image must
            // hold at least 0x1BBFC bytes.
            for (i = 0x1BBFC; i > 0 && fcontinue; i = i - 0x04)
            {
                fcontinue = (fimageData[i - 0x04] == 0xFF
                             && fimageData[i - 0x01] == 0xFF
                             && fimageData[i - 0x02] == 0xFF
                             && fimageData[i - 0x03] == 0xFF);
            }

            return i + 0x04;
        }
    }

    class Firmware
    {
        protected const uint IMAGE_LENGTH = 110;

        protected byte[] _imageData = null;

        public Firmware(byte[] pImageData)
        {
            _imageData = pImageData;
        }

        /// <summary>
        /// Positions at or past the end are ignored, so the image never grows.
        /// </summary>
        public void writeByte(int pPos, byte pByte)
        {
            if (pPos >= _imageData.Length)
            {
                return;
            }

            _imageData[pPos] = pByte;
        }
        /// <summary>
        /// Copies only the first getImageLength() bytes, so a subclass that overrides the length,
        /// such as WelveraWizFirmware, gets its shortened image here.
        /// </summary>
        public virtual byte[] getImageData()
        {
            int tmpLength = getImageLength();

            byte[] imageData = new byte[tmpLength];
            Array.Copy(_imageData, 0, imageData, 0, tmpLength);

            return imageData;
        }

        /// <summary>
        /// The six GTIN offsets are virtual so that a subclass with another layout can move them.
        /// The base layout reads 0x22 through 0x27 in order.
        /// </summary>
        protected virtual byte gtinByte0Pos
        {
            get
            {
                return 0x22;
            }
        }

        protected virtual byte gtinByte1Pos
        {
            get
            {
                return 0x23;
            }
        }

        protected virtual byte gtinByte2Pos
        {
            get
            {
                return 0x24;
            }
        }

        protected virtual byte gtinByte3Pos
        {
            get
            {
                return 0x25;
            }
        }

        protected virtual byte gtinByte4Pos
        {
            get
            {
                return 0x26;
            }
        }

        protected virtual byte gtinByte5Pos
        {
            get
            {
                return 0x27;
            }
        }

        /// <summary>
        /// Yields 0x00 when no image is held.
        /// </summary>
        byte getGtinByteFromImage(byte pPos)
        {
            byte tmpByte = 0x00;

            if (_imageData != null && _imageData.Length+1 >= pPos)
            {
                tmpByte = _imageData[pPos];
            }
            else
            {
                // nothing
            }

            return tmpByte;
        }

        /// <summary>
        /// gtin[0] comes from gtinByte0Pos and so on up to gtin[5] from gtinByte5Pos.
        /// </summary>
        public virtual byte[] getGtin()
        {
            var gtin = new byte[6];

            gtin[0] = this.getGtinByteFromImage(gtinByte0Pos);
            gtin[1] = this.getGtinByteFromImage(gtinByte1Pos);
            gtin[2] = this.getGtinByteFromImage(gtinByte2Pos);
            gtin[3] = this.getGtinByteFromImage(gtinByte3Pos);
            gtin[4] = this.getGtinByteFromImage(gtinByte4Pos);
            gtin[5] = this.getGtinByteFromImage(gtinByte5Pos);

            return gtin;
        }

        public virtual int getImageLength()
        {
            return _imageData.Length;
        }

        public virtual uint getUpdateImageSectionSize()
        {
            return 0x1B800; // 110 kB
        }

        protected uint[] getImageDataInLittleEndian()
        {
            // Check for 4 byte alignement.
            if ((_imageData.Length % 4) != 0)
            {
                // A length that is not a multiple of 4 throws before any word is built, so there
                // is no partial last word.
                throw new Exception("The number of bytes must be dividable by 4 without rest.");
            }
            
            int length = _imageData.Length / 4;
            var data = new uint[length];

            for (var i = 0; i < _imageData.Length; i += 4)
            {
                var b1 = _imageData[i];
                var b2 = _imageData[i + 1];
                var b3 = _imageData[i + 2];
                var b4 = _imageData[i + 3];

                // The first byte of each group is lowest: 0x01 0x02 0x03 0x04 becomes 0x04030201.
                data[i / 4] = ((uint)b4 << 24) | ((uint)b3 << 16) | ((uint)b2 << 8) | ((uint)b1);
            }

            return data;
        }

        protected uint[] getImageDataInBigEndian()
        {
            // Check for 4 byte alignement.
            if ((_imageData.Length % 4) != 0)
            {
                throw new Exception("The number of bytes must be dividable by 4 without rest.");
            }

            int length = _imageData.Length / 4;
            var data = new uint[length];

            for (var i = 0; i < _imageData.Length; i += 4)
            {
                var b1 = _imageData[i];
                var b2 = _imageData[i + 1];
                var b3 = _imageData[i + 2];
                var b4 = _imageData[i + 3];

                // The first byte of each group is highest: 0x01 0x02 0x03 0x04 becomes 0x01020304.
                data[i / 4] = ((uint)b1 << 24) | ((uint)b2 << 16) | ((uint)b3 << 8) | ((uint)b4);
            }

            return data;
        }
    }
}
