/*
 * Holds the fixed list of command-line options, built once in the static constructor and exposed
 * to other code through Options.
 */
using lantetra.lib.cli_option;
using System.Collections.Generic;

namespace lantetra.lib.cli_option_manager
{
    static class CliOptionManager
    {
        private static List<CliOption> _options;

        static CliOptionManager( )
        {
            _options = new List<CliOption>( );
            // Descriptors start with tabs to align the help text in columns; entries that also
            // carry a parameter name have fewer tabs.
            _options.Add( new CliOption( "help", false, "\t\t\t\tDisplay this help" ) );
            _options.Add( new CliOption( "factory", false, "\t\t\tEnables the factory programming" ) );
            _options.Add( new CliOption( "nodesktop", false, "\t\t\tUse only the console version (CLI)" ) );
            _options.Add( new CliOption( "port", null, "\t\tPort to use", "portname" ) );
            _options.Add( new CliOption( "portlist", false, "\t\t\tList of valid ports" ) );
            _options.Add( new CliOption( "printnum", 0, "\t\tNumber of ECG labels which shall be printed", "number" ) );
            _options.Add( new CliOption( "projectfile", null, "\t\tProject file to upload", "path" ) );
        }

        /// <summary>
        /// Returns the shared list itself, so callers can change the option set for everyone.
        /// </summary>
        public static List<CliOption> Options
        {
            get
            {
                return _options;
            }
        }
    }
}
