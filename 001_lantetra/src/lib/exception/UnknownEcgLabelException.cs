/*
 * Thrown by OrderPdf.print when the label factory yields no label for the type id.
 */
using System;

namespace lantetra.lib.exception
{
  class UnknownEcgLabelException : Exception
  {
    public UnknownEcgLabelException()
      : base()
    { 
    }
  }
}
