/*
 * Protocol contract: parse incoming bytes, build frames from a command and payload, report parsed
 * frames through the assigned handler.
 */
namespace Selnorel.lib.interfaces
{
    public interface IProtocol
    {
        void parse(byte[] pData);
        byte[] createFrame(byte pCmd, byte[] pPayload);
        void assignFrameReceivedEventHandler(FrameReceivedEventHandler pEventHandler);
    }

    public delegate void FrameReceivedEventHandler(byte cmd, byte[] payload);
}
