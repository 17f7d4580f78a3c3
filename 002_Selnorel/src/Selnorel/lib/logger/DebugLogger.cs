/*
 * Writes every message to debug output with a timestamp and the caller's line number, as "[time]
 * [name] l.N: text", leaving out the name part when empty. The third argument is ignored.
 */
using System.Diagnostics;

namespace Selnorel.lib.logger
{
    /// <summary>
    /// Debug Logger.
    /// </summary>
    public class DebugLogger : Logger
    {
        public override void log(string pTxt, int lineNumber, bool pShowTimestamp)
        {
            string time = this.getCurrentDateTime();

            if (this._name != "")
            {
                Debug.WriteLine("[" + time + "] [" + this._name + "] l." + lineNumber + ": " + pTxt);
            }
            else
            {
                Debug.WriteLine("[" + time + "] l." + lineNumber + ": " + pTxt);
            }
        }
    }
}
