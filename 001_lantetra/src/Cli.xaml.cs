/*
 * Runs the command-line mode: the window stays hidden and can print the option list and the serial
 * ports. If a project file was given, it then programs a connected ECG from that project, prints
 * labels and exits. Settings come from AppRegistry, which App fills from option defaults and
 * command-line arguments in OnStartup. writeConfiguration drives the work in a fixed order: build
 * the controller over the SQLite database, pick a communicator, load the project, wait for the
 * interface and then the device, and write. Failures become distinct process exit codes, and label
 * printing runs in the finally block after the programming attempt.
 */
using _velrobex.lib.utilities;
using lantetra.lib.app_registry;
using lantetra.lib.console_helper;
using lantetra.lib.controller;
using lantetra.lib.cli_option;
using lantetra.lib.cli_option_manager;
using lantetra.lib.ecg_programmer;
using lantetra.lib.ecg_dali_baud;
using lantetra.lib.ecg_label;
using lantetra.lib.exception;
using lantetra.lib.factory;
using lantetra.lib.printer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using _velrobex.lib.enums;
using Selnorel.lib.logger;
using _velrobex.lib.parameter;
using _exeliqo.lib.core;
using lantetra.lib.enums;
using SQLite.Net;
using SQLite.Net.Platform.Generic;

namespace lantetra
{

    /// <summary>
    /// Interaktionslogik für Cli.xaml
    /// </summary>
    public partial class Cli : Window
    {

        private const string SPACER = "-----------------------------------";
        /// <summary>
        /// Shared with the controller built in initController; writeConfiguration also polls this
        /// instance directly for interface and device state.
        /// </summary>
        private Exeliqo _exeliqo = new ExeliqoCore();

        /// <summary>
        /// Stays null until initController runs, so printEcgLabels and loadProject rely on
        /// writeConfiguration having created it first.
        /// </summary>
        private EcgController _controller = null;

        /// <summary>
        /// Read during field initialisation, so PathDatabase must already be in AppRegistry when
        /// the window is constructed; App.OnStartup sets it.
        /// </summary>
        private string _pathDb = AppRegistry.getValue("PathDatabase") as string;

        private Logger _logger = new ConsoleLogger();

        public Cli()
        {

            hideWindow();

            // A console is allocated only when no project file is given, so an interactive run has
            // somewhere to show the help and port output.
            if(AppRegistry.getValue("projectfile") == null)
            {
                ConsoleHelper.AllocConsole();
            }

            _logger.log("EXELIQO CLI");

            // Help and the port list come before programming, so they are still shown when
            // programming later ends the process with an error code.
            showHelp();
            showPortList();

            writeConfiguration();

            // With a project file the work is done once and the process ends with code 0 unless
            // writeConfiguration already exited with an error code. Without one the constructor
            // returns and the hidden window keeps the application running.
            if (AppRegistry.getValue("projectfile") != null)
            {
                Environment.Exit(0);
            }

        }

        /// <summary>
        /// Prints printnum copies of the label for the connected ECG type. The factory picks a
        /// label through the controller and renders it to a PDF in the working directory. Printer
        /// then prints the file, and the method polls until printing ends.
        /// </summary>
        private void printEcgLabels()
        {
            object printObj = AppRegistry.getValue("printnum");

            if(printObj != null) { 
                // printnum holds the raw command-line string, so Convert.ToInt32 parses it; zero
                // or a negative count prints nothing.
                int number = Convert.ToInt32(printObj);

                if(number > 0)
                {
                    EcgLabelFactory factory = new EcgLabelFactory(_controller);

                    EcgLabel label = factory.produceEcgLabel();

                    if (label != null)
                    {
                        _logger.log(SPACER);
                        _logger.log("EXELIQO printing ECG labels");

                        string path = "tmplabel.pdf";

                        label.generateEcgLabel(path);

                        Printer.printPdf(path, number);

                        Stopwatch sw = new Stopwatch();
                        sw.Start();

                        bool timedOut = false;
                        while (Printer.Printing && !timedOut)
                        {
                            Thread.Sleep(10);
                            // The allowed wait grows with the copy count: 3 copies allow 3000 ms,
                            // checked every 10 ms.
                            timedOut = sw.ElapsedMilliseconds > number * 1000;
                        }

                        sw.Stop();

                        if (timedOut)
                        {
                            throw new TimeoutException();
                        }
                    }
                    else
                    {
                        // A missing label ends the process with code 900, the same code
                        // writeConfiguration uses when printing throws.
                        _logger.log("Could not print ECG label! Label not found for the given ECG type!", 107, true);
                        Environment.Exit(900);
                    }
                }

            }

        }

        private void hideWindow()
        {
            this.Visibility = Visibility.Hidden;
        }

        private void showPortList()
        {

            object portListObj = AppRegistry.getValue("portlist");

            // Runs only when the portlist flag is true; a null or empty result prints one notice
            // line instead of the list.
            if (portListObj != null && (bool)portListObj)
            {
                string[] comports = Utilities.getBagComPort("BAG USB DALI Interface", 0);

                _logger.log(SPACER);
                _logger.log("EXELIQO Portlist");
                

                if (comports != null && comports.Length > 0)
                {
                    foreach (string comport in comports)
                    {
                        _logger.log("\t- " + comport);
                    }
                }
                else
                {
                    _logger.log("\t- No valid ports found!");
                }
            }
        }

        /// <summary>
        /// Prints one line per CliOption. Each line holds the option name after a dash, the
        /// parameter descriptor in angle brackets when it is non-empty, then the option
        /// description. An option named port with descriptor name therefore starts as "-port
        /// &lt;name&gt;".
        /// </summary>
        private void showHelp()
        {

            object helpObj = AppRegistry.getValue("help");

            if(helpObj != null && (bool)helpObj) 
            {
                _logger.log(SPACER);
                _logger.log("EXELIQO Help");
                _logger.log("Options:");

                List<CliOption> cliOptions = CliOptionManager.Options;
                foreach(CliOption option in cliOptions)
                {
                    string descriptor = string.Empty;

                    if(option.ParameterDescriptor != string.Empty)
                    {
                        descriptor = " <" + option.ParameterDescriptor + ">";
                    }

                    _logger.log("\t-" + option.Name + descriptor + option.OptionDescriptor);
                }
            }
        }

        private void initController()
        {
            // SQLite would create a missing file empty; the generic catch exits with -1.
            if (!File.Exists(_pathDb)) throw new FileNotFoundException("Database not found: " + _pathDb);
            // Wraps the database connection and the shared Exeliqo instance in a new controller;
            // the five remaining constructor arguments are passed as null.
            _controller = new EcgController(
                this._exeliqo,
                new SQLiteConnection(new SQLitePlatformGeneric(), _pathDb),
                null, null, null, null, null
                );
        }

        private void loadProject()
        {
            string projectFile = AppRegistry.getValue("projectfile") as string;

            try
            {
                // A false result becomes ProjectNotFoundException, which writeConfiguration maps
                // to exit code 102.
                if (!_controller.loadProject(projectFile))
                {
                    throw new ProjectNotFoundException();
                }
            }
            catch(Exception)
            {
                throw;
            }       
        }

        private void setBaud(DaliBaud pDaliBaud)
        {
            Debug.WriteLine("Switching USB speed");
            _controller.ExeliqoInstance.setBagDaliBaud(DaliBaud.BAUD_500K);

            // Wait until usb device is again available
            Stopwatch  sw = new Stopwatch();
            sw.Restart();

            bool timedOut = false;
            while (!timedOut && !_controller.ExeliqoInstance.isAnyDeviceConnected())
            {
                // Wait until interface is connected
                Thread.Sleep(10);
                timedOut = sw.ElapsedMilliseconds > 1000;
            }

            sw.Stop();

            Debug.WriteLine("wait for interface: " + sw.ElapsedMilliseconds);

            if (timedOut)
            {
                throw new TimeoutException();
            }


            EcgDaliBaudManager daliBaudManager = new EcgDaliBaudManager(_controller);
    
            if (daliBaudManager.setBaud(pDaliBaud))
            {
            }
            else
            {
                throw new DaliBaudException();
            }
        }

        private void writeConfiguration()
        {
            
            // Nothing happens without a project file, which also means no labels are printed in
            // that case.
            if(AppRegistry.getValue("projectfile") != null)
            {

                _logger.log(SPACER);
                _logger.log("EXELIQO uploading settings to ECG");

                Stopwatch sw = new Stopwatch();
                sw.Start();

                try
                {
                    // The controller must exist before loadProject and getEndianness, and the
                    // communicator must be set before the connection polls below.
                    initController();
                    establishConnection();

                    Stopwatch sw2 = new Stopwatch();
                    sw2.Start();

                    loadProject();

                    sw2.Stop();
                    Debug.WriteLine("load project: " + sw2.ElapsedMilliseconds);

                    sw2.Restart();

                    bool timedOut = false;
                    // Polls every 10 ms and gives up once more than 5000 ms have passed, which is
                    // roughly 500 checks before the TimeoutException.
                    while(!this._exeliqo.isInterfaceConnected() && !timedOut)
                    {
                        // Wait until interface is connected
                        Thread.Sleep(10);
                        timedOut = 5000 < sw2.ElapsedMilliseconds;
                    }

                    sw2.Stop();
                    Debug.WriteLine("wait for interface 1st time: " + sw2.ElapsedMilliseconds);

                    if (timedOut)
                    {
                        throw new TimeoutException();
                    }

                    EcgProgrammer programmer = new EcgProgrammer(_controller);


                    object factoryObj = AppRegistry.getValue("factory");

                    sw2.Restart();

                    timedOut = false;
                    // Factory mode waits for isAnyDeviceConnected, and other runs wait for
                    // isSingleDeviceConnected. Both waits share the same 5000 ms limit, restarted
                    // just above.
                    if (factoryObj != null && (bool)factoryObj)
                    {
                        while (!this._exeliqo.isAnyDeviceConnected() && !timedOut)
                        {
                            // Wait until any device is connected
                            Thread.Sleep(10);
                            timedOut = 5000 < sw2.ElapsedMilliseconds;
                        }
                    }
                    else
                    {
                        while (!this._exeliqo.isSingleDeviceConnected() && !timedOut)
                        {
                            // Wait until single device is connected
                            Thread.Sleep(10);
                            timedOut = 5000 < sw2.ElapsedMilliseconds;
                        }
                    }

                    sw2.Stop();
                    Debug.WriteLine("wait for device: " + sw2.ElapsedMilliseconds);

                    if (timedOut)
                    {
                        throw new TimeoutException();
                    }

                    // Endianness is read only after the device wait succeeds and is passed to the
                    // programmer along with the mode. The arguments 255 and true are the same in
                    // both branches.
                    Endianness endianness = _controller.getEndianness();


                    if (factoryObj != null && (bool)factoryObj)
                    {
                        _logger.log("Factory mode programming", 380, true);
                        programmer.writeConfiguration(ProgrammingMode.FACTORY, 255, endianness, true);
                    }
                    else
                    {
                        _logger.log("Single mode programming", 386, true);
                        programmer.writeConfiguration(ProgrammingMode.SINGLE, 255, endianness, true);
                    }
                }
                catch (TimeoutException)
                {
                    _logger.log("Interface connection timed out!", 393, true);
                    Environment.Exit(800);
                }
                catch (InvalidGtinException)
                {
                    _logger.log("No or unsupported ECG connected!", 398, true);
                    Environment.Exit(500);
                }
                catch (WriteValueException)
                {
                    _logger.log("An error has occurred repeatedly during write operation!", 403, true);
                    Environment.Exit(204);
                }
                catch (ProjectNotFoundException)
                {
                    _logger.log("Project not found or invalid!", 408, true);
                    Environment.Exit(102);
                }
                catch (FactoryProgrammingException)
                {
                    _logger.log("Factory programming failed! Number of repetitions exceeded!", 413, true);
                    Environment.Exit(300);
                }
                catch (Exception e)
                {
                    _logger.log("An error occurred: " + e.Message + "!", 418, true);
                    Environment.Exit(-1);
                }
                finally
                {
                    sw.Stop();

                    try
                    {
                        // Label printing is attempted after the programming attempt; any exception
                        // from it, including the print timeout, ends the process with code 900.
                        printEcgLabels();
                    }
                    catch(Exception)
                    {
                        _logger.log("Could not print ECG label! Label not found for the given ECG type!", 432, true);
                        Environment.Exit(900);
                    }
                }
            }
        }

        private void establishConnection()
        {
            string comPort = AppRegistry.getValue("port") as string;


            // A value that passes validateComPort selects the serial communicator with that port
            // as its only parameter. The literal "file" selects the file-stream communicator, and
            // any other value falls back to SERIAL_AUTO.
            if (Utilities.validateComPort(comPort))
            {
                List<Parameter> parameters = new List<Parameter>() 
                {
                    new Parameter ("port", comPort)
                };
                this._exeliqo.setCommunicator(CommunicatorType.SERIAL, parameters);
            }
            else
            {
                if(comPort == "file")
                {
                    _logger.log("FILE communicator selected!", 463, true);
                    this._exeliqo.setCommunicator(CommunicatorType.FILE_STREAM, null);
                } else
                {
                    this._exeliqo.setCommunicator(CommunicatorType.SERIAL_AUTO, null);
                }
            }
        }

    }
}
