/*
 * Runs the backend screen for user administration. An action combo box picks creating, editing or
 * deleting a user, and a user-list combo box picks which user. The action area then shows a
 * Uc_Backend_User control in the matching mode. For edit and delete, changing either selection
 * replaces the action area's content and rebuilds the user list from the controller. Save calls
 * save on whichever ISaveable control is shown, then refreshes one list entry or the whole list
 * depending on the action. The backend button returns to the login screen with the stored
 * credentials.
 */
using lantetra.lib.controller;
using lantetra.lib.user;
using lantetra.uc.backend;
using lantetra.uc.button;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using SQLite.Net;

namespace lantetra
{
    /// <summary>
    /// Interaktionslogik für UserControl_Backend.xaml
    /// </summary>
    public partial class Uc_Backend : UserControl
    {
        /// <summary>
        /// Kept so that logout can hand the same connection to the new login screen.
        /// </summary>
        private SQLiteConnection _dbConnection = null;

        /// <summary>
        /// Created from the connection in the constructor and passed to every Uc_Backend_User this
        /// screen shows.
        /// </summary>
        private lantetra.lib.controller.Controller _controller = null;

        /// <summary>
        /// Created once and kept, because save unlocks it and the action handler assigns its click
        /// handler again.
        /// </summary>
        private ButtonExeliqo _buttonSave = new ButtonSave();
        private String    _username       = String.Empty;
        private String    _password       = String.Empty;
        /// <summary>
        /// Set only after _controller exists. Both selection handlers do nothing while it is false,
        /// so selection events raised earlier, such as during InitializeComponent, never build
        /// controls with a null controller.
        /// </summary>
        private Boolean     _initialized    = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public Uc_Backend(String pUsername, String pPassword, SQLiteConnection pDbConnection)
        {
            InitializeComponent();

            // The credentials are only stored here and passed back to Uc_Login on logout.
            _username       = pUsername;
            _password       = pPassword;
            _dbConnection   = pDbConnection;

            _controller     = new lantetra.lib.controller.Controller(pDbConnection);

            //--> BACKEND
            ButtonExeliqo buttonBackend = new ButtonBackend();

            buttonBackend.assignButtonClickEventHandler(
                new ButtonExeliqo.ButtonExeliqoClickEventHandler(this.buttonBackendClick));

            // The backend button appears locked in its active color, marking the current screen;
            // clicking it only logs out.
            buttonBackend.ButtonStateLocked = true;
            buttonBackend.ColorCurrent = buttonBackend.ColorActive;

            //assign button to position within grid
            Grid.SetRow(buttonBackend, 1);
            Grid.SetColumn(buttonBackend, 0);

            //add button to grid's children
            Grid_Content.Children.Add(buttonBackend);

            //--> SAVE
            this._buttonSave.assignButtonClickEventHandler(
                new ButtonExeliqo.ButtonExeliqoClickEventHandler(this.save));

            //assign button to position within dock panel
            Grid.SetRow(this._buttonSave, 2);
            Grid.SetColumn(this._buttonSave, 2);

            //add button to grid's children
            this.DockPanel_BottomRight.Children.Add(this._buttonSave);

            // Initialized.
            this._initialized = true;

            //--> USER CONTROLS
            this.cc_action.Content = new lantetra.uc.backend.Uc_Backend_User(this._controller);

            // Labels.
            this.Label_Action.Content = lantetra.Properties.Resources.text_action;
            this.Label_User.Content = lantetra.Properties.Resources.text_user;

            // Actions.
            this.initActionList();
        }
        /// <summary>
        /// Fills the action combo box. Each item's Tag is an unsigned code that save and the
        /// selection handlers parse back: 0 for create, 1 for edit, 2 for delete. The create item
        /// starts selected, matching the creation control the constructor puts in the action area.
        /// </summary>
        private void initActionList()
        {
            // Option/Case: 1.0
            ComboBoxItem comboBoxItemOfOption10 = new ComboBoxItem { Tag = 0u, Content = lantetra.Properties.Resources.text_create_user, IsSelected = true };

            this.ComboBox_BackendActions.Items.Add(comboBoxItemOfOption10);

            // Option/Case: 1.1
            ComboBoxItem comboBoxItemOfOption11 = new ComboBoxItem { Tag = 1u, Content = lantetra.Properties.Resources.text_edit_user };

            this.ComboBox_BackendActions.Items.Add(comboBoxItemOfOption11);

            // Option/Case: 1.2
            ComboBoxItem comboBoxItemOfOption12 = new ComboBoxItem { Tag = 2u, Content = lantetra.Properties.Resources.text_delete_user };

            this.ComboBox_BackendActions.Items.Add(comboBoxItemOfOption12);
        }

        /// <summary>
        /// Changes content back to login screen
        /// </summary>
        private void buttonBackendClick
            (object sender, EventArgs e)
        {
            this.logout();
        }

        /// <summary>
        /// Replaces the hosting MainWindow's whole content with a new login screen, passing back
        /// the connection and the stored username and password.
        /// </summary>
        private void logout()
        {
            // Get parent MainWindow
            MainWindow mainWindow = this.Parent as MainWindow;

            // Switch content back to login screen
            mainWindow.Content = new Uc_Login(this._dbConnection, this._username, this._password);
        }

        /// <summary>
        /// Saves the content of the selected action
        /// </summary>
        private void save(object sender, EventArgs e)
        {
            // Action specific handling
            if (this.cc_action.Content is lantetra.lib.interfaces.ISaveable)
            {
                // Get action mode from combo-box.
                UInt32 eActionMode = 0;

                // The selected action's Tag is parsed through its string form. With no selection
                // the mode stays 0, which has no follow-up below.
                ComboBoxItem comboBoxItemActionSelected = (ComboBoxItem)ComboBox_BackendActions.SelectedItem;
                if (comboBoxItemActionSelected != null)
                {
                    eActionMode = UInt32.Parse(comboBoxItemActionSelected.Tag.ToString());
                }
                else { }

                // Save based on action content.
                if ((this.cc_action.Content as lantetra.lib.interfaces.ISaveable).save())
                {
                    // The follow-up runs only when save reports success; for mode 0 (create)
                    // nothing more happens here.
                    switch (eActionMode)
                    {
                        case 1:
                            // Get selected user from combo-box.
                            UInt32 uUserId = 0;

                            ComboBoxItem comboBoxItemUserSelected = (ComboBoxItem)ComboBox_BackendUserList.SelectedItem;
                            if (comboBoxItemUserSelected != null)
                            {
                                uUserId = UInt32.Parse(comboBoxItemUserSelected.Tag.ToString());
                            }
                            else { }

                            // Update user list item.
                            lantetra.lib.user.User oUserSelected = this._controller.getUserById(uUserId);

                            // On edit, the selected list entry is updated in place from a fresh
                            // lookup. For example, after saving the user with id 5 under a new
                            // name, the entry tagged 5 shows that name without rebuilding the
                            // list.
                            comboBoxItemUserSelected.Content = oUserSelected.Name;

                            break;

                        // On delete, the action area is cleared and the list is rebuilt from the
                        // controller's current users, which selects the placeholder again.
                        case 2:
                            // Remove user control.
                            this.cc_action.Content = new UserControl();

                            // Update user list.
                            this.initUserList();

                            break;
                    }
                }
                else { }
            }
            else { }

            // Notify button of saving success.
            this._buttonSave.notifyButtonClickEventHandled();

            // Unlock button.
            this._buttonSave.ButtonStateLocked = false;
        }

        /// <summary>
        /// Reacts to a new action. Create shows a creation control and hides the user list. Edit
        /// and delete clear the action area and show a rebuilt user list, leaving the actual edit
        /// or delete control to the user-list handler. The save handler is assigned again in every
        /// case.
        /// </summary>
        private void ComboBox_BackendActions_SelectionChanged
            ( object sender
            , System.Windows.Controls.SelectionChangedEventArgs e
            )
        {
            if (this._initialized)
            {
                // Get selected action from combo-box.
                UInt32 eActionMode = 0;

                ComboBoxItem comboBoxItemSelected = (ComboBoxItem)ComboBox_BackendActions.SelectedItem;
                if (comboBoxItemSelected != null)
                {
                    // For example, the edit item has Tag 1u, whose string "1" parses to 1 and
                    // selects the edit-and-delete branch.
                    eActionMode = UInt32.Parse(comboBoxItemSelected.Tag.ToString());
                }
                else { }

                // Action specific handling.
                switch (eActionMode)
                {
                    case 0:
                    // Unknown codes fall back to the creation view, and so does no selection,
                    // which leaves the mode at 0.
                    default:
                        // Show ui control for user creation.
                        this.cc_action.Content = new lantetra.uc.backend.Uc_Backend_User(this._controller);
                        this.StackPanel_BackendUserList.Visibility = Visibility.Hidden;

                        // Set save button save user handling.
                        this._buttonSave.assignButtonClickEventHandler(
                            new ButtonExeliqo.ButtonExeliqoClickEventHandler(this.save));
                        break;
                    case 1:
                    case 2:
                        // Remove user control.
                        this.cc_action.Content = new UserControl();

                        this.initUserList();

                        // Set save button save user handling.
                        this._buttonSave.assignButtonClickEventHandler(
                            new ButtonExeliqo.ButtonExeliqoClickEventHandler(this.save));
                        break;
                    // Code 99 logs out; initActionList adds no item with that tag.
                    case 99:
                        this.logout();
                        break;
                }
            }
            else { }
        }

        /// <summary>
        /// Rebuilds the user list: a placeholder entry with Tag 0 comes first, then one entry per
        /// user tagged with its ID. The placeholder is then selected and the panel made visible.
        /// </summary>
        private void initUserList()
        {
            // Get user list.
            List<lantetra.lib.user.User> uUsers = this._controller.getUsers();

            // Add to combobox
            this.ComboBox_BackendUserList.Items.Clear();

            // This Tag is an int rather than a uint; the handlers still read it because they parse
            // Tag.ToString().
            ComboBoxItem comboBoxItemNoUser = new ComboBoxItem { Content = "Select user...", Tag = 0 };

            this.ComboBox_BackendUserList.Items.Add(comboBoxItemNoUser);

            foreach (lib.user.User uUser in uUsers)
            {
                ComboBoxItem comboBoxItemUser = new ComboBoxItem { Content = uUser.Name, Tag = uUser.ID };

                this.ComboBox_BackendUserList.Items.Add(comboBoxItemUser);
            }

            // Selecting the placeholder runs ComboBox_BackendUserList_SelectionChanged with id 0.
            this.ComboBox_BackendUserList.SelectedIndex = 0;
            this.StackPanel_BackendUserList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the control for the chosen user. If userExists accepts the id, the current action
        /// picks the mode: delete for code 2, edit for code 1 or anything else. Otherwise the
        /// action area is emptied.
        /// </summary>
        private void ComboBox_BackendUserList_SelectionChanged
            ( object sender
            , System.Windows.Controls.SelectionChangedEventArgs e
            )
        {
            if (this._initialized)
            {
                // Get selected user id.
                UInt32 uUserId = 0;

                ComboBoxItem comboBoxItemSelectedUser = (ComboBoxItem)ComboBox_BackendUserList.SelectedItem;
                if (comboBoxItemSelectedUser != null)
                {
                    uUserId = UInt32.Parse(comboBoxItemSelectedUser.Tag.ToString());
                }
                else { }

                if (this._controller.userExists(uUserId))
                {
                    // Get selected action from combo-box.
                    UInt32 eActionMode = 0;

                    // The same local is reused here for the action combo box's selected item, not
                    // the user entry.
                    comboBoxItemSelectedUser = (ComboBoxItem)ComboBox_BackendActions.SelectedItem;
                    if (comboBoxItemSelectedUser != null)
                    {
                        eActionMode = UInt32.Parse(comboBoxItemSelectedUser.Tag.ToString());
                    }
                    else { }

                    // Action specific handling.
                    switch (eActionMode)
                    {
                        case 2:
                            // Show ui control for user deletion.
                            this.cc_action.Content = new lantetra.uc.backend.Uc_Backend_User(this._controller, uUserId, eMode.DELETE_USER);
                            break;
                        case 1:
                        default:
                            // Show ui control for user editing.
                            this.cc_action.Content = new lantetra.uc.backend.Uc_Backend_User(this._controller, uUserId, eMode.EDIT_USER);
                            break;
                    }
                }
                else
                {
                    // An id that userExists rejects leaves only an empty control in the action
                    // area.
                    this.cc_action.Content = new UserControl();
                }
            }
            else{ }
        }
    }
}
