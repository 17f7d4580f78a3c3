/*
 * Combo box that greys itself out and blocks input while its activation setting is zero. The
 * constructor asks the controller for the activation trigger that belongs to the edited setting's
 * address. initialize starts one background thread per instance, which polls that byte about every
 * 200 ms. The thread queues activate or deactivate on the dispatcher only when the wanted state
 * differs from _activeState. destruct clears the stop flag and waits for the thread to end.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.enums;
    using lantetra.lib.interfaces;

    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Media;


    /// <summary>A combo box that is enabled or disabled by an activation setting.
    /// </summary>
    internal class SubConfigView_ComboBox_Activatable : SubConfigView_ComboBox, IDestructable, IInitializable
    {
        //-------------------------------------------------------------------------------------------
        // delegate declarations
        //-------------------------------------------------------------------------------------------
        private delegate void dispatcherCallback();

        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        private bool _isObserving = false;
        /// <summary>
        /// Each combo-box instance has its own observer thread and stop flag.
        /// </summary>
        private Thread _thObserveSettings = null;

        /// <summary>
        /// While it is null or not one byte long, the observer leaves the combo box as it is.
        /// </summary>
        protected EcgSetting _activateSetting = null;

        /// <summary>
        /// Starts UNDEFINED, so the first valid poll always queues either activate or deactivate.
        /// </summary>
        protected ActiveStates _activeState = ActiveStates.UNDEFINED;

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_ComboBox_Activatable(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength) : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {
            // Assigned after the base constructor has already run init, which does not read this
            // field.
            _activateSetting = _controller.getActivationTriggerSetting(pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength);
        }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        private void thObserve()
        {
            while (_isObserving)
            {
                Debug.WriteLine("combobox observes setting");

                if ((_activateSetting != null) && (_activateSetting.Values.Count == 1))
                {
                    // check if setting is greater than zero
                    if (_activateSetting.Values[0] > 0)
                    {
                        // set to active
                        if (_activeState != ActiveStates.ACTIVE)
                        {
                            // _activeState changes only when the queued call runs on the UI
                            // thread, so a later poll may queue the same call again; a repeat just
                            // reapplies the same state.
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => activate()));
                        }
                        else
                        {
                            // do not change the combobox state
                        }
                    }
                    else
                    {
                        // set to inactive
                        if (_activeState != ActiveStates.INACTIVE)
                        {   
                            // Same check for the inactive side: once deactivate has run, polls
                            // that still read zero queue nothing.
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => deactivate()));
                        }
                        else
                        {
                            // do not change the combobox state
                        }
                    }
                }
                else
                {
                    // do nothing, no update
                }

                // Sleeps in 10 ms steps, so a cleared flag ends the loop within about one step
                // instead of the full 200 ms.
                for (int t = 0; _isObserving && t < 20; t++)
                {
                    // sleep 200ms
                    Thread.Sleep(10);
                }
            }
        }

        //-------------------------------------------------------------------------------------------
        protected void activate()
        {
            // Updated first; the observer compares against this value to avoid queuing the call
            // again.
            _activeState = ActiveStates.ACTIVE;
            _comboBox.Foreground = Brushes.Black;
            _comboBox.IsEnabled = true;
        }

        //-------------------------------------------------------------------------------------------
        protected void deactivate()
        {
            // Marks the state before greying out, so polls that keep reading zero queue nothing
            // more.
            _activeState = ActiveStates.INACTIVE;
            _comboBox.Foreground = Brushes.DarkGray;
            _comboBox.IsEnabled = false;
        }

        //-------------------------------------------------------------------------------------------
        public void destruct()
        {
            // Only stops this class's thread; no base destruct is called here.
            _isObserving = false;

            // Waits for the observer to end, so it cannot queue activate or deactivate after
            // destruct returns.
            while ((_thObserveSettings != null) && (_thObserveSettings.IsAlive))
            {
                // wait until threads is gone
                Thread.Sleep(1);
            }

            _thObserveSettings = null;
        }

        //-------------------------------------------------------------------------------------------
        public void initialize()
        {
            if ((_thObserveSettings != null) && (_thObserveSettings.IsAlive))
            {
                _isObserving = false;

                // The old thread must be gone before the flag is set to true again, or it would
                // keep polling beside the new one.
                while (_thObserveSettings.IsAlive)
                {
                    // wait until threads is gone
                    Thread.Sleep(1);
                }
            }
            else
            {
                // do nothing, thread is not running
            }
            
            _thObserveSettings = new Thread(thObserve);
            _thObserveSettings.IsBackground = true;
            // Set before Start, so the new thread's first loop check passes.
            _isObserving = true;
            // The constructor does not start the observer; the combo box state updates only after
            // initialize is called.
            _thObserveSettings.Start();
        }
    }
}
