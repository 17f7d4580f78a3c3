/*
 * Entry point that builds one command core and exposes it through servers. It attaches
 * NUM_PIPE_SERVERS pipe servers with a muted logger and one console server that logs to the
 * console. Each server hands incoming commands to the core's sendCommandIgnoreAnswer. Then the
 * server manager runs all of them.
 */
using Selnorel.lib.interfaces;
using Selnorel.lib.protocol;
using Selnorel.lib.logger;
using Selnorel.lib.server;
using Selnorel.lib.server_manager;

namespace _exeliqo
{
    class Program
    {
        private static _exeliqo.lib.core.ExeliqoCore _exeliqo = null;
        private static ServerManager _serverManager = new ServerManager();
        private const byte NUM_PIPE_SERVERS = 1;
        static void Main(string[] args)
        {
            // The core must exist before setupServers, because each server is bound to its
            // sendCommandIgnoreAnswer method, and a delegate cannot be created on a null instance.
            _exeliqo = new lib.core.ExeliqoCore();

            setupServers();
            runServers();
        }

        static void runServers()
        {
            _serverManager.runServers();
        }

        static void setupServers()
        {
            setupPipeServers();
            setupConsoleServer();
        }

        static void setupPipeServers()
        {
            IExeliqoServer pipe_server = null;

            for (uint i = 0; i < NUM_PIPE_SERVERS; i++)
            {
                  pipe_server = new PipeServer(new Eip(), 1);

                pipe_server.assignLogger(new MuteLogger());
                  pipe_server.assignExecuteCommandEventHandler(_exeliqo.sendCommandIgnoreAnswer );

                  _serverManager.attachServer(pipe_server);
            }
        }

        static void setupConsoleServer()
        {
            IExeliqoServer console_server = null;


         console_server = new ConsoleServer(new ConsoleIP());
         console_server.assignLogger(new ConsoleLogger());
         console_server.assignExecuteCommandEventHandler(_exeliqo.sendCommandIgnoreAnswer);

                _serverManager.attachServer(console_server);
        }
    }
}
