/*
 * Discards every message, so it gives a logger with no output.
 */
namespace Selnorel.lib.logger
{
    /// <summary>
    /// Mute Logger.
    /// </summary>
    public class MuteLogger : Logger
    {
        public override void log(string txt, int lineNumber, bool pShowTimestamp)
        {
        }
    }
}
