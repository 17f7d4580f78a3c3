/*
 * Contract for types that accept a Logger instance through assignLogger.
 */
using Selnorel.lib.logger;

namespace Selnorel.lib.interfaces
{
    interface ILogCapable
    {
        void assignLogger(Logger pLogger);
    }
}
