namespace Selnorel.lib.interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implementations may change the caller's buffer, so it is passed by ref.
    /// </summary>
    public interface ILowLevelInterfaceProtocol
    {
        /// <summary>
        /// Parses the data buffer and validates the protocol.
        /// If one frame has been found, the buffer is cleaned up to that point, where the frame start.
        /// </summary>
        /// <param name="pBuffer">input data buffer, from where the operation is performed.</param>
        /// <returns>byte[] frame or null, if no frame could be found.</returns>
        byte[] parse(ref List<Byte> pBuffer);
    }
}
