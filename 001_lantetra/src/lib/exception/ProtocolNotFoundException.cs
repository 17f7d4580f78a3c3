/*
 * Parameterless marker exception; handlers distinguish it by type, not by message.
 */
using System;

namespace lantetra.lib.exception
{
  class ProtocolNotFoundException : Exception
  {
    public ProtocolNotFoundException()
      : base()
    {
    }
  }
}
