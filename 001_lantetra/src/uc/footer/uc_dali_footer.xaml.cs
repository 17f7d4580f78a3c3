/*
 * Footer control that shows whether the controller's interface is connected and offers a Home
 * button that leaves the module. The constructor registers OnNext as the controller's
 * connection-info callback. OnNext queues update on the UI dispatcher, and update recolors a
 * status ellipse and sets a tooltip. The Home click shuts the controller down and replaces the
 * main window's content with a new Uc_Main screen.
 */
using lantetra.lib.controller;
using lantetra.lib.structs;
using lantetra.Properties;
using lantetra.uc.button;

using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace lantetra.uc.footer
{
    public partial class Uc_Dali_Footer : UserControl
    {
        #region Static Class Fields

        /// <summary>
        /// One settings instance is shared by all footers and supplies the colors used to build the
        /// brushes below.
        /// </summary>
        static Settings _settings = Settings.Default;

        #endregion Static Class Fields

        #region Private Class / Internal Class

        private delegate void dispatcherCallback();
        private delegate void dispatcherInfoCallback(ConnectionInfo_t pConnectionInfo);

        #endregion Private Class / Internal Class

        #region Private Fields

        private DaliController _controller = null;
        /// <summary>
        /// Each brush is rebuilt from the ARGB parts of a settings color. Connected and Ok both use
        /// ColorOk, so they show the same color.
        /// </summary>
        private SolidColorBrush _colorConnected = new SolidColorBrush(Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        private SolidColorBrush _colorDisconnected = new SolidColorBrush(Color.FromArgb(_settings.ColorInactive.A, _settings.ColorInactive.R, _settings.ColorInactive.G, _settings.ColorInactive.B));
        private SolidColorBrush _colorActive = new SolidColorBrush(Color.FromArgb(_settings.ColorActive.A, _settings.ColorActive.R, _settings.ColorActive.G, _settings.ColorActive.B));
        private SolidColorBrush _colorOk = new SolidColorBrush(Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        private SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));
        private SolidColorBrush _colorYellow = new SolidColorBrush(Color.FromArgb(_settings.ColorYellow.A, _settings.ColorYellow.R, _settings.ColorYellow.G, _settings.ColorYellow.B));

        #endregion Private Fields

        #region Class Constructor Method

        public Uc_Dali_Footer(DaliController pController)
        {
            _controller = pController;
            // The callback is registered before InitializeComponent. This is harmless because
            // OnNext only queues update on the dispatcher, and when the constructor runs on the UI
            // thread that queued work cannot run until the constructor has finished.
            _controller.assignConnectionInfoHandler(new DaliController.ConnectionInfoCallback(OnNext));

            InitializeComponent();

            ButtonExeliqo mButton = new ButtonHome();
            mButton.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(button_Home_Click));

            // The Home button is placed in code into row 0, column 0 of the footer grid.
            Grid.SetRow(mButton, 0);
            Grid.SetColumn(mButton, 0);
            Grid_Footer.Children.Add(mButton);
        }

        #endregion Class Constructor Method

        #region Public Class Method

        public void OnNext(ConnectionInfo_t value)
        {
            // Connection info may arrive on a non-UI thread, and WPF elements may only be touched
            // on their own thread. BeginInvoke therefore queues update without blocking the
            // caller.
            Dispatcher.BeginInvoke(new dispatcherInfoCallback(update), value);
        }

        #endregion Public Class Method

        #region Private Class Method

        private void button_Home_Click(object sender, EventArgs e)
        {
            if (sender is ButtonExeliqo)
            {
                (sender as ButtonExeliqo).unlockButtonState();
                // This code requires the footer to sit in a ContentControl inside a Grid inside a
                // Uc_ModuleMain whose parent is the MainWindow. With any other nesting, an "as"
                // cast returns null and the next dereference throws.
                ContentControl       mButtonParentObject     = this.Parent           as ContentControl;
                Grid                 mButtonParentParentObject         = mButtonParentObject.Parent as Grid;
                Uc_ModuleMain      mButtonStateModuleMainParentObject  = mButtonParentParentObject.Parent   as Uc_ModuleMain;
                MainWindow           mMainWindowObject       = mButtonStateModuleMainParentObject.Parent          as MainWindow;

                // The controller is destructed before the window content is swapped. Its database
                // connection is then passed to the new Uc_Main.
                _controller.destruct();

                mMainWindowObject.Content = new Uc_Main(_controller.getDbConnection());
            }
        }

        private void unlockButton(object sender)
        {
            if (sender is ButtonExeliqo)
            {
                (sender as ButtonExeliqo).unlockButtonState();
            }
        }

        private void update(ConnectionInfo_t pConnectionInfo)
        {
            SolidColorBrush mBrush_InterfaceConnectionStatus = new SolidColorBrush();
            string mStr_InterfaceConnectionTooltip = string.Empty;

            // For example, IsInterfaceConnected true gives the ColorOk fill with a "stable"
            // tooltip. False gives the ColorInactive fill with the localized no-interface text.
            if (pConnectionInfo.IsInterfaceConnected)
            {
                mStr_InterfaceConnectionTooltip = "Interface connection is stable!";
                mBrush_InterfaceConnectionStatus = _colorConnected;
            }
            else
            {
                mStr_InterfaceConnectionTooltip = lantetra.Properties.Resources.text_no_interface_connected;
                mBrush_InterfaceConnectionStatus = _colorDisconnected;
            }

            // The tooltip is set on the rectangle, while the color is applied to the ellipse.
            Rectangle_InterfaceConnectionStatus.ToolTip = mStr_InterfaceConnectionTooltip;

            Ellipse_InterfaceConnectionStatus.Fill = mBrush_InterfaceConnectionStatus;
        }

        #endregion Private Class Method
    }
}
