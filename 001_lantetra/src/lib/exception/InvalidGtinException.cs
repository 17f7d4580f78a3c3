using System;

namespace lantetra.lib.exception
{
  /// <summary>
  /// This exception gets thrown if the gtin is not valid.
  /// </summary>
  public class InvalidGtinException : Exception
  {
    /// <summary>
    /// CTOR
    /// </summary>
    public InvalidGtinException()
      : base()
    {
    }
  }
}
