/*
 * Encodes a string as a Data Matrix symbol with iTextSharp's BarcodeDatamatrix and returns it as
 * an iTextSharp image for PDF use.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace lantetra.lib._2dcode
{
    class DataMatrixCode : _2Dcode
    {
        public override Image generate( string pData )
        {
            BarcodeDatamatrix datamatrix = new BarcodeDatamatrix( );
            datamatrix.Generate( pData );
            Image imgDatamatrix = datamatrix.CreateImage( );

            return imgDatamatrix;
        }
    }
}
