using _exeliqo.lib.core;

namespace Selnorel.lib.interfaces {
    /// <summary>
    /// This interface (event) has to be implemented by all potential consumers of the ExecuteCommandEventHandler.
    /// </summary>
    public delegate void ExecuteCommandEventHandler(Exeliqo.EExeliqoCommands pCmd, byte[] pPayload, ICommandExecutedEventHandler pEventHandler);

    /// <summary>
    /// This interface (event) has to be implemented by all consumers of the ExecuteCommandEventHandler.
    /// It allows the event handler to anounce, when the command has been successfully executed.
    /// </summary>
    public interface ICommandExecutedEventHandler {
        /// <summary>
        /// This method has to be implemented by all consumers of the ExecuteCommandEventHandler.
        /// </summary>
        /// <param name="pCmd">the command executed</param>
        /// <param name="pAnswer">answer payload</param>
        void commandExecutedEvent(Exeliqo.EExeliqoCommands pCmd, byte[] pAnswer);
    }
}
