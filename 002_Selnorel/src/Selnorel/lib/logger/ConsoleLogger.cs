/*
 * Writes each message to the console as "[time] [name] text". The timestamp appears only when the
 * third argument is true and the name only when one is set. The line number is ignored.
 */
using System;

namespace Selnorel.lib.logger
{
    /// <summary>
    /// Console Logger.
    /// </summary>
    public class ConsoleLogger : Logger
    {
        public override void log(string pTxt, int lineNumber, bool pShowTimestamp)
        {
            string time = this.getCurrentDateTime();
            string output = String.Empty;

            if (pShowTimestamp)
            {
                output += ("[" + time + "] ");
            }
            
            if (this._name != "")
            {
                output += ("[" + this._name + "] ");
            }

            output += (pTxt);

            Console.WriteLine(output);
        }
    }
}
