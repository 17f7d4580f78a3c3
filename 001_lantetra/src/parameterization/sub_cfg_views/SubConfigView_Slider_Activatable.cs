/*
 * A slider that enables or greys itself out according to a controller setting. initialize starts a
 * per-instance background thread; roughly every 200 ms it reads _activateSetting, which subclasses
 * assign in init, and when that setting holds exactly one value it queues activate or deactivate
 * on the UI dispatcher according to evalActivationCondition. destruct clears the run flag and
 * blocks until that thread ends.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.enums;
    using lantetra.lib.interfaces;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal abstract class SubConfigView_Slider_Activatable : SubConfigView_Slider, IDestructable, IInitializable
    {
        /// <summary>
        /// Changed only by activate and deactivate, which run on the UI thread; subclasses read it
        /// to skip redundant state changes.
        /// </summary>
        protected ActiveStates _activeState = ActiveStates.UNDEFINED;
        /// <summary>
        /// When this is null, or holds anything other than one value, the observer leaves the
        /// slider's current state untouched.
        /// </summary>
        protected EcgSetting _activateSetting = null;

        private bool _isObserving = false;
        private Thread _thObserveSettings = null;

        public SubConfigView_Slider_Activatable(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {
        }

        /// <summary>
        /// Method for evaluation the activation condition
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        protected virtual bool evalActivationCondition(int pValue)
        {
            // Default test is bit 0: for example, 0x03 activates and 0x02 deactivates.
            return ((pValue & 0x01) == 0x01);
        }

        private void thObserve()
        {
            while (this._isObserving == true)
            {
                System.Diagnostics.Debug.WriteLine("slider observes setting");
                if (this._activateSetting != null && this._activateSetting.Values.Count == 1)
                {
                    int value = this._activateSetting.getValue();

                    // A call is queued on every cycle whether or not the state changed, so the UI
                    // state is re-applied about every 200 ms.
                    if (this.evalActivationCondition(value))
                    {
                        //ACTIVATE!
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.activate()));
                    }
                    else
                    {
                        //INACTIVATE!
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => this.deactivate()));
                    }
                }
                else
                {
                }

                // The 200 ms wait is split into 10 ms slices that recheck the flag, so destruct
                // waits about 10 ms instead of the full period.
                for (int i = 0; this._isObserving == true && i < 20; i++)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Activates the slider
        /// </summary>
        protected void activate()
        {
            this._activeState = ActiveStates.ACTIVE;

            this.Slider.IsEnabled = true;
            this.Textbox_SliderValue.IsEnabled = true;
            this.Textbox_SliderValue.Background = Brushes.White;
            this.Slider.Style = (Style)this.FindResource("Horizontal_Slider");
        }

        /// <summary>
        /// Deactivates the slider.
        /// </summary>
        protected void deactivate()
        {
            this._activeState = ActiveStates.INACTIVE;

            this.Slider.IsEnabled = false;
            this.Textbox_SliderValue.IsEnabled = false;
            this.Textbox_SliderValue.Background = Brushes.Gray;
            this.Slider.Style = (Style)this.FindResource("Horizontal_SliderInactive");
        }

        /// <summary>
        /// Destructs this instance.
        /// </summary>
        public void destruct()
        {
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
        public void initialize()
        {
            // An existing observer is stopped first so that each instance runs at most one
            // observer thread.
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

            // Set before Start so that the new loop does not exit at once.
            _isObserving = true;

            _thObserveSettings.Start();
        }
    }
}
