/*
 * Exposes the Win32 AllocConsole and FreeConsole calls so a GUI process can open or release a
 * console window.
 */
using System.Runtime.InteropServices;

namespace lantetra.lib.console_helper
{
    /************************************************************************
    ** Hilfsmittel für die Konsole
    ************************************************************************/
    public class ConsoleHelper
    {
        /// <summary>
        /// Returns false if the process already has a console.
        /// </summary>
        [DllImport( "kernel32.dll" )]
        public static extern bool AllocConsole( );

        [DllImport( "kernel32.dll" )]
        public static extern bool FreeConsole( );
    }
}
