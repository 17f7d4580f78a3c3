namespace lantetra.uc.content {
    using lantetra.lib;
    using lantetra.lib.controller;
    using lantetra.lib.ecg_programmer;
    using lantetra.lib.enums;
    using lantetra.lib.exception;
    using lantetra.lib.grid_manager;
    using lantetra.lib.interfaces;
    using lantetra.uc.button;
    using lantetra.Properties;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for Uc_Ecg_ProgrammingAction.xaml
    /// </summary>
    public partial class Uc_Ecg_ProgrammingAction : System.Windows.Controls.UserControl, IDestructable {
        private static lantetra.Properties.Settings _settings = lantetra.Properties.Settings.Default;
        private const UInt32 TIMEOUT_SCANNING_IS_RUNNING_IN_MS = 5000;
        protected EcgController _controller = null;

        protected SolidColorBrush _colorInactive = new SolidColorBrush(Color.FromArgb(_settings.ColorInactive.A, _settings.ColorInactive.R, _settings.ColorInactive.G, _settings.ColorInactive.B));
        protected SolidColorBrush _colorInactiveDark = new SolidColorBrush(Color.FromArgb(_settings.ColorInactiveDark.A, _settings.ColorInactiveDark.R, _settings.ColorInactiveDark.G, _settings.ColorInactiveDark.B));
        protected SolidColorBrush _colorOk = new SolidColorBrush(Color.FromArgb(_settings.ColorOk.A, _settings.ColorOk.R, _settings.ColorOk.G, _settings.ColorOk.B));
        protected SolidColorBrush _colorError = new SolidColorBrush(Color.FromArgb(_settings.ColorError.A, _settings.ColorError.R, _settings.ColorError.G, _settings.ColorError.B));
        protected SolidColorBrush _colorYellow = new SolidColorBrush(Color.FromArgb(_settings.ColorYellow.A, _settings.ColorYellow.R, _settings.ColorYellow.G, _settings.ColorYellow.B));

        protected ButtonExeliqo _buttonRead = new ButtonRead();
        protected ButtonExeliqo _buttonWrite = new ButtonWrite();
        protected ButtonExeliqo _buttonVerify = new ButtonVerify();

        protected string _scanData = String.Empty;
        protected EcgProgrammer _programmer = null;

        protected ProgrammingMode _programmingMode = ProgrammingMode.UNDEFINED;

        protected delegate void dispatcherCallback();

        protected static Boolean _actionOngoing = false;
        protected static Boolean _readOngoing = false;
        protected static Boolean _writeOngoing = false;
        protected static Boolean _scanOngoing = false;
        protected static Boolean _verifyOngoing = false;

        protected Int32 _numProgrammedEcgs = 0;

        #region constructor
        public Uc_Ecg_ProgrammingAction(EcgController pController) {
            this._controller = pController;
            this._programmer = new EcgProgrammer(this._controller);
            this.InitializeComponent();
        }

        #endregion
        #region functions

        /// <summary>
        /// adds an empty row to the programming action grid.
        /// </summary>
        protected void addRow() {
            GridManager.addRow(this.Grid_ProgrammingAction, 50.0);
        }

        protected void addSpacing() {
            GridManager.addRow(this.Grid_ProgrammingAction, 3.0);
        }

        protected void addButtonRow() {
            this.addRow();
            this.addSpacing();
            this.addRow();
            this.addSpacing();
            this.addRow();
        }

        #endregion

        #region event handler
        protected void verify(Object sender, EventArgs e) {
            //if no write or programming process is ongoing, start verify process
            //if a write process is ongoing, do not start verify process, otherwise both
            //processes would run in a critical area.
            if (!_actionOngoing) {
                //if no programming mode is selected, fallback to treat verification as a single verification, otherwise keep the current mode
                if (this._programmingMode == ProgrammingMode.UNDEFINED) {
                    this._programmingMode = ProgrammingMode.SINGLE;
                }
                else if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                    this._buttonWrite.off();
                }

                this.unlockProgrammingButtons();

                _verifyOngoing = true;
                this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonVerify.notifyButtonClickEventRunning));
                this.startProgrammingAction(new ThreadStart(this.thVerifyConfiguration));
            }
            else {
                if (_verifyOngoing) {
                    return;
                }
                else {
                    this._buttonVerify.unlockButtonState();
                }
            }
        }

        protected virtual void write(Object sender, EventArgs e) {
            //if no verification or programming process is ongoing, start write process
            //if verification process is ongoing, do not start write process, otherwise both
            //processes would run in a critical area.
            if (!_actionOngoing) {
                //if no programming mode is selected, fallback to treat write as a single write, otherwise keep the current mode
                if (this._programmingMode == ProgrammingMode.UNDEFINED) {
                    this._programmingMode = ProgrammingMode.SINGLE;
                }
                else if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                    this._buttonVerify.off();
                }

                this.unlockProgrammingButtons();

                _writeOngoing = true;
                this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonWrite.notifyButtonClickEventRunning));
                this.startProgrammingAction(new ThreadStart(this.thWriteConfiguration));
            }
            else {
                if (_writeOngoing) {
                    return;
                }
                else {
                    this._buttonWrite.unlockButtonState();
                }
            }
        }

        protected void read(Object sender, EventArgs e) {
            //only read ecg if no programming process is ongoing. 
            if (!_actionOngoing) {
                this.unlockProgrammingButtons();

                _readOngoing = true;
                this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonRead.notifyButtonClickEventRunning));
                this.startProgrammingAction(new ThreadStart(this.thReadConfiguration));
            }
            else {
                if (_readOngoing) {
                    return;
                }
                else {
                    this._buttonRead.unlockButtonState();
                }
            }
        }
        #endregion

        #region thread controller

        private void thVerifyConfiguration() {
            Stopwatch myTimer = new Stopwatch();
            myTimer.Start();
            try {
                do {
                    try {
                        this._programmer.verifyConfiguration(255, this._controller.getEndianness());
                        this._numProgrammedEcgs++;
                        this._buttonVerify.ColorBackground = _colorOk;
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonVerify.removeTooltip()));

                        if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                            this.waitForEcgDisconnection();
                            this.waitForEcgConnection();

                            this._buttonVerify.ColorBackground = _colorInactive;
                        }
                    }
                    catch (Exception myException) {
                        this._buttonVerify.ColorBackground = _colorError;
                        String myErrorMessage = String.Empty;
                        if (myException is InvalidGtinException) {
                            myErrorMessage = lantetra.Properties.Resources.tooltip_invalid_gtin;
                        }
                        else {
                            myErrorMessage = lantetra.Properties.Resources.tooltip_verify_failed;
                        }

                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonVerify.setTooltip(myErrorMessage)));

                        if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                            this.waitForEcgConnection();
                            this._buttonVerify.ColorBackground = _colorInactive;
                        }
                        else {
                            throw;
                        }
                    }
                }
                while (this._programmingMode == ProgrammingMode.SINGLE_REPEAT);

                
            }

            catch (Exception) { }

            myTimer.Stop();
            Debug.WriteLine("Elapsed time: " + myTimer.ElapsedMilliseconds);

            this.terminateProgrammingAction(this._buttonVerify);
        }

        protected void unlockProgrammingButtons() {
            //dispatch: unfreeze programming buttons
            this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonRead.unlockButtonState));
            this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonVerify.unlockButtonState));
            this.Dispatcher.BeginInvoke(new dispatcherCallback(this._buttonWrite.unlockButtonState));
            //dispatch: remove annoying truncated description tooltip from info-bubble
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.clearButtonTooltip(this._buttonRead)));
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.clearButtonTooltip(this._buttonVerify)));
            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.clearButtonTooltip(this._buttonWrite)));
        }

        protected void startProgrammingAction(ThreadStart pThread) {
            _actionOngoing = true;
            System.Threading.Thread myThread = new System.Threading.Thread(pThread);
            myThread.IsBackground = true;
            myThread.Start();
        }

        protected void terminateProgrammingAction(ButtonExeliqo pButton) {
            if (pButton != null) {
                //dispatch: notify button of ending click event
                this.Dispatcher.BeginInvoke(new dispatcherCallback(pButton.notifyButtonClickEventHandled));
            }

            _writeOngoing = false;
            _readOngoing = false;
            _scanOngoing = false;
            _verifyOngoing = false;
            _actionOngoing = false;
        }

        private void waitForEcgDisconnection() {
            Int32 myLowCount = 0;
            Boolean myIsConnected = true;
            do {
                myIsConnected = this._controller.ExeliqoInstance.isAnyDeviceConnected();
                if (!myIsConnected) {
                    myLowCount++;
                }
                else {
                    myLowCount = 0;
                }
                this._controller.raiseNoIdleEvent();
                System.Threading.Thread.Sleep(200);
            }
            while (myLowCount < 2 && this._programmingMode == ProgrammingMode.SINGLE_REPEAT);
        }

        private void waitForEcgConnection() {
            Int32 myHighCount = 0;
            Boolean myIsConnected = true;
            do {
                myIsConnected = this._controller.ExeliqoInstance.isAnyDeviceConnected();
                if (myIsConnected) {
                    myHighCount++;
                }
                else {
                    myHighCount = 0;
                }
                this._controller.raiseNoIdleEvent();
                System.Threading.Thread.Sleep(200);
            }
            while (myHighCount < 2 && this._programmingMode == ProgrammingMode.SINGLE_REPEAT);
        }


        protected virtual void thWriteConfiguration() {
            try {
                Stopwatch myTimer = new Stopwatch();
                myTimer.Start();
                do {
                    try {
                        this._programmer.writeConfiguration(this._programmingMode, 255, this._controller.getEndianness(), true);

                        this._buttonWrite.ColorBackground = _colorOk;
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonWrite.removeTooltip()));

                        this._numProgrammedEcgs++;

                        if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                            this._controller.raiseNoIdleEvent();
                            System.Threading.Thread.Sleep(2000);
                            this._controller.raiseNoIdleEvent();
                            waitForEcgDisconnection();
                            waitForEcgConnection();

                            this._buttonWrite.ColorBackground = _colorInactive;
                        }
                    }
                    catch (Exception myException) {
                        this._buttonWrite.ColorBackground = _colorError;
                        String myErrorMessage = String.Empty;
                        if (myException is InvalidGtinException) {
                            myErrorMessage = lantetra.Properties.Resources.tooltip_invalid_gtin;
                        }
                        else {
                            myErrorMessage = lantetra.Properties.Resources.tooltip_write_failed;
                        }

                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonWrite.setTooltip(myErrorMessage)));

                        if (this._programmingMode == ProgrammingMode.SINGLE_REPEAT) {
                            this.waitForEcgConnection();
                            this._buttonWrite.ColorBackground = _colorInactive;
                        }
                        else {
                            throw;
                        }
                    }
                }
                while (this._programmingMode == ProgrammingMode.SINGLE_REPEAT);

                myTimer.Stop();
                Debug.WriteLine("Elapsed time: " + myTimer.ElapsedMilliseconds);
            }

            catch (Exception) { }

            this.terminateProgrammingAction(this._buttonWrite);
        }

        protected virtual void thReadConfiguration() {
            Stopwatch myTimer = new Stopwatch();
            myTimer.Start();
            try {
                this._programmer.readConfiguration(255, this._controller.getEndianness());

                this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonRead.removeTooltip()));
                this._buttonRead.ColorBackground = _colorOk;
            }
            catch (Exception myException) {
                this._buttonRead.ColorBackground = _colorError;
                String myErrorMessage = String.Empty;
                if (myException is InvalidGtinException) {
                    myErrorMessage = lantetra.Properties.Resources.tooltip_invalid_gtin;
                }
                else {
                    myErrorMessage = lantetra.Properties.Resources.tooltip_read_failed;
                }
                this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this._buttonRead.setTooltip(myErrorMessage)));
            }
            myTimer.Stop();
            Debug.WriteLine("Elapsed time: " + myTimer.ElapsedMilliseconds);

            this.terminateProgrammingAction(this._buttonRead);
        }
        #endregion

        #region helpers
        protected void clearButtonTooltip(ButtonExeliqo pButton) {
            ToolTip myToolTip = new ToolTip { Visibility = System.Windows.Visibility.Hidden };
            pButton.ToolTip = myToolTip;
        }
        #endregion
        #region interface IDestructable
        public void destruct() {
            this.terminateProgrammingAction(null);
            _programmingMode = ProgrammingMode.UNDEFINED;
            _scanData = String.Empty;
        }
        #endregion
    }
}
