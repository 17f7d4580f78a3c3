/*
 * Base type whose subclasses turn a string into a 2D code image.
 */
using iTextSharp.text;

namespace lantetra.lib._2dcode
{
    abstract class _2Dcode
    {
        public abstract Image generate( string pData );
    }
}
