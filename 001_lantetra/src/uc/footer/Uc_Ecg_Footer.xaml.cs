/*
 * Builds and maintains the footer bar of the ECG module. The constructor places the home, save and
 * help buttons according to the registry user level, and registers a connection-info callback with
 * the controller that keeps the rest of the footer current. Each notification is posted to the UI
 * thread. There init swaps the live-test and export buttons when the view or firmware selection
 * changes, and update recolours the ECG and interface status indicators. _currentView and
 * _firmwareSelected remember the last state applied, so buttons are rebuilt only when it changes.
 * Button handlers save the project, export PDFs, open help, run a live test on a background
 * thread, or leave the module by replacing the main window content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics.CodeAnalysis;

namespace lantetra.uc.footer
{
    /// <summary>
    /// Interaction logic for Uc_Ecg_Footer.xaml
    /// </summary>
    public partial class Uc_Ecg_Footer : UserControl
    {
        /// <summary>
        /// Delegate types used to post work to the Dispatcher, one taking no argument and one
        /// taking a ConnectionInfo_t.
        /// </summary>
        private delegate void dispatcherCallback();
        private delegate void dispatcherInfoCallback(lantetra.lib.structs.ConnectionInfo_t pConnectionInfo);

        /// <summary>
        /// Builds the static part of the footer; the dynamic buttons come later through OnNext,
        /// init and update.
        /// </summary>
        public Uc_Ecg_Footer(lantetra.lib.controller.EcgController pEcgController)
        {
            _controller = pEcgController;;

            // OnNext only queues work on the Dispatcher, so registering it before
            // InitializeComponent does not touch the named grids and ellipses inside this call.
            _controller.assignConnectionInfoHandler((lantetra.lib.controller.EcgController.ConnectionInfoCallback)OnNext);

            InitializeComponent();

            // Decide which home button should be loaded, and what additional buttons should be added to footer.
            lantetra.lib.enums.UserLevel userLevel = lantetra.lib.registry_manager.RegistryManager.getUserLevel();

            // Production users get only a home button that returns to login, plus help; init also
            // does nothing for them, so they never see live-test or export buttons.
            if (userLevel == lantetra.lib.enums.UserLevel.PRODUCTION)
            {
                // Production users go back to the login screen.
                lantetra.uc.button.ButtonExeliqo buttonHome = new lantetra.uc.button.ButtonHome();
                buttonHome.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(button_Home_Click_ToLogin));
                System.Windows.Controls.Grid.SetRow(buttonHome, 0);
                System.Windows.Controls.Grid.SetColumn(buttonHome, 0);
                Grid_Footer.Children.Add(buttonHome);
            }
            else
            {
                lantetra.uc.button.ButtonExeliqo buttonHome = new lantetra.uc.button.ButtonHome();
                buttonHome.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(button_Home_Click));
                System.Windows.Controls.Grid.SetRow(buttonHome, 0);
                System.Windows.Controls.Grid.SetColumn(buttonHome, 0);
                Grid_Footer.Children.Add(buttonHome);

                // Save button opens the save options popup.
                lantetra.uc.button.ButtonExeliqo buttonSave = new lantetra.uc.button.ButtonSave();
                // The save button toggles its popup on MouseEnter rather than through the click
                // handler, and starts in its off state.
                buttonSave.MouseEnter += buttonSaveClickEventHandler;
                buttonSave.off();
                System.Windows.Controls.Grid.SetRow(buttonSave, 0);
                System.Windows.Controls.Grid.SetColumn(buttonSave, 10);
                Grid_Footer.Children.Add(buttonSave);

                // Both save variants go into Grid_Save, columns 0 and 1, not into the footer grid
                // itself.
                lantetra.uc.button.ButtonExeliqo buttonSaveProject = new lantetra.uc.button.ButtonSaveProject();
                buttonSaveProject.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(Button_Save_Click));
                System.Windows.Controls.Grid.SetRow(buttonSaveProject, 0);
                System.Windows.Controls.Grid.SetColumn(buttonSaveProject, 0);
                Grid_Save.Children.Add(buttonSaveProject);

                lantetra.uc.button.ButtonExeliqo buttonSaveProjectAs = new lantetra.uc.button.ButtonSaveProjectAs();
                buttonSaveProjectAs.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(Button_Save_As_Click));
                System.Windows.Controls.Grid.SetRow(buttonSaveProjectAs, 0);
                System.Windows.Controls.Grid.SetColumn(buttonSaveProjectAs, 1);
                Grid_Save.Children.Add(buttonSaveProjectAs);
            }

            // Help button is always available.
            lantetra.uc.button.ButtonExeliqo buttonHelp = new lantetra.uc.button.ButtonHelp();
            // Help sits in column 0 of Grid_ControlsRight; removeChildrenFromGrid keeps it when
            // that grid is cleared, and init puts the export button beside it in column 1.
            buttonHelp.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonHelpClickEventHandler));
            System.Windows.Controls.Grid.SetRow(buttonHelp, 0);
            System.Windows.Controls.Grid.SetColumn(buttonHelp, 0);
            Grid_ControlsRight.Children.Add(buttonHelp);
        }

        #region Connection info status feedback

        /// <summary>
        /// May be called from any thread. Both items are posted at the same default priority, so
        /// for each notification init runs before update. The lambda captures value for init, while
        /// update receives it as the BeginInvoke argument.
        /// </summary>
        public void OnNext(lib.structs.ConnectionInfo_t value)
        {
            Dispatcher.BeginInvoke(
                        new dispatcherCallback(() => init(value))
                    );

            Dispatcher.BeginInvoke(
                        new dispatcherInfoCallback(update), value
                    );
        }
        #endregion

        #region Home

        /// <summary>
        /// Leaves the module for the main screen, but only after doLoadHomeWindow confirms there
        /// are no unsaved changes or the user accepts losing them.
        /// </summary>
        private void button_Home_Click(object sender, EventArgs e)
        {
            if (sender is uc.button.ButtonExeliqo)
            {
                var buttonSender = (sender as uc.button.ButtonExeliqo);
                buttonSender.unlockButtonState();

                if (doLoadHomeWindow())
                {
                    // Clean up ECG board controller.
                    var node = Parent as System.Windows.Controls.ContentControl;
                    // Walks up the visual parents in a fixed shape: this footer inside a
                    // ContentControl, inside a Grid, inside Uc_ModuleMain, whose parent is the
                    // MainWindow.
                    var nodeGrid = node.Parent as System.Windows.Controls.Grid;
                    var parent = nodeGrid.Parent as Uc_ModuleMain;
                    // The parent chain is resolved first, then the controller is destructed; its
                    // database connection is still read afterwards and handed to the new Uc_Main.
                    _controller.destruct();

                    // Load new content inside parent control.
                    (parent.Parent as MainWindow).Content = new Uc_Main(_controller.getDbConnection());
                }
            }
        }

        /// <summary>
        /// Same navigation as button_Home_Click but targets Uc_Login and asks nothing about unsaved
        /// changes.
        /// </summary>
        private void button_Home_Click_ToLogin(object sender, EventArgs e)
        {
            if (sender is uc.button.ButtonExeliqo)
            {
                var buttonSender = (sender as uc.button.ButtonExeliqo);
                buttonSender.unlockButtonState();

                // Clean up ECG board controller.
                var node = Parent as System.Windows.Controls.ContentControl;
                var nodeGrid = node.Parent as System.Windows.Controls.Grid;
                var parent = nodeGrid.Parent as Uc_ModuleMain;
                _controller.destruct();

                // Load new content inside parent control.
                (parent.Parent as MainWindow).Content = new Uc_Login(_controller.getDbConnection());
            }
        }

        /// <summary>
        /// Returns true when it is fine to leave. Example: no "hasUnsavedChanges" entry, or false,
        /// gives true with no prompt; true shows an OK/Cancel box, and only OK gives true.
        /// </summary>
        private bool doLoadHomeWindow()
        {
            bool result = false;

            // Check if unsaved changes. In that case, show a messagebox and if
            // user decides just leave, do it without saving. If user cancels, 
            // do nothing.
            object hasUnsavedChanges = lantetra.lib.app_registry.AppRegistry.getValue("hasUnsavedChanges");
            if (hasUnsavedChanges == null || (bool)hasUnsavedChanges == false)
            {
                result = true;
            }
            else
            {
                string messageBoxText = lantetra.Properties.Resources.messageBox_leave_module_unsaved_changes_question;
                string caption = lantetra.Properties.Resources.messageBox_leave_module_unsaved_changes_title;
                MessageBoxButton button = MessageBoxButton.OKCancel;
                MessageBoxImage icon = MessageBoxImage.Exclamation;

                MessageBoxResult messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon);
                result = (messageBoxResult == MessageBoxResult.OK);
            }

            return (result);
        }
        #endregion

        #region Save

        /// <summary>
        /// Flips the save popup each time it fires; because it is wired to MouseEnter, entering the
        /// button a second time closes the popup again.
        /// </summary>
        private void buttonSaveClickEventHandler(object sender, EventArgs e)
        {
            if (sender is lantetra.uc.button.ButtonExeliqo)
            {
                TooltipPopupSave.IsOpen = !TooltipPopupSave.IsOpen;
            }
        }

        private void Button_Save_Click(object sender, EventArgs e)
        {
            if (sender is lantetra.uc.button.ButtonExeliqo)
            {
                var buttonSender = (sender as lantetra.uc.button.ButtonExeliqo);

                // A project never saved has no file yet, so this falls through to Save As, which
                // unlocks the button itself; only the plain save path unlocks here.
                if (_controller.getEcgProject().SavedOnce == false)
                {
                    // User has never saved. Do a save as.
                    Button_Save_As_Click(sender, e);
                }
                else
                {
                    _controller.saveProject();
                    buttonSender.unlockButtonState();
                }
            }
        }

        private void Button_Save_As_Click(object sender, EventArgs e)
        {
            if (sender is lantetra.uc.button.ButtonExeliqo)
            {
                var buttonSender = (sender as lantetra.uc.button.ButtonExeliqo);

                // The button is unlocked once saveProjectDialog returns, whatever the dialog
                // outcome.
                _controller.saveProjectDialog();
                buttonSender.unlockButtonState();
            }
        }

        /// <summary>
        /// Removes every ButtonExeliqo except ButtonHelp; children of other types stay in the grid.
        /// </summary>
        private void removeChildrenFromGrid(System.Windows.Controls.Grid pGrid)
        {
            // Remove all buttons from footer except the help button...
            System.Windows.UIElement[] tmp = new System.Windows.UIElement[pGrid.Children.Count];
            // Works on a copied array so that removing items does not alter the collection being
            // looped over.
            pGrid.Children.CopyTo(tmp, 0);
            for (int i = 0; i < tmp.Length; i++)
            {
                System.Windows.UIElement uiObject = tmp[i];

                if ((uiObject is lantetra.uc.button.ButtonExeliqo) && ((uiObject is lantetra.uc.button.ButtonHelp) == false))
                {
                    pGrid.Children.Remove(uiObject);
                }
            }
        }

        /// <summary>
        /// Applies one connection notification to the footer's button layout. The view and firmware
        /// checks are independent, so a single call can rebuild either, both or neither.
        /// </summary>
        private void init(lib.structs.ConnectionInfo_t pInfo)
        {
            lantetra.lib.enums.UserLevel userLevel = lantetra.lib.registry_manager.RegistryManager.getUserLevel();

            if (userLevel == lantetra.lib.enums.UserLevel.PRODUCTION)
            {
                // Do nothing.
            }
            else
            {
                // The view part runs only when the view differs from the last one recorded, so
                // repeated notifications for the same view leave the buttons alone.
                if (pInfo.CurrentView != _currentView)
                {
                    removeChildrenFromGrid(Grid_FooterContent);

                    // The live-test button is a single reused instance, added only when a device
                    // is connected, an ECG is selected and the configuration view is shown.
                    if (pInfo.IsAnyDeviceConnected && pInfo.EcgSelected && pInfo.CurrentView == lib.enums.View.VIEW_ECG_CFG)
                    {
                        // Insert button for interface connection test...
                        _buttonLiveTest.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonLiveTestClickEventHandler));
                        System.Windows.Controls.Grid.SetRow(_buttonLiveTest, 0);
                        System.Windows.Controls.Grid.SetColumn(_buttonLiveTest, 0);
                        Grid_FooterContent.Children.Add(_buttonLiveTest);
                    }

                    // The configuration view is checked again until a device allows the live test.
                    if (pInfo.CurrentView != lib.enums.View.VIEW_ECG_CFG || Grid_FooterContent.Children.Contains(_buttonLiveTest))
                    {
                        // Example: entering VIEW_ECG_CFG with no device adds nothing and leaves
                        // _currentView unchanged, so the next config-view notification re-runs
                        // this block; once a device connects the button is added and the view is
                        // recorded.
                        _currentView = pInfo.CurrentView;
                    }
                }

                // Runs only on a change of firmware selection; switching it off just clears the
                // export buttons without adding any.
                if (pInfo.FirmwareSelected != _firmwareSelected)
                {
                    _firmwareSelected = pInfo.FirmwareSelected;

                    // Clearing Grid_ControlsRight keeps the help button in column 0, so the export
                    // button added below takes column 1.
                    removeChildrenFromGrid(Grid_ControlsRight);
                    removeChildrenFromGrid(Grid_Export);

                    // Fill footer with export buttons.
                    if (_firmwareSelected)
                    {
                        // Like the save button, export opens its popup on MouseEnter and starts
                        // off; it does not unlock itself.
                        lantetra.uc.button.ButtonExeliqo buttonExport = new lantetra.uc.button.ButtonExport();
                        buttonExport.MouseEnter += buttonExportClickEventHandler;
                        buttonExport.off();
                        System.Windows.Controls.Grid.SetRow(buttonExport, 0);
                        System.Windows.Controls.Grid.SetColumn(buttonExport, 1);
                        System.Windows.Controls.Grid.SetColumnSpan(buttonExport, 1);
                        Grid_ControlsRight.Children.Add(buttonExport);

                        // The label and order-PDF buttons go into Grid_Export, columns 0 and 1.
                        lantetra.uc.button.ButtonExeliqo buttonExportEcgLabel = new lantetra.uc.button.ButtonExportDataMatrixCode();
                        buttonExportEcgLabel.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonExportEcgLabelClickEventHandler));
                        System.Windows.Controls.Grid.SetRow(buttonExportEcgLabel, 0);
                        System.Windows.Controls.Grid.SetColumn(buttonExportEcgLabel, 0);
                        Grid_Export.Children.Add(buttonExportEcgLabel);

                        lantetra.uc.button.ButtonExeliqo buttonExportOrderPdf = new lantetra.uc.button.ButtonExportPdf();
                        buttonExportOrderPdf.assignButtonClickEventHandler(new lantetra.uc.button.ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonExportOrderPdfClickEventHandler));
                        System.Windows.Controls.Grid.SetRow(buttonExportOrderPdf, 0);
                        System.Windows.Controls.Grid.SetColumn(buttonExportOrderPdf, 1);
                        Grid_Export.Children.Add(buttonExportOrderPdf);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for senders that are not ButtonExeliqo.
        /// </summary>
        private void unlockButton(object sender)
        {
            // If a button is clicked, then unlock it so that give visible feedback that is is been actioned (clicked).
            if (sender is uc.button.ButtonExeliqo)
            {
                (sender as uc.button.ButtonExeliqo).unlockButtonState();
            }
        }
        #endregion

        #region Help
        private void buttonHelpClickEventHandler(object sender, EventArgs e)
        {
            // A new HelpWindow is created on every click, centred by WindowManager using its width
            // and height, then shown.
            HelpWindow helpWindow = new HelpWindow();

            if (helpWindow.IsOpen == false)
            {
                lantetra.lib.window_manager.WindowManager.centerWindow(helpWindow, (uint) helpWindow.Width, (uint) helpWindow.Height);
                helpWindow.Show();
            }
            else
            {
                helpWindow.Activate();
            }

            unlockButton(sender);
        }
        #endregion

        #region Live test programming

        /// <summary>
        /// One shared instance, so init can test whether it is in the grid and thLiveTest can
        /// recolour and unlock the same button.
        /// </summary>
        private lantetra.uc.button.ButtonExeliqo _buttonLiveTest = new lantetra.uc.button.ButtonLiveTest();

        private void buttonLiveTestClickEventHandler(object sender, EventArgs e)
        {
            // _actionOngoing stops a second click from starting another live test while one is
            // running.
            if (_actionOngoing == false)
            {
                System.Threading.Thread threadLiveTest = new System.Threading.Thread(new System.Threading.ThreadStart(thLiveTest));
                // Background, so a running test does not keep the process alive at shutdown.
                threadLiveTest.IsBackground = true;
                _actionOngoing = true;
                threadLiveTest.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread: locks the button and shows yellow, writes and verifies the
        /// configuration with the controller's endianness, then shows the ok or error colour
        /// depending on whether an exception was thrown.
        /// </summary>
        private void thLiveTest()
        {
            try
            {
                _buttonLiveTest.ButtonStateLocked = true;
                _buttonLiveTest.ColorCurrent = _colorYellow;

                lantetra.lib.ecg_programmer.EcgProgrammer ecgProgrammer = new lantetra.lib.ecg_programmer.EcgProgrammer(_controller);
                ecgProgrammer.writeVerifyConfiguration(_controller.getEndianness());

                _buttonLiveTest.ColorActive = _colorOk;
            }
            catch(Exception)
            {
                _buttonLiveTest.ColorActive = _colorError;
            }
            finally
            {
                // The button-handled notification is posted to the UI thread, since this method is
                // not running on it.
                Dispatcher.BeginInvoke(
                            new dispatcherCallback(_buttonLiveTest.notifyButtonClickEventHandled)
                        );

                _actionOngoing = false;

                // Holds the result colour for 5000 ms before going back to the normal active
                // colour.
                System.Threading.Thread.Sleep(1 * 5000);
                _buttonLiveTest.ColorActive = _colorActive;

                // _actionOngoing was cleared before the pause, so a click during the 5 s starts a
                // new test. Example: a second test set it back to true, so this thread skips the
                // unlock and leaves it to the newer one.
                if(_actionOngoing == false)
                {
                    Dispatcher.BeginInvoke(
                        new dispatcherCallback(_buttonLiveTest.unlockButtonState)
                        );
                }
            }
        }
        #endregion

        #region ECG Export label / ECG Export order

        /// <summary>
        /// Builds an ECG label through EcgLabelFactory and writes it as a PDF to a path the user
        /// picks, starting in the stored "PathSave" folder.
        /// </summary>
        private void buttonExportEcgLabelClickEventHandler(object sender, EventArgs e)
        {
            try
            {
                lantetra.lib.factory.EcgLabelFactory factory = new lantetra.lib.factory.EcgLabelFactory(_controller);
                lantetra.lib.ecg_label.EcgLabel ecgLabel = factory.produceEcgLabel();

                // A null label from the factory means invalid fields; the user gets an error box
                // and no file dialog.
                if (ecgLabel != null)
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog.Filter = "ECG Label (*.pdf)|*.pdf";
                    saveFileDialog.Title = "Export ECG Label...";
                    saveFileDialog.InitialDirectory = (string)lantetra.lib.app_registry.AppRegistry.getValue("PathSave");
                    saveFileDialog.RestoreDirectory = true;
        
                    saveFileDialog.FileName = "EcgLabel_" + _controller.getEcgProject().ProjectCode + ".pdf";

                    bool? result = saveFileDialog.ShowDialog();
                    if (result == true)
                    {
                        ecgLabel.generateEcgLabel(saveFileDialog.FileName);
                        // The folder is stored only after the label is generated, with a trailing
                        // backslash. Example: saving to a file in folder X stores "X\" as the next
                        // starting folder.
                        lantetra.lib.app_registry.AppRegistry.setValue("PathSave", System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + "\\");
                    }
                }
                else
                {
                    // One or more fields are invalid, do not generate an ECG label.
                    string messageBoxText = lantetra.Properties.Resources.messageBox_exportEcgLabelErrorMessage;
                    string caption = lantetra.Properties.Resources.messageBox_exportEcgLabelErrorTitle;
                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage icon = MessageBoxImage.Error;

                    MessageBoxResult messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon);
                }
            }
            catch(System.Exception)
            {
                // Access denied to output folder (windows permissions).
                string messageBoxText = lantetra.Properties.Resources.messageBox_exportEcgLabelErrorMessage_PermissionDenied;
                // Any exception in the block, not only from file writing, ends up showing the
                // permission-denied message.
                string caption = lantetra.Properties.Resources.messageBox_exportEcgLabelErrorTitle;
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Error;

                MessageBoxResult messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon);
            }
            finally
            {
                // Runs on every path, so the button is unlocked whether the export succeeded, was
                // cancelled or failed.
                unlockButton(sender);
            }
        }

        /// <summary>
        /// OrderPdf is created before the try, so an exception while constructing it is not caught
        /// by the message box below and the button is not unlocked.
        /// </summary>
        private void buttonExportOrderPdfClickEventHandler(object sender, EventArgs e)
        {
            lantetra.lib.order_pdf.OrderPdf orderPdf = new lantetra.lib.order_pdf.OrderPdf(_controller);
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "Order PDF (*.pdf)|*.pdf";
                saveFileDialog.Title = "Export Order PDF...";
                saveFileDialog.InitialDirectory = (string)lantetra.lib.app_registry.AppRegistry.getValue("PathSave");
                saveFileDialog.RestoreDirectory = true;

                saveFileDialog.FileName = "OrderPdf_" + _controller.getEcgProject().ProjectCode + ".pdf";

                bool? result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    // Unlike the label export, the folder is stored before printing, so it is
                    // remembered even if print throws.
                    lantetra.lib.app_registry.AppRegistry.setValue("PathSave", System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + "\\");
                    orderPdf.print(saveFileDialog.FileName);
                }
            }
            catch (System.Exception)
            {
                // Access denied to output folder (windows permissions).
                string messageBoxText = lantetra.Properties.Resources.messageBox_exportOrderPdfErrorMessage_PermissionDenied;
                string caption = lantetra.Properties.Resources.messageBox_exportOrderPdfErrorTitle;
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Error;

                MessageBoxResult messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon);
            }
            finally
            {
                unlockButton(sender);
            }
        }

        #endregion ECG Export label

        #region Select firmware (AREA SELECT)

        /// <summary>
        /// Wired to MouseEnter; toggles the export options popup.
        /// </summary>
        private void buttonExportClickEventHandler(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Click");
            TooltipPopup.IsOpen = !TooltipPopup.IsOpen;
            // Do NOT unlock the button here; this opens the export options for selection...
        }

        /// <summary>
        /// Sets the tooltip text and indicator fill for the ECG link and the interface link
        /// separately, from IsAnyDeviceConnected and IsInterfaceConnected.
        /// </summary>
        private void update(lib.structs.ConnectionInfo_t pConnectionInfo)
        {
            // These initial brushes are always replaced by one of the two shared colour brushes
            // below.
            SolidColorBrush brush = new SolidColorBrush(); ;
            SolidColorBrush brush2 = new SolidColorBrush(); ;

            string msg = string.Empty;

            if (pConnectionInfo.IsAnyDeviceConnected == true)
            {
                msg = "ECG connection is stable!";
                brush = _colorConnected;
            }
            else
            {
                // The connected messages are fixed English text, while the disconnected ones come
                // from localised resources.
                msg = lantetra.Properties.Resources.text_no_ecg_connected;
                brush = _colorDisconnected;
            }

            Rectangle_EcgConnectionStatus.ToolTip = msg;
            Ellipse_EvgConnectionStatus.Fill = brush;

            if (pConnectionInfo.IsInterfaceConnected == true)
            {
                msg = "Interface connection is stable!";
                brush2 = _colorConnected;
            }
            else
            {
                msg = lantetra.Properties.Resources.text_no_interface_connected;
                brush2 = _colorDisconnected;
            }

            Rectangle_InterfaceConnectionStatus.ToolTip = msg;
            Ellipse_InterfaceConnectionStatus.Fill = brush2;
        }
        #endregion ECG Area

        /// <summary>
        /// Supplied by the constructor and used by every handler; the home handlers destruct it
        /// before leaving the module.
        /// </summary>
        private lib.controller.EcgController _controller = null;

        /// <summary>
        /// Each brush is built from ARGB values in application settings. _colorConnected and
        /// _colorOk use the same ColorOk setting but are separate brush objects.
        /// </summary>
        private SolidColorBrush _colorConnected = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        private SolidColorBrush _colorDisconnected = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorInactive.A, _settings.ColorInactive.R, _settings.ColorInactive.G, _settings.ColorInactive.B));
        private SolidColorBrush _colorActive = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorActive.A, _settings.ColorActive.R, _settings.ColorActive.G, _settings.ColorActive.B));
        private SolidColorBrush _colorOk = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        private SolidColorBrush _colorError = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));
        private SolidColorBrush _colorYellow = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_settings.ColorYellow.A, _settings.ColorYellow.R, _settings.ColorYellow.G, _settings.ColorYellow.B));

        /// <summary>
        /// Static, so it is set before any instance initializer above reads it, even though it is
        /// declared after them.
        /// </summary>
        private static lantetra.Properties.Settings _settings = lantetra.Properties.Settings.Default;

        /// <summary>
        /// VIEW_EMPTY means the first notification with any other view triggers a button rebuild in
        /// init.
        /// </summary>
        private lantetra.lib.enums.View _currentView = lantetra.lib.enums.View.VIEW_EMPTY;
        /// <summary>
        /// Set on the UI thread when a test starts and cleared by the worker thread before its 5 s
        /// pause.
        /// </summary>
        private bool _actionOngoing = false;
        /// <summary>
        /// Starts false, so a first notification with firmware not selected adds no export buttons.
        /// </summary>
        private bool _firmwareSelected = false;
    }
}
