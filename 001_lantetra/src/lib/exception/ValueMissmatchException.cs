using System;

namespace lantetra.lib.exception
{
  /// <summary>
  /// This exception gets thrown if a value is different from another.
  /// </summary>
  public class ValueMissmatchException : Exception
  {
    /// <summary>
    /// CTOR
    /// </summary>
    public ValueMissmatchException()
      : base()
    {
    }
  }
}
