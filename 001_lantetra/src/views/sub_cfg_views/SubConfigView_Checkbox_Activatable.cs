/*
 * Base for check boxes that follow a one-byte activation setting chosen by subclasses. initialize
 * starts one background thread per instance, which polls the setting about every 200 ms. Each poll
 * queues activate when the byte is above zero and deactivate when it is zero, both on the
 * dispatcher. Unlike the combo-box version, it queues a call on every poll, not only when the
 * state changes. destruct clears the stop flag and waits for the thread to end, and neither method
 * calls a base version.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.interfaces;
    using System.Diagnostics;
    using System.Threading;

    internal abstract class SubConfigView_Checkbox_Activatable : SubConfigView_CheckBox, IDestructable, IInitializable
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
        /// Per instance, so each check box has its own observer thread and stop flag.
        /// </summary>
        private Thread _thObserveSettings = null;

        /// <summary>
        /// Assigned by subclasses in their init; while it is null or not one byte long, the
        /// observer leaves the check box as it is.
        /// </summary>
        protected EcgSetting _activateSetting = null;
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_Checkbox_Activatable(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength) : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {}

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        private void thObserve()
        {
            while (_isObserving)
            {
                Debug.WriteLine("checkbox observes setting");

                // Every valid poll queues activate or deactivate even when nothing changed, so
                // both calls must tolerate running repeatedly with the same state.
                if ((_activateSetting != null) && (_activateSetting.Values.Count == 1))
                {
                    // check if setting is greater than zero
                    if(_activateSetting.Values[0] > 0)
                    {
                        // set to active
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => activate()));
                    }
                    else
                    {
                        // set to inactive
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => deactivate()));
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
            // Restarting stops the running observer first, so a single thread per instance polls at any time.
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
            // The constructor does not start the observer; it runs only after initialize is
            // called.
            _thObserveSettings.Start();
        }
    }
}
