/*
 * Keeps the attached servers in attach order and calls run or assignLogger on each; assignLogger
 * reaches only servers attached before it is called.
 */
using System.Collections.Generic;
using Selnorel.lib.interfaces;
using Selnorel.lib.logger;

namespace Selnorel.lib.server_manager
{
    class ServerManager
    {
        public void attachServer(IExeliqoServer pServer)
        {
            _servers.Add(pServer);
        }

        public void runServers()
        {
            foreach (var srv in _servers)
            {
                srv.run();
            }
        }

        public void assignLogger(Logger pLogger)
        {
            foreach (var srv in _servers)
            {
                srv.assignLogger(pLogger);
            }
        }

        private List<IExeliqoServer> _servers = new List<IExeliqoServer>();
    }
}
