using System;
using System.Threading;

using lantetra.lib.exception;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.lib.interfaces;
using System.Windows.Controls.Primitives;
using lantetra.lib.registry_manager;
using lantetra.uc.button;
using _velrobex.lib.utilities;
using lantetra.lib.project;

namespace lantetra.uc.content
{
    /// <summary>
    /// Single-device programming panel with a series mode. The series button toggles between SINGLE
    /// and SINGLE_REPEAT, and the read button's on/off state records which mode is active. In
    /// series mode, a background observer polls _numProgrammedEcgs every 100 ms and shows the
    /// running count. When the count equals the number typed into the text box, it shows a message
    /// box. Production users then get a fresh empty project and programming view; other users are
    /// switched back to single mode. destruct stops the observer before the base cleanup.
    /// </summary>
    class Uc_Ecg_ProgrammingSingle : Uc_Ecg_ProgrammingAction, IDestructable
    {
        #region Fields

        /// <summary>
        /// Static fields, so all instances share one observer thread and one flag.
        /// </summary>
        private static Thread   _thObserve      = null;
        private static bool     _isObserving    = false;

        TextBox _textBoxNumDevicesInfotext      = null;
        TextBox _textBoxNumDevices              = null;
        ButtonExeliqo _buttonProgramSeries      = null;
        #endregion

        #region Constructors

        public Uc_Ecg_ProgrammingSingle(EcgController pController) : base(pController)
        {

            // Production users get only this row and button row. Other levels also get read and
            // verify buttons, placed in a second button row.
            addRow();
            addSpacing();
            addButtonRow();
            
            // program series button
            _buttonProgramSeries = new ButtonProgramSeries();
            Grid.SetColumn(_buttonProgramSeries, 2);
            Grid.SetRow(_buttonProgramSeries, 0);
            _buttonProgramSeries.assignButtonClickEventHandler(repeatOperationClickEventHandler);
            Grid_ProgrammingAction.Children.Add(_buttonProgramSeries);

            // num ECGs infotext textbox
            _textBoxNumDevicesInfotext = new TextBox()
            {
                Text                    = Properties.Resources.text_number_of_ecgs,
                HorizontalAlignment     = HorizontalAlignment.Left,
                Margin                  = new Thickness(55, 0, 0, 0),
                Background              = Brushes.Black,
                Foreground              = Brushes.White,
                IsReadOnly              = true,
                FontSize                = Properties.Settings.Default.FontSize
            };
            Grid.SetColumn(_textBoxNumDevicesInfotext, 0);
            Grid.SetRow(_textBoxNumDevicesInfotext, 0);
            Grid_ProgrammingAction.Children.Add(_textBoxNumDevicesInfotext);

            // num ECGs textbox
            _textBoxNumDevices = new TextBox()
            {
                FontSize                = Properties.Settings.Default.FontSize,
                Width                   = 45,
                HorizontalContentAlignment   = HorizontalAlignment.Right,
                Margin                  = new Thickness(0),
                HorizontalAlignment     = HorizontalAlignment.Left
            };
            Grid.SetColumn(_textBoxNumDevices, 0);
            Grid.SetRow(_textBoxNumDevices, 0);
            Grid_ProgrammingAction.Children.Add(_textBoxNumDevices);


            UserLevel userLevel = RegistryManager.getUserLevel();
            // The PRODUCTION branch adds nothing.
            if (userLevel == UserLevel.PRODUCTION)
            {
            }
            else
            {
                addSpacing();
                addButtonRow();

                _buttonRead.assignButtonClickEventHandler(read);

                Grid.SetColumn(_buttonRead, 4);
                Grid.SetColumnSpan(_buttonRead, 3);
                Grid.SetRow(_buttonRead, 2);
                Grid.SetRowSpan(_buttonRead, 5);
                Grid_ProgrammingAction.Children.Add(_buttonRead);


                _buttonVerify.assignButtonClickEventHandler(verify);

                Grid.SetColumn(_buttonVerify, 0);
                Grid.SetColumnSpan(_buttonVerify, 3);
                Grid.SetRow(_buttonVerify, 8);
                Grid.SetRowSpan(_buttonVerify, 5);
                Grid_ProgrammingAction.Children.Add(_buttonVerify);
            }


            _buttonWrite.assignButtonClickEventHandler(write);

            Grid.SetColumn(_buttonWrite, 0);
            Grid.SetColumnSpan(_buttonWrite, 3);
            Grid.SetRow(_buttonWrite, 2);
            Grid.SetRowSpan(_buttonWrite, 5);
            Grid_ProgrammingAction.Children.Add(_buttonWrite);
        }

        #endregion
        #region EventHandler

        /// <summary>
        /// The read button is toggled first, and its new state picks the branch. On means leaving
        /// series mode; off means entering it.
        /// </summary>
        private void repeatOperationClickEventHandler(Object sender, EventArgs e)
        {
            unlockProgrammingButtons();
            _buttonRead.toggle();

            if (_buttonRead.isOn())
            {
                _buttonVerify.on();
                _buttonWrite.on();
                _programmingMode = ProgrammingMode.SINGLE;
                _buttonProgramSeries.unlockButtonState();
                _buttonProgramSeries.TextBlock_ButtonName.Text = Properties.Resources.Button_ProgramSeries;
                // The observer is stopped first. The loop that follows blocks the calling thread,
                // polling every 10 ms, until the running action finishes.
                stopObserving();

                // wait until seriesProgramming is finished before changing infotext
                while (_actionOngoing) { Thread.Sleep(10); }

                // Makes the device count editable again and restores the layout used in single
                // mode.
                _textBoxNumDevices.IsReadOnly = false;
                _textBoxNumDevices.Background = Brushes.White;
                _textBoxNumDevices.Foreground = Brushes.Black;
                _textBoxNumDevices.FontSize   = Properties.Settings.Default.FontSize;
                _textBoxNumDevices.Width = 45;
                _textBoxNumDevicesInfotext.Margin = new Thickness(55, 0, 0, 0);

                _textBoxNumDevicesInfotext.Background = Brushes.Black;
                _textBoxNumDevicesInfotext.Foreground = Brushes.White;
                _textBoxNumDevicesInfotext.Text = Properties.Resources.text_number_of_ecgs;
                _textBoxNumDevicesInfotext.IsReadOnly = true;
                _textBoxNumDevicesInfotext.FontSize = Properties.Settings.Default.FontSize;
            }
            else
            {
                // The counter is reset before the new observer starts, so the count begins at 0.
                _numProgrammedEcgs = 0;
                _buttonProgramSeries.notifyButtonClickEventHandled();
                _buttonProgramSeries.TextBlock_ButtonName.Text = Properties.Resources.text_program_series_abort;
                _programmingMode = ProgrammingMode.SINGLE_REPEAT;
                // Stopping first ensures only one observer thread runs.
                stopObserving();
                startObserving();

                _textBoxNumDevicesInfotext.Margin = new Thickness(45, 0, 0, 0);
                _textBoxNumDevicesInfotext.FontSize = 15;

                // The entry is rewritten to the value stringToPosInt returns, which is the value
                // the completion check compares against, and the box is locked for the series.
                _textBoxNumDevices.Text = Utilities.stringToPosInt(_textBoxNumDevices.Text).ToString();
                _textBoxNumDevices.IsReadOnly = true;
                _textBoxNumDevices.Background = Brushes.Black;
                _textBoxNumDevices.Foreground = Brushes.White;
                _textBoxNumDevices.FontSize = 15;
                _textBoxNumDevices.Width = 55;
            }
        }

        #endregion

        #region thObserve

        private void startObserving()
        {
            // The flag is set before the thread starts, because thObserve exits as soon as it
            // reads false. A background thread does not keep the process alive.
            _isObserving = true;
            _thObserve = new Thread(thObserve);
            _thObserve.IsBackground = true;
            _thObserve.Start();
        }

        private void stopObserving()
        {
            // After the flag is cleared, the caller spins until the thread has exited. That can
            // take up to one 100 ms sleep of the observer.
            _isObserving = false;
            while (_thObserve != null && _thObserve.IsAlive)
            {
                Thread.Sleep(1);
            }
            _thObserve = null;
        }

        /// <summary>
        /// Called from thObserve, so the message box blocks the observer thread until the user
        /// dismisses it. The follow-up calls are posted to the UI thread.
        /// </summary>
        private void seriesProgrammingCompletedEventHandler()
        {
            string text = Properties.Resources.messageBox_seriesProgrammingCompleted_text;
            string caption = Properties.Resources.messageBox_seriesProgrammingCompleted_title;
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Asterisk;

            MessageBoxResult result = MessageBox.Show(text, caption, button, icon);

            UserLevel userLevel = RegistryManager.getUserLevel();
            if (userLevel == UserLevel.PRODUCTION)
            {
                // The three calls are posted separately and run in this order: clear navigation,
                // create an empty project, load the programming view.
                Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.clearNavi()));
                Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.createEmptyProject()));
                Dispatcher.BeginInvoke(new dispatcherCallback(() => _controller.loadView(View.VIEW_ECG_PROGRAMMING)));
            }
            else
            {
                // Toggles back through the series button handler, which switches to single mode
                // and stops this observer.
                Dispatcher.BeginInvoke(new dispatcherCallback(() => repeatOperationClickEventHandler(null, null)));
            }
        }

        private void thObserve()
        {
            // -1 never matches a count, so the first loop always shows the count and checks for
            // completion.
            int numProgrammedEcgs_old = -1;

            while (_isObserving)
            {
                if (_numProgrammedEcgs != numProgrammedEcgs_old)
                {
                    numProgrammedEcgs_old = _numProgrammedEcgs;
                    // The lambda reads _numProgrammedEcgs when it runs, which may be later than
                    // this check.
                    Dispatcher.BeginInvoke(new dispatcherCallback(() => _textBoxNumDevicesInfotext.Text = " /  " + _numProgrammedEcgs.ToString()));

                    bool seriesProgrammingCompleted = false;
                    // The text box can only be read on the UI thread; the wait is capped at 100
                    // ms, and if it runs out the completion check is repeated on the next loop.
                    System.Windows.Threading.DispatcherOperationStatus checkStatus = Dispatcher.BeginInvoke(new dispatcherCallback(() => 
                    {
                        seriesProgrammingCompleted = _numProgrammedEcgs == Utilities.stringToPosInt(_textBoxNumDevices.Text);
                    })).Wait(new TimeSpan(0,0,0,0,100));
                    if (checkStatus != System.Windows.Threading.DispatcherOperationStatus.Completed)
                    {
                        numProgrammedEcgs_old = -1;
                    }
                    else if (seriesProgrammingCompleted)
                    {
                        // Reached only when the UI-thread check completed and the count equals the
                        // target. For example, with "5" entered, it fires once the count reaches
                        // 5.
                        seriesProgrammingCompletedEventHandler();
                    }
                }
                Thread.Sleep(100);
            }
        }
        #endregion

        #region destructor

        /// <summary>
        /// Declared with new, so a call through a reference typed as the base class reaches the
        /// base method and skips stopObserving.
        /// </summary>
        public new void destruct()
        {
            stopObserving();
            base.destruct();
        }
        #endregion
    } // class Uc_Ecg_ProgrammingSingle
} // namespace lantetra.uc.content
