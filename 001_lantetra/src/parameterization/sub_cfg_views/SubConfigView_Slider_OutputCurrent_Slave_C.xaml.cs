/*
 * An output-current slider that follows a master value while setting (0xFF, 0, 1) is nonzero. Its
 * own per-instance thread replaces the base observer and runs every 20 ms; when that control
 * setting holds exactly one value, the thread either disables the slider and copies the master
 * setting into it, or re-enables it. This thread never consults _activateSetting or
 * evalActivationCondition. Because the class lists IDestructable and IInitializable again, calls
 * through those interfaces reach the new destruct and initialize here, while calls through a
 * SubConfigView_Slider_Activatable reference reach the base versions.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.enums;
    using lantetra.lib.interfaces;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    internal class SubConfigView_Slider_OutputCurrent_Slave_C : SubConfigView_Slider_Activatable, IDestructable, IInitializable
    {
        /// <summary>
        /// Its first value being nonzero switches the slider into following the master value.
        /// </summary>
        protected EcgSetting _controlSetting = null;
        /// <summary>
        /// Source of the value copied into the slider while the control setting is nonzero.
        /// </summary>
        protected EcgSetting _masterSetting = null;

        /// <summary>
        /// Per instance, so each slider has its own observer thread and run flag.
        /// </summary>
        private bool _isObserving = false;
        private Thread _thObserveSettings = null;

        public SubConfigView_Slider_OutputCurrent_Slave_C(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {
            this._controlSetting = this._controller.getSetting(0xFF, 0, 1);
            // (0xFF & 3) evaluates to 3, so this is the same (3, 1, 2) output-current setting that
            // the dimming-method view uses for channel 1 and the parallel channel.
            this._masterSetting = this._controller.getSetting((0xFF & 3), 0x00 + 1, 2);
        }

        private void thObserve()
        {
            while (_isObserving == true)
            {
                if (this._controlSetting != null && this._controlSetting.Values != null && this._controlSetting.Values.Count == 1)
                {
                    // Any nonzero byte counts as on.
                    if (this._controlSetting.Values[0] > 0)
                    {
                        //Mixed mode active
                        int value = this._masterSetting.getValue();

                        // _activeState changes only when the queued call runs on the UI thread, so
                        // the check skips posting once the slider is already inactive.
                        if (this._activeState != ActiveStates.INACTIVE)
                        {
                            //INACTIVATE!
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.deactivate()));
                        }
                        else
                        {
                        }

                        // The value read in this cycle is captured and posted on every pass while
                        // the control setting is on, so the slider keeps tracking the master
                        // value.
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.setValueManually(value)));
                    }
                    else
                    {
                        //Mixed mode inactive
                        if (this._activeState != ActiveStates.ACTIVE)
                        {
                            //ACTIVATE!
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.activate()));
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                }

                // With a 20 ms period, destruct may block for about that long before the thread
                // notices the cleared flag.
                Thread.Sleep(20);
            }
        }


        /// <summary>
        /// Destructs this instance.
        /// </summary>
        public new void destruct()
        {
            // Stops only this class's observer; the base observer, if one was started through the
            // base initialize, is not touched here.
            _isObserving = false;

            while (_thObserveSettings != null && _thObserveSettings.IsAlive)
            {
                Thread.Sleep(1);
            }

            _thObserveSettings = null;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public new void initialize()
        {
            // Stops any running observer of this class before starting a new one, so each instance
            // has at most one.
            if (_thObserveSettings != null && _thObserveSettings.IsAlive)
            {
                _isObserving = false;
                while (_thObserveSettings.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            else
            {
            }

            _thObserveSettings = new Thread(thObserve);
            _thObserveSettings.IsBackground = true;

            _isObserving = true;

            _thObserveSettings.Start();
        }
    }
}
