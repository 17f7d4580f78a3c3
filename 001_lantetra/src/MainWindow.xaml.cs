using lantetra.lib.app_registry;
using lantetra.lib.window_manager;
using lantetra.Properties;
using _velrobex.lib.application_update_manager;
using SQLite.Net;
using SQLite.Net.Platform.Generic;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace lantetra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // The splash screen runs before InitializeComponent and holds this thread for about
            // two seconds, so the main window is only built and shown after the splash has closed.
            showSplashScreen();
            
            InitializeComponent();

            _velrobex.lib.application_update_manager.ApplicationUpdateManager updateManager = new _velrobex.lib.application_update_manager.ApplicationUpdateManager();
            // The update manager exists only as a local. The window's handler is attached first,
            // and the login control's handler is added only once the database has opened.
            updateManager.UpdateAvailableEvent += new UpdateAvailableEventHandler(handleUpdateAvailableEvent);
            this.Loaded += new RoutedEventHandler(WindowLoadedEvent);

            // set up database connection
            try
            {
                string mainDbPath = (string)AppRegistry.getValue("PathDatabase");
                string userDbPath = (string)AppRegistry.getValue("PathDatabaseUsers");
                
                // A missing file goes to the same catch block as a failed open, so the user sees
                // the same database error message in both cases.
                if(!File.Exists(mainDbPath) || !File.Exists(userDbPath))
                {
                    throw new Exception();
                }

                SQLiteConnection db = new SQLiteConnection(new SQLitePlatformGeneric(), mainDbPath);

                // This attaches the user database to the same connection under the alias dbUsers,
                // so one connection can reach both files. The path goes in as a bound parameter,
                // not as part of the SQL text.
                SQLiteCommand cmd = db.CreateCommand("ATTACH ? AS dbUsers", userDbPath);
                cmd.ExecuteNonQuery();

                // SQLite keeps foreign key checks off for each new connection. They have to be
                // switched on here, right after opening and before any other statement runs.
                cmd = db.CreateCommand("PRAGMA foreign_keys=on");
                cmd.ExecuteNonQuery();

                // navigate to login
                Uc_Login ucLogin = new Uc_Login(db);
                this.Content = ucLogin;

                // hande application update available event and push it donw to ucs which use it
                updateManager.UpdateAvailableEvent += new UpdateAvailableEventHandler(ucLogin.handleUpdateAvailableEvent);
            }
            catch (Exception)
            {
                MessageBox.Show("Database could not be found or opened!\n\n- Please close any application that may currently use the database!\n- If the problem still remains, consider to re-install VELROBEX!", getWindowTitle() + " - Database error");
                // The window is still in its constructor at this point. Close is deferred through
                // the dispatcher so it runs once construction has finished.
                this.Dispatcher.BeginInvoke(new Action(() => this.Close()));
            }

            // This handler is attached after the try block, so it is in place even when the
            // database could not be opened.
            this.Closing += new CancelEventHandler(handleCancelEvent);
            WindowManager.centerWindow(this);
        }

        /// <summary>
        /// Event: window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowLoadedEvent(object sender, EventArgs e)
        {
            var prop = Settings.Default;

            var source = PresentationSource.FromVisual(this);
            double dpi = source.CompositionTarget.TransformToDevice.M11;

            // Setup font size
            this.FontSize = prop.FontSize;

            // setup title
            this.Title = getWindowTitle();
        }

        /// <summary>
        /// Get window title
        /// </summary>
        /// <returns></returns>
        private string getWindowTitle()
        {
            string windowTitle = "VELROBEX";

            try
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                Version assemVersion = assem.GetName().Version;
                windowTitle = "VELROBEX v" + assemVersion.Major.ToString() + "." + assemVersion.Minor.ToString() + "." + assemVersion.Build.ToString();
            }
            catch (Exception)
            {
                // do nothing on exceptions
            }

            return windowTitle;
        }

        /// <summary>
        /// show splash screen
        /// </summary>
        private void showSplashScreen()
        {
            SplashScreen splashscreen = new SplashScreen();
            WindowManager.centerWindow(splashscreen, 800, 400);
            splashscreen.Show();
            // Lets the splash screen paint before the wait blocks this thread.
            splashscreen.Dispatcher.Invoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            Thread.Sleep(2000);
            splashscreen.Close();
        }

        /// <summary>
        ///  Event handler for Closing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void handleCancelEvent(object sender, CancelEventArgs e)
        {
            object hasUnsavedDataValue = AppRegistry.getValue("hasUnsavedChanges");
            // A missing flag counts as "no unsaved changes". Shutdown ends the whole application,
            // not just this window.
            if (hasUnsavedDataValue == null || !((bool)hasUnsavedDataValue))
            {
                // no unsaved data, close the window
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                // notify user we are about to shutdown due to unsaved changes
                string message = Properties.Resources.messageBox_close_window_unsaved_changes_question;
                string title = Properties.Resources.messageBox_close_window_unsaved_changes_title;
                MessageBoxButton buttons = MessageBoxButton.OKCancel;
                MessageBoxImage icon = MessageBoxImage.Exclamation;
                MessageBoxResult result = MessageBox.Show(message, title, buttons, icon);

                // Any result other than OK cancels the close, including dismissing the box.
                if (result == MessageBoxResult.OK)
                {
                    // close the window 
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    // user did not approve closing the window
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Handle application update available
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void handleUpdateAvailableEvent(object sender, UpdateAvailableEventArgs e)
        {
            // Invoke creates and shows the dialog on the window's own thread, which WPF requires
            // for UI objects.
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateDialog dialog = new UpdateDialog(e.NewVersion, e.DownloadURL);
                dialog.Show();
            }));
        }
    }
}
