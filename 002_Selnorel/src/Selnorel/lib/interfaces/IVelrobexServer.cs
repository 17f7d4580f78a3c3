using _velrobex.lib.command;
using Selnorel.lib.logger;

namespace Selnorel.lib.interfaces
{
    /// <summary>
    /// Logging is assigned through ILogCapable before the server is run.
    /// </summary>
    interface IExeliqoServer : ILogCapable
    {
        /// <summary>
        /// Tells the velrobex server to listen to the dedicated
        /// communicator and execute communication according to DALI
        /// spec.
        /// </summary>
        void run();

        /// <summary>
        /// sets an event handler, which is invoked as soon as a command
        /// is successfully decoded from bag level.
        /// </summary>
        void assignExecuteCommandEventHandler(ExecuteCommandEventHandler pExecuteCommandEventHandler);
    }
}
