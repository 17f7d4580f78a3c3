/*
 * Builds a two-column user form in code, fills the role list from the controller and, unless
 * creating, preloads the stored user's name fields and role. save() follows the mode fixed at
 * construction: for deletion it asks for confirmation and deletes by id. Otherwise it validates
 * the inputs, marks failing fields with a red border and calls create or edit on the controller.
 * The password boxes are never preloaded, so on edit they start empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using lantetra.lib.controller;
using lantetra.lib.interfaces;
using lantetra.lib.role;
using lantetra.lib.user;

namespace lantetra.uc.backend
{
    /// <summary>
    /// User form of the backend: creates a user, or edits or deletes the one given. Uc_Backend's
    /// save button calls save().
    /// </summary>
    public class Uc_Backend_User : UserControl, ISaveable
    {
        /// <summary>
        /// Id of the user to edit or delete; 0 when creating, and then never read.
        /// </summary>
        private Controller _controller = null;
        private uint _userId = 0;
        private eMode _mode = eMode.CREATE_USER;

        private TextBox _textBoxUsername = new TextBox();
        private PasswordBox _passwordBoxPassword = new PasswordBox();
        private PasswordBox _passwordBoxRepeat = new PasswordBox();
        private TextBox _textBoxForename = new TextBox();
        private TextBox _textBoxSurename = new TextBox();
        private ComboBox _comboBoxRole = new ComboBox();
        private Grid _grid = new Grid();

        /// <summary>
        /// Creation form: no user id is needed, so 0 is passed and the stored-user lookup below is
        /// skipped.
        /// </summary>
        public Uc_Backend_User(Controller pController) : this(pController, 0, eMode.CREATE_USER)
        {
        }

        public Uc_Backend_User(Controller pController, uint pUserId, eMode pMode)
        {
            _controller = pController;
            _userId = pUserId;
            _mode = pMode;

            // Column 0 sizes to the widest label and column 1 holds the inputs at a fixed 250
            // pixels; rows are appended in call order, so username is row 0 and role is row 5.
            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(250) });
            addRow(lantetra.Properties.Resources.text_username, _textBoxUsername);
            addRow(lantetra.Properties.Resources.text_password, _passwordBoxPassword);
            addRow(lantetra.Properties.Resources.text_repeat_password, _passwordBoxRepeat);
            addRow(lantetra.Properties.Resources.text_forename, _textBoxForename);
            addRow(lantetra.Properties.Resources.text_surename, _textBoxSurename);
            addRow(lantetra.Properties.Resources.text_user_role, _comboBoxRole);
            Content = _grid;

            foreach (Role role in _controller.getRoles())
            {
                // The role id is kept in Tag, so save() and the preselection below read it back
                // without looking the role up by name.
                _comboBoxRole.Items.Add(new ComboBoxItem { Content = role.Name, Tag = role.ID });
            }
            _comboBoxRole.SelectedIndex = 0;

            if (_mode != eMode.CREATE_USER)
            {
                User user = _controller.getUserById(_userId);
                _textBoxUsername.Text = user.Name;
                _textBoxForename.Text = user.Forename;
                _textBoxSurename.Text = user.Surename;
                // Selects the item whose Tag equals the user's role id; if none matches, the first
                // role stays selected.
                foreach (ComboBoxItem item in _comboBoxRole.Items)
                {
                    if ((uint)item.Tag == user.RoleID)
                    {
                        _comboBoxRole.SelectedItem = item;
                    }
                }
            }

            // A user to delete is only shown.
            _grid.IsEnabled = (_mode != eMode.DELETE_USER);
        }

        /// <summary>
        /// Appends an auto-height row with the label in column 0 and pControl in column 1; the
        /// 2-pixel top and bottom margin spaces the inputs.
        /// </summary>
        private void addRow(string pLabel, Control pControl)
        {
            _grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            int row = _grid.RowDefinitions.Count - 1;

            Label label = new Label() { Content = pLabel };
            Grid.SetRow(label, row);
            _grid.Children.Add(label);

            pControl.Margin = new Thickness(0, 2, 0, 2);
            Grid.SetRow(pControl, row);
            Grid.SetColumn(pControl, 1);
            _grid.Children.Add(pControl);
        }

        /// <summary>
        /// Returns true when the user was created, changed or deleted. On edit an empty password
        /// keeps the old one.
        /// </summary>
        public bool save()
        {
            bool saved = false;

            if (_mode == eMode.DELETE_USER)
            {
                MessageBoxResult result = MessageBox.Show(lantetra.Properties.Resources.messageBox_delete_user_question, lantetra.Properties.Resources.messageBox_delete_user_title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    saved = _controller.deleteUser(_userId);
                }
            }
            else
            {
                string username = _textBoxUsername.Text.Trim();
                string password = _passwordBoxPassword.Password;
                // With no selected item roleId is 0, which blocks saving below without marking any
                // field.
                uint roleId = (_comboBoxRole.SelectedItem is ComboBoxItem) ? (uint)((ComboBoxItem)_comboBoxRole.SelectedItem).Tag : 0;

                bool passwordsMatch = (password == _passwordBoxRepeat.Password);
                // Example: creating with the password "  " gives false and a red password box;
                // editing with both boxes empty passes, since two empty strings match.
                bool passwordGiven = (password.Trim() != String.Empty) || (_mode == eMode.EDIT_USER);
                // The first box is marked for a mismatch or a missing password, the repeat box
                // only for a mismatch, so the two marks can differ.
                markInvalid(_passwordBoxPassword, !(passwordsMatch && passwordGiven));
                markInvalid(_passwordBoxRepeat, !passwordsMatch);
                markInvalid(_textBoxUsername, username == String.Empty);

                if (passwordsMatch && passwordGiven && username != String.Empty && roleId != 0)
                {
                    if (_mode == eMode.CREATE_USER)
                    {
                        saved = _controller.createUser(username, password, _textBoxForename.Text, _textBoxSurename.Text, roleId);
                        // A taken username is the only reason create fails.
                        markInvalid(_textBoxUsername, !saved);
                    }
                    else
                    {
                        saved = _controller.editUser(_userId, username, password, _textBoxForename.Text, _textBoxSurename.Text, roleId);
                    }
                }
            }

            // Password boxes are cleared after any success; the text fields only after creation,
            // so an edit keeps the saved values shown.
            if (saved)
            {
                _passwordBoxPassword.Clear();
                _passwordBoxRepeat.Clear();
                if (_mode == eMode.CREATE_USER)
                {
                    _textBoxUsername.Clear();
                    _textBoxForename.Clear();
                    _textBoxSurename.Clear();
                }
            }

            return saved;
        }

        /// <summary>
        /// ClearValue drops the local red brush so the border from the style or theme returns,
        /// instead of a fixed colour being set.
        /// </summary>
        private void markInvalid(Control pControl, bool pInvalid)
        {
            if (pInvalid)
            {
                pControl.BorderBrush = Brushes.Red;
            }
            else
            {
                pControl.ClearValue(Control.BorderBrushProperty);
            }
        }
    }
}
