/*
 * Base for loggers: subclasses decide where a message goes, while the base keeps the caller name
 * and builds timestamps and byte dumps.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Selnorel.lib.logger
{
    /// <summary>
    /// Base logger class
    /// </summary>
    public abstract class Logger
    {
        protected string _name = "";
        private DateTime _dt = DateTime.Now;

        public abstract void log(string txt, [CallerLineNumber] int lineNumber = 0, bool drawOnScreen = true);

        /// <summary>
        /// Coloured form used by the firmware update and file buffer code; the colour is not shown.
        /// </summary>
        public void log(string txt, ConsoleColor pColor, bool drawOnScreen = true)
        {
            log(txt, 0, drawOnScreen);
        }

        public void logBytes(byte[] bytes, [CallerLineNumber] int lineNumber = 0)
        {
            string s = "";
            foreach (byte b in bytes)
            {
                // Each byte becomes "0x" plus two upper-case hex digits and a space, so {0x0A,
                // 0xFF} logs as "0x0A 0xFF ".
                s += string.Format("0x{0:X2}", b) + " ";
            }

            this.log(s, lineNumber, true);
        }

        public void setCallerName(string pName)
        {
            this._name = pName;
        }

        protected string getCurrentDateTime()
        {
            _dt = DateTime.Now;
            // Hour, minute and second are not zero-padded but milliseconds are, so 9:05:07.042
            // prints as "9:5:7.042".
            string time = _dt.Hour + ":" + _dt.Minute + ":" + _dt.Second + "." +
                          string.Format("{0:D3}", _dt.Millisecond);
            return time;
        }
    }
}
