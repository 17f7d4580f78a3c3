/*
 * Builds the programming navigation column and routes each button click to the matching
 * programming view. Its buttons depend on the registry user level and on whether the controller
 * has an ECG selected. init clears and rebuilds the grid, so it can run again after a project is
 * opened, while the button instances are fields created once and reused across rebuilds. Every
 * view-loading click handler first calls reset to unlock all six buttons, then loads its view,
 * then marks the clicked button as handled. A successful open rebuilds the column and goes
 * straight to single programming.
 */
using lantetra.Properties;
using lantetra.uc.button;
using System.Windows.Controls;
using System.Windows.Media;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.registry_manager;
using lantetra.lib.grid_manager;

using System;
using System.Diagnostics.CodeAnalysis;

namespace lantetra.uc.navi
{
    /// <summary>
    /// Interaction logic for UC_Ecg_Navi_Programming.xaml
    /// </summary>
    public partial class Uc_Ecg_Navi_Programming : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This is static because instance field initialisers can only read static members, and the
        /// two brushes below are built from it.
        /// </summary>
        private static lantetra.Properties.Settings _settings = lantetra.Properties.Settings.Default;
        private EcgController _controller = null;
        private ButtonExeliqo _buttonOverview = new ButtonOverview();
        private ButtonExeliqo _buttonSingleProgramming = new ButtonSingleProgramming();
        private ButtonExeliqo _buttonInstallationProgramming = new ButtonInstallationProgramming();
        private ButtonExeliqo _buttonFactoryProgramming = new ButtonFactoryProgramming();
        private ButtonExeliqo _buttonOpen = new ButtonOpen();
        private ButtonExeliqo _buttonScan = new ButtonScan();
        /// <summary>
        /// Each brush is built channel by channel from the stored settings colour, alpha first, so
        /// any transparency configured in settings is kept.
        /// </summary>
        protected SolidColorBrush _colorOk = new SolidColorBrush(Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        protected SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));
        protected delegate void dispatcherCallback();

        /// <summary>
        ///   Initializes a new instance of the <see cref="Uc_Ecg_Navi_Programming">Uc_Ecg_Navi_Programming</see> class.
        /// </summary>
        /// <param name="pController">EcgController instance</param>
        public Uc_Ecg_Navi_Programming(EcgController pController)
        {
            // init reads the controller, so the controller is stored before init runs.
            InitializeComponent();
            _controller = pController;
            this.init();
        }

        /// <summary>
        ///   Initializes this instance.
        /// </summary>
        private void init()
        {
            // reset grid
            this.Grid_Programming.Children.Clear();
            // Row definitions are cleared as well as children because every run adds its rows
            // again; without this, a second init would append rows after the old ones and shift
            // every button down.
            this.Grid_Programming.RowDefinitions.Clear();

            // Row 0 always exists and holds the first button: Overview for non-production users,
            // Open for production users.
            GridManager.addRow(this.Grid_Programming, 50.0);

            UserLevel level = RegistryManager.getUserLevel();

            // Non-production levels get Overview in row 0, shown active and locked, and
            // Installation programming in row 2, with a 3-unit spacer in row 1.
            if (level != UserLevel.PRODUCTION)
            {
                GridManager.addRow(this.Grid_Programming, 3.0);
                GridManager.addRow(this.Grid_Programming, 50.0);

                this._buttonOverview.assignButtonClickEventHandler(this.button_Overview_Click);
                Grid.SetRow(this._buttonOverview, 0);
                Grid.SetColumn(this._buttonOverview, 0);
                this.Grid_Programming.Children.Add(this._buttonOverview);
                this._buttonOverview.ColorCurrent = this._buttonOverview.ColorActive;
                this._buttonOverview.ButtonStateLocked = true;

                this._buttonInstallationProgramming.assignButtonClickEventHandler(this.button_InstallationProgramming_Click);
                Grid.SetRow(this._buttonInstallationProgramming, 2);
                Grid.SetColumn(this._buttonInstallationProgramming, 0);
                this.Grid_Programming.Children.Add(this._buttonInstallationProgramming);
            }
            else
            {
                this._buttonOpen.assignButtonClickEventHandler(this.button_Open_Click);
                Grid.SetRow(this._buttonOpen, 0);
                Grid.SetColumn(this._buttonOpen, 0);
                this.Grid_Programming.Children.Add(this._buttonOpen);
            }

            if (this._controller.EcgSelected)
            {
                if (level == UserLevel.PRODUCTION)
                {
                    // For production users, Single programming is shown only when the project has
                    // a non-empty name; it then takes row 2 below Open, after the spacer in row 1.
                    if (this._controller.getEcgProject().Name != string.Empty)
                    {
                        GridManager.addRow(this.Grid_Programming, 3.0);
                        GridManager.addRow(this.Grid_Programming, 50.0);

                        this._buttonSingleProgramming.assignButtonClickEventHandler(this.button_SingleProgramming_Click);
                        this._buttonSingleProgramming.Visibility = System.Windows.Visibility.Visible;
                        Grid.SetRow(this._buttonSingleProgramming, 2);
                        Grid.SetColumn(this._buttonSingleProgramming, 0);
                        this.Grid_Programming.Children.Add(this._buttonSingleProgramming);
                    }
                    else
                    {
                        this._buttonSingleProgramming.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    // Non-production users with a selected ECG get two more spacer/button pairs,
                    // giving seven rows: buttons at 0, 2, 4 and 6 and 3-unit spacers at 1, 3 and
                    // 5.
                    GridManager.addRow(this.Grid_Programming, 3.0);
                    GridManager.addRow(this.Grid_Programming, 50.0);
                    GridManager.addRow(this.Grid_Programming, 3.0);
                    GridManager.addRow(this.Grid_Programming, 50.0);

                    this._buttonSingleProgramming.assignButtonClickEventHandler(this.button_SingleProgramming_Click);
                    Grid.SetRow(this._buttonSingleProgramming, 4);
                    Grid.SetColumn(this._buttonSingleProgramming, 0);
                    this.Grid_Programming.Children.Add(this._buttonSingleProgramming);

                    this._buttonFactoryProgramming.assignButtonClickEventHandler(this.button_FactoryProgramming_Click);
                    Grid.SetRow(this._buttonFactoryProgramming, 6);
                    Grid.SetColumn(this._buttonFactoryProgramming, 0);
                    this.Grid_Programming.Children.Add(this._buttonFactoryProgramming);
                }
            }
            else // ecg not selected
            {
                // Without a selected ECG, no programming buttons are added to the grid; for
                // production users with a named project, Single programming is also marked
                // collapsed.
                if (level == UserLevel.PRODUCTION && this._controller.getEcgProject().Name != string.Empty)
                {
                    this._buttonSingleProgramming.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        ///   Resets all buttons contained in this instance.
        /// </summary>
        public void reset()
        {
            // All six buttons are unlocked, including those not placed in the grid for the current
            // user level or selection.
            this._buttonOverview.unlockButtonState();
            this._buttonSingleProgramming.unlockButtonState();
            this._buttonFactoryProgramming.unlockButtonState();
            this._buttonInstallationProgramming.unlockButtonState();
            this._buttonOpen.unlockButtonState();
            this._buttonScan.unlockButtonState();
        }

        /// <summary>
        ///   Handles the Click event of the button_SingleProgramming control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_SingleProgramming_Click(object sender, EventArgs e)
        {
            // reset runs first so the button that was active before is released; the clicked
            // button is marked handled only after loadView returns.
            this.reset();
            this._controller.loadView(View.VIEW_ECG_PROGRAMMING_SINGLE, null);
            this._buttonSingleProgramming.notifyButtonClickEventHandled();
        }

        /// <summary>
        ///   Handles the Click event of the button_FactoryProgramming control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_FactoryProgramming_Click(object sender, EventArgs e)
        {
            this.reset();
            this._controller.loadView(View.VIEW_ECG_PROGRAMMING_FACTORY, null);
            this._buttonFactoryProgramming.notifyButtonClickEventHandled();
        }

        /// <summary>
        /// This follows the same reset, load and notify order as the other view buttons, targeting
        /// the installation programming view.
        /// </summary>
        private void button_InstallationProgramming_Click(object sender, EventArgs e)
        {
            this.reset();
            this._controller.loadView(View.VIEW_ECG_PROGRAMMING_INSTALLATION, null);
            this._buttonInstallationProgramming.notifyButtonClickEventHandled();
        }

        /// <summary>
        ///   Handles the Click event of the button_Overview control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_Overview_Click(object sender, EventArgs e)
        {
            this.reset();
            this._controller.loadView(View.VIEW_ECG_PROGRAMMING, null);
            this._buttonOverview.notifyButtonClickEventHandled();
        }

        /// <summary>
        ///   Handles the Click event of the button_Open control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void button_Open_Click(object sender, EventArgs e)
        {
            // Only a ButtonExeliqo sender is handled, because its lock state has to be released
            // on failure.
            if (sender is ButtonExeliqo)
            {
                // On success, the grid is rebuilt from the controller's new state and Single
                // programming is triggered directly. That handler never reads sender or e, so
                // passing nulls is fine. Its reset call also unlocks the Open button, so this path
                // needs no explicit unlock.
                if (this._controller.openEventHandler() == true)
                {
                    this.init();
                    this.button_SingleProgramming_Click(null, null);
                }
                else
                {
                    (sender as ButtonExeliqo).unlockButtonState();
                }
            }
        }
    }
}
