/*
 * Shows the login form on a shared SQLite connection, checks the typed credentials through the
 * Controller and then replaces the hosting MainWindow's content with the next screen. A successful
 * check records the user level in AppRegistry and then goes through handleLoginRequest. Admin
 * users, or anyone using the master password, first get a backend button and a rebound login
 * button. Everyone else goes straight to login(), which opens the main menu or, for production
 * level, the ECG test module. The second constructor runs that same path once on load with the
 * credentials it was given, and update notices appear as version text and a link.
 */
using lantetra.lib.app_registry;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.registry_manager;
using _velrobex.lib.utilities;
using lantetra.Properties;
using lantetra.uc.button;
using _velrobex.lib.application_update_manager;
using SQLite.Net;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace lantetra
{
    /// <summary>
    /// Interaction logic for Uc_Login.xaml
    /// </summary>
    public partial class Uc_Login : UserControl
    {
        /// <summary>
        /// Kept so the same open connection can be handed to every screen this control opens next;
        /// the Controller built in init wraps the same connection.
        /// </summary>
        private SQLiteConnection _dbConnection = null;

        private Controller _controller = null;

        /// <summary>
        /// Opaque red (alpha 255, RGB 255/51/51) marks both input boxes after a failed login;
        /// _colorNeutral is opaque white and restores them.
        /// </summary>
        private SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb((byte)255, (byte)255, (byte)51, (byte)51));
        private SolidColorBrush _colorNeutral = new SolidColorBrush(Color.FromArgb((byte)255, (byte)255, (byte)255, (byte)255));
        /// <summary>
        /// Declared as the base button type; init binds it to button_Login_Click, and
        /// handleLoginRequest may later bind it to buttonLoginClick.
        /// </summary>
        private ButtonExeliqo _buttonLogin = new ButtonLogin(); 

        /// <summary>
        /// Added to Grid_Parent only after an admin or master-password request, at row 1, column 2.
        /// </summary>
        private ButtonExeliqo _buttonBackend = new ButtonBackend();

        /// <summary>
        /// Filled only after a successful check or by the second constructor, and passed on to
        /// Uc_Backend.
        /// </summary>
        private string _currentUsername = String.Empty;
        private string _currentPassword = String.Empty;
        /// <summary>
        /// Once true, a later request without the master password skips the admin test and goes to
        /// login().
        /// </summary>
        private bool _adminLoginRequestSent = false; // prevents adding the button if called twice

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pDbConnection"></param>
        public Uc_Login(SQLiteConnection pDbConnection)
        {
            init(pDbConnection);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pDbConnection"></param>
        /// <param name="pUsername"></param>
        /// <param name="pPassword"></param>
        public Uc_Login(SQLiteConnection pDbConnection, string pUsername, string pPassword)
        {
            // Set before init so that init copies them into the username and password boxes.
            _currentUsername = pUsername;
            _currentPassword = pPassword;
             
            init(pDbConnection);
            // Declared first so the lambda can refer to itself and unsubscribe, so the request
            // runs on the first Loaded only; it calls handleLoginRequest directly, so
            // Controller.login is never asked about these credentials.
            RoutedEventHandler onLoaded = null;
            onLoaded = (s, e) => { this.Loaded -= onLoaded; handleLoginRequest(); };
            this.Loaded += onLoaded;
        }

        /// <summary>
        /// Init method
        /// </summary>
        /// <param name="pDbConnection"></param>
        private void init(SQLiteConnection pDbConnection)
        {
            // Must run before any named element (text boxes, text blocks, Grid_Content) is touched
            // below.
            InitializeComponent();

            this.textBox_Username.Text = _currentUsername;
            this.passwordBox_Password.Password = _currentPassword;

            // === === ===
            // Set strings according to language
            // === === ===

            // textblocks
            this.TextBlock_Username.Text = Properties.Resources.text_username;
            this.TextBlock_Password.Text = Properties.Resources.text_password;
            this.TextBlock_RememberMe.Text = Properties.Resources.text_remember_me;

            // Set member references        
            _dbConnection = pDbConnection;
            // Every credential, admin and user-level query in this control goes through this
            // controller.
            _controller = new Controller(pDbConnection);

            // === === ===
            // Adjust languages in comboboxes
            // === === ===           
            initLanguages();

            // === === ===
            // Set login button
            // === === ===

            _buttonLogin.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(button_Login_Click));
            Grid.SetRow(_buttonLogin, 0);
            Grid.SetColumn(_buttonLogin, 4);
            Grid_Content.Children.Add(_buttonLogin);

            // Runs last because it may overwrite the credentials just copied into the fields, and
            // it needs _controller.
            initLoginForm();
            
        }

        private void initLoginForm()
        {
            // Only when no username was given: if a login with the default admin credentials
            // succeeds, those credentials are prefilled so a single click signs in.
            if (String.IsNullOrEmpty(_currentUsername) && defaultAdminUserExists())
            {                    
                this.textBox_Username.Text = "admin";
                this.passwordBox_Password.Password = "password";
            }
            else
            {
                // do nothing
            }
        }

        private void initLanguages()
        {
            // nothing to do here
        }

        /// <summary>
        /// Called on focus and on every key press, so the red error marking disappears as soon as
        /// the user edits.
        /// </summary>
        private void resetFormElements()
        {
            textBox_Username.Background = _colorNeutral;
            passwordBox_Password.Background = _colorNeutral;
        }

        /**************************************************
          *                                                *
          *   Events                                       *
          *                                                *
          **************************************************/

        /// <summary>
        /// event: textBox got focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_Username_GotFocus(object sender, RoutedEventArgs e)
        {
            resetFormElements();
        }

        /// <summary>
        /// event: passwor got focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordBox_Password_GotFocus(object sender, RoutedEventArgs e)
        {
            resetFormElements();
        }

        /// <summary>
        /// event: login button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Login_Click(object sender, EventArgs e)
        {
            // Both button calls below run after the request, even when it has already switched the
            // window content.
            sendLoginRequest();
            
            _buttonLogin.notifyButtonClickEventHandled();
            this._buttonLogin.unlockButtonState();
        }

        /// <summary>
        /// Login user
        /// </summary>
        private void login()
        {
            UserControl newUc = null;

            // Read from RegistryManager, not from the AppRegistry value written in
            // sendLoginRequest.
            UserLevel level = RegistryManager.getUserLevel();
            if(level == UserLevel.PRODUCTION)
            {
                // Production users skip the menu and land directly in the ECG test module; every
                // other level gets Uc_Main.
                newUc = new Uc_ModuleMain(_dbConnection, VelrobexModule.MODULE_TEST_ECG);
            }
            else
            {
                newUc = new Uc_Main(_dbConnection);
            }
            

            // switch window            
            (this.Parent as MainWindow).Content = newUc;
        }

        /// <summary>
        /// event: button clicked (login)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonLoginClick(object sender, EventArgs e)
        {
            // Reached only after handleLoginRequest rebound the login button, so it enters without
            // checking the credentials again.
            _buttonLogin.notifyButtonClickEventHandled();
            login();
        }

        /// <summary>
        /// event: button clicked  (backend)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBackendClick(object sender, EventArgs e)
        {
            // Uc_Backend receives the username and password stored by the last successful check,
            // or the ones given to the second constructor.
            _buttonBackend.notifyButtonClickEventHandled();
            
            // start backend
            (this.Parent as MainWindow).Content = new Uc_Backend(_currentUsername, _currentPassword, _dbConnection);
        }

        /// <summary>
        /// Handle login and add backend button if admin
        /// </summary>
        private void handleLoginRequest()
        {
            // add backend button
            if ((!_adminLoginRequestSent && _controller.userIsAdmin(textBox_Username.Text)) || masterAccess(_currentPassword))
            {
                // Example: an admin enters credentials and clicks. The flag becomes true, the
                // backend button appears and entry waits for a second click. A later Return press
                // with the same account fails the first test and, unless the master password is in
                // use, calls login().
                _adminLoginRequestSent = true;
                // The Contains check stops a repeated request, such as the master password entered
                // again, from adding the button or binding handlers a second time.
                if (!Grid_Parent.Children.Contains(this._buttonBackend))
                {
                    // The credentials are checked: the next click on login enters directly.
                    _buttonLogin.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonLoginClick));
                    _buttonBackend.assignButtonClickEventHandler(new ButtonExeliqo.ButtonExeliqoClickEventHandler(buttonBackendClick));
                    Grid.SetRow(_buttonBackend, 1);
                    Grid.SetColumn(_buttonBackend, 2);
                    Grid_Parent.Children.Add(_buttonBackend);
                }
                else
                {
                    // do nothing
                }
            }
            else
            {
                // Non-admin users go straight to the next screen.
                login();
            }
        }

        /// <summary>
        /// Password check
        /// </summary>
        /// <param name="pPassword"></param>
        /// <returns></returns>
        private bool masterAccess(String pPassword)
        {
            // Compares the output of Utilities.getEncryptedPassword for the given text with a
            // fixed string; a match passes sendLoginRequest and shows the backend button even when
            // no account matched.
            return Utilities.getEncryptedPassword(pPassword) == "MASTER_PASSWORD_HASH_PLACEHOLDER";
        }

        /// <summary>
        /// // Check if default admin user exists in db
        /// </summary>
        /// <returns></returns>
        private bool defaultAdminUserExists()
        {
            // Tries a real login with the default admin credentials and remember-me off; an id of
            // 0 is treated as no match, so any other id means the account still has these
            // credentials.
            uint accountId = _controller.login("admin", "password", false);
            return accountId != 0;
        }

        /// <summary>
        /// Send a login request
        /// </summary>        
        private void sendLoginRequest()
        {
            string username = textBox_Username.Text;
            string password = passwordBox_Password.Password;
            // IsChecked is a nullable bool, so the indeterminate state (null) counts as unchecked.
            bool rememberMe = CheckBox_RememberMe.IsChecked == true ? true : false;

            uint accountId = _controller.login(username, password, rememberMe);

            // When only the master password matches, accountId stays 0, and that 0 is what
            // getUserLevel receives below.
            if (accountId > 0 || masterAccess(password))
            {
                // store in member variables for modules that need them (like Backend => Running data collection)
                _currentUsername = username;
                _currentPassword = password;

                // Stored under the key "UserLevel", the text that nameof yields.
                AppRegistry.setValue(nameof(UserLevel), _controller.getUserLevel(accountId));

                handleLoginRequest();
            }
            else
            {
                // login went wrong
                textBox_Username.Background = _colorError;
                // resetFormElements clears this marking on the next focus or key press.
                passwordBox_Password.Background = _colorError;
            }
        }

        /// <summary>
        /// Event: user control loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the username box when the form appears.
            this.textBox_Username.Focus();
        }

        /// <summary>
        /// Event: key down pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginFormElementKeyDown(object sender, KeyEventArgs e)
        {
            resetFormElements();

            switch (e.Key)
            {
                // Return submits from either field like the login button, but without the button's
                // notify and unlock calls.
                case Key.Return:
                    sendLoginRequest();
                    break;
                default: break;
            }
        }

        private void OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the absolute URI with its default handler;
            // marking the event handled stops further processing of the navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private void LoginFormElementKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return is ignored here because KeyDown has already sent the request.
                case Key.Return:
                    break;
                default:
                    // Queried on every other key release, so the checkbox and password follow the
                    // username as it is typed; accounts that need no password get remember-me
                    // checked and eight dashes in the password box.
                    if(_controller.userRequiresPassword(textBox_Username.Text))
                    {
                        this.CheckBox_RememberMe.IsChecked = false;
                    }
                    else
                    {
                        this.CheckBox_RememberMe.IsChecked = true;
                        this.passwordBox_Password.Password = "--------";
                    }                    
                    break;
            }
        }

        /// <summary>
        /// Event: application update available handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void handleUpdateAvailableEvent(object sender, UpdateAvailableEventArgs e)
        {
            // Dispatcher.Invoke runs the changes on this control's UI thread and blocks until they
            // finish, so the event can be raised from another thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.version_text_login.Text = e.NewVersion.ToString();
                // A null URL leaves the link's current target in place while the version text is
                // still shown.
                if (e.DownloadURL != null)
                {
                    this.version_link_login.NavigateUri = e.DownloadURL;
                }
                this.TextBlock_UpdateInfo.Visibility = Visibility.Visible;
            }));
        }
    }
}
