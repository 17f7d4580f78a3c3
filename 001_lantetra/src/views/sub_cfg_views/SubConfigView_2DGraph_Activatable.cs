/*
 * Base for 2D graph views shown as active or inactive according to a one-byte activation setting
 * that subclasses choose. initialize starts a background thread for each instance. The thread
 * polls that byte about every 200 ms, flips GraphIsActive when the byte changes between zero and
 * nonzero, and queues refresh on the UI dispatcher. destruct clears the stop flag, destructs the
 * model if it is IDestructable, waits for the thread to end and then calls the base destruct. Both
 * methods hide the base versions with new, so calls through a SubConfigView_2DGraph reference
 * reach the base methods instead.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.interfaces;

    using System.Diagnostics;
    using System.Threading;

    //-------------------------------------------------------------------------------------------

    internal abstract class SubConfigView_2DGraph_Activatable : SubConfigView_2DGraph, IInitializable, IDestructable
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        private bool _isObserving = false;
        /// <summary>
        /// Per instance: each graph view of this kind has its own observer thread and stop
        /// flag.
        /// </summary>
        private Thread _thObserveSettings = null;

        /// <summary>
        /// Activation byte assigned by subclasses in their init; the observer ignores it while it
        /// is null or not exactly one byte long.
        /// </summary>
        protected EcgSetting _activateGraphSetting = null;

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_Activatable(EcgController pController) : base(pController)
        {
            // do nothing
        }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        private void thObserve()
        {
            while (_isObserving)
            {
                // The 200 ms wait is split into 10 ms steps, so clearing _isObserving ends the
                // loop within about one step instead of a full period.
                for (int t = 0; _isObserving && t < 20; t++)
                {
                    // sleep 200ms
                    Thread.Sleep(10);
                }

                Debug.WriteLine("observing settings");

                // Checks the flag again after the wait, so no refresh is queued once destruct has
                // started; a view with no model is skipped.
                if (_isObserving && _model != null)
                {
                    if ((_activateGraphSetting != null) && (_activateGraphSetting.Values.Count == 1))
                    {
                        // check if setting is greater than zero
                        if (_activateGraphSetting.Values[0] > 0 && GraphIsActive == false)
                        {
                            // Set on this thread before queuing, so the next poll sees the new
                            // state and does not queue a second refresh for the same change.
                            GraphIsActive = true;
                            // refresh touches UI elements, so it is marshalled to the dispatcher
                            // thread; BeginInvoke returns without waiting for it.
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => refresh()));
                        }

                        else if (_activateGraphSetting.Values[0] == 0 && GraphIsActive == true)
                        {

                            GraphIsActive = false;
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => refresh()));
                        }
                        else
                        {
                            // do nothing
                        }
                    }
                    else
                    {
                        // do nothing, no update
                    }
                }
                else
                {
                    // do nothing, no update
                }
            }
        }

        //-------------------------------------------------------------------------------------------
        public new void destruct()
        {
            // Cleared first, so the observer leaves its loop while the model is torn down.
            _isObserving = false;
            
            // destruct model if the model is destructable
            if ((_model != null) && (_model is IDestructable))
            {
                // cast the model
                IDestructable model = (IDestructable)_model;

                // destruct the model
                model.destruct();
            }

            // Waits for the observer to end before base.destruct, so it cannot queue a refresh on
            // a torn-down view.
            while ((_thObserveSettings != null) && (_thObserveSettings.IsAlive))
            {
                // wait until threads is gone
                Thread.Sleep(1);
            }

            // Dropped, so a later initialize finds no thread and starts a new one directly.
            _thObserveSettings = null;

            base.destruct();
        }

        //-------------------------------------------------------------------------------------------
        public new void initialize()
        {
            if ((_thObserveSettings != null) && (_thObserveSettings.IsAlive))
            {
                // Stop this view's old observer before replacing it.
                _isObserving = false;

                // The old thread must be gone before the flag is set to true again below;
                // otherwise it would see true and keep running beside the new one.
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
            _thObserveSettings.Start();

            base.initialize();
        }

        //-------------------------------------------------------------------------------------------
    }
}
