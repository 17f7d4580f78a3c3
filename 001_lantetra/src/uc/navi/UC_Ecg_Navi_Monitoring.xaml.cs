using lantetra.lib.app_registry;
using lantetra.lib.controller;
using lantetra.lib.exception;
using lantetra.lib.grid_manager;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using lantetra.uc.button;
using System.Diagnostics.CodeAnalysis;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Interaction logic for UC_Ecg_Navi_Monitoring.xaml
    /// </summary>
    public partial class Uc_Ecg_Navi_Monitoring : UserControl
    {
        private EcgController _controller = null;

        private ButtonExeliqo _buttonMonitor = new ButtonStartStopMonitoring();
        private ButtonExeliqo _buttonLogging = new ButtonLogging();
        private ButtonExeliqo _buttonOpenLogfile = new ButtonOpenLogfile();

        /// <summary>
        ///   Initializes a new instance of the <see cref="Uc_Ecg_Navi_Monitoring">Uc_Ecg_Navi_Monitoring</see> class.
        /// </summary>
        /// <param name="pController">EcgController instance</param>
        public Uc_Ecg_Navi_Monitoring(EcgController pController)
        {
            InitializeComponent();
            this._controller = pController;

            // Rows 0, 2 and 4 match the 50 px rows declared in the XAML; rows 1 and 3 are 3 px
            // spacers.
            this._buttonMonitor.assignButtonClickEventHandler(this.button_Monitor_Click);
            Grid.SetRow(this._buttonMonitor, 0);
            Grid.SetColumn(this._buttonMonitor, 0);
            this.Grid_Monitor.Children.Add(this._buttonMonitor);

            this._buttonLogging.assignButtonClickEventHandler(this.button_Log_Click);
            Grid.SetRow(this._buttonLogging, 2);
            Grid.SetColumn(this._buttonLogging, 0);
            this.Grid_Monitor.Children.Add(this._buttonLogging);

            this._buttonOpenLogfile.assignButtonClickEventHandler(this.button_OpenLogfile_Click);
            Grid.SetRow(this._buttonOpenLogfile, 4);
            Grid.SetColumn(this._buttonOpenLogfile, 0);
            this.Grid_Monitor.Children.Add(this._buttonOpenLogfile);
        }

        /// <summary>
        ///   Handles the Click event of the button_Monitor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_Monitor_Click(object sender, EventArgs e)
        {
            // Monitoring and logging each toggle state in the controller; the button only reflects
            // the click.
            this._controller.toggleMonitoring();
            this._buttonMonitor.notifyButtonClickEventHandled();
        }

        /// <summary>
        ///   Handles the Click event of the button_Log control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_Log_Click(object sender, EventArgs e)
        {
            this._controller.toggleMonitorLogging();
            this._buttonLogging.notifyButtonClickEventHandled();
        }

        /// <summary>
        ///   Handles the Click event of the buttonOpenLogfile control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_OpenLogfile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only CSV logs are offered, starting in the monitoring path stored in the app
            // registry.
            openFileDialog.Filter = "Logfile (*.csv)|*.csv";
            openFileDialog.InitialDirectory = (String)AppRegistry.getValue("PathMonitoring");
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == true)
            {
                // The extension is checked again because a user can type any name into the dialog.
                if (openFileDialog.FileName.EndsWith(".csv") == true)
                {
                    try
                    {
                        // The file is opened with the shell's default handler for .csv rather than
                        // parsed here.
                        Process p = new Process();
                        p.StartInfo.FileName = openFileDialog.FileName;
                        p.StartInfo.UseShellExecute = true;
                        p.Start();
                        // WaitForInputIdle throws if the started process has no message loop or no
                        // process is returned; the empty catch keeps those and start failures from
                        // reaching the UI.
                        p.WaitForInputIdle();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The button is always unlocked, whether or not the dialog was cancelled, since
            // opening a file does not change the view.
            this._buttonOpenLogfile.unlockButtonState();
        }
    }
}
