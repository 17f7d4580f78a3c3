/*
 * Prepares process-wide settings before the first window opens. It raises the process priority and
 * seeds AppRegistry with every CLI option's default. It then overrides those defaults from the
 * command-line arguments and stores the data, save, database and monitoring paths. The defaults
 * must be written before the arguments are parsed, or the parsed values would be overwritten. The
 * -nodesktop argument switches the startup window to Cli.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using _exeliqo.lib.core;
using lantetra.lib.app_registry;
using lantetra.lib.cli_option;
using lantetra.lib.cli_option_manager;
using SQLite.Net;
using SQLite.Net.Platform.Generic;

namespace selnorel_gui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Startup swaps to this window only when -nodesktop is given; otherwise the StartupUri
        /// from App.xaml stays in force. The leading '/' resolves it from the application root, not
        /// from the folder of App.xaml, whose loading sets the base for relative startup URIs.
        /// </summary>
        private const string CLI_XAML_FILE = "/Cli.xaml";

        protected override void OnStartup(StartupEventArgs e)
        {
            Process process = Process.GetCurrentProcess();
            // The High priority applies to the whole process, whether it runs the GUI or the CLI
            // window.
            process.PriorityClass = ProcessPriorityClass.High;

            AppRegistry.setValue("StartupEventArgs", e);

            // Defaults go in first so that evaluateStartupEventArgs can overwrite only the options
            // actually given.
            initAppRegistry();
            evaluateStartupEventArgs(e);

            // PATH Stuff
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BAG\\Exeliqo\\";
            // The database files live under the root of the system drive rather than the user
            // profile; with the system directory on C: the database path becomes
            // C:\exeliqo\exeliqo.db.
            string root = Path.GetPathRoot(Environment.SystemDirectory);

            AppRegistry.setValue("PathApplicationData", path);
            AppRegistry.setValue("PathSave", path + "projects\\");
            AppRegistry.setValue("PathDatabase", root + @"exeliqo\exeliqo.db");
            AppRegistry.setValue("PathDatabaseUsers", root + @"exeliqo\exeliqo_user.db");
            AppRegistry.setValue("PathMonitoring", path + "monitoring\\");

            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // exists; the database folder is not created here.
            Directory.CreateDirectory(AppRegistry.getValue("PathSave") as string);
            Directory.CreateDirectory(AppRegistry.getValue("PathMonitoring") as string);

            base.OnStartup(e);

        }

        /// <summary>
        /// Options that take a value consume the next argument by advancing i, and if none is left
        /// the default stays in place. Unknown arguments fall through the switch, and a repeated
        /// option keeps its last value. For example, "-port COM3 -printnum 2" stores "COM3" and the
        /// string "2".
        /// </summary>
        private void evaluateStartupEventArgs(StartupEventArgs e)
        {

            int argsLength = e.Args.Length;

            for (int i = 0; i < argsLength; i++)
            {
                switch (e.Args[i])
                {
                    case "-nodesktop":
                        AppRegistry.setValue("nodesktop", true);
                        StartupUri = new Uri(CLI_XAML_FILE, UriKind.Relative);
                        break;
                    case "-projectfile":
                        i++;
                        if (i < argsLength)
                        {
                            AppRegistry.setValue("projectfile", e.Args[i]);
                        }
                        else
                        {
                        }
                        break;
                    case "-printnum":
                        i++;
                        if (i < argsLength)
                        {
                            AppRegistry.setValue("printnum", e.Args[i]);
                        }
                        else
                        {
                        }
                        break;
                    case "-help":
                        AppRegistry.setValue("help", true);
                        break;
                    case "-factory":
                        AppRegistry.setValue("factory", true);
                        break;
                    case "-portlist":
                        AppRegistry.setValue("portlist", true);
                        break;
                    case "-port":
                        i++;
                        if (i < argsLength)
                        {
                            string port = e.Args[i];
                            AppRegistry.setValue("port", port);
                        }
                        else
                        {
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Writes one registry entry per option under its Name, so later lookups find the default
        /// whenever that argument is absent.
        /// </summary>
        private void initAppRegistry()
        {
            List<CliOption> options = CliOptionManager.Options;
            foreach (CliOption option in options)
            {
                AppRegistry.setValue(option.Name, option.DefaultValue);
            }
        }
    }
}
