using iTextSharp.text;
using QRCoder;
using System.Drawing;
using Image = iTextSharp.text.Image;

namespace lantetra.lib._2dcode
{
    class QrCode : _2Dcode
    {
        public override Image generate( string pData )
        {
            QRCodeGenerator qrGenerator = new QRCodeGenerator( );

            // Error correction level M is used; longer data gives a denser symbol.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode( pData , QRCodeGenerator.ECCLevel.M );

            PngByteQRCode qrCode = new PngByteQRCode( qrCodeData );
            // 20 pixels per module, so the PNG size grows with the symbol version.
            byte[] qrPng = qrCode.GetGraphic( 20 );

            // The PNG is converted to an iTextSharp image for placing on PDF labels.
            Image imgQR = Image.GetInstance( qrPng );

            return imgQR;
        }
    }
}
