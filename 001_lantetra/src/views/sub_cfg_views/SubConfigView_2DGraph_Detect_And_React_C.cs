/*
 * Graph view whose curve kind follows a mode byte at bank 3, offset 26. initialize starts a
 * background thread that polls this byte about every 200 ms. When the byte changes to a positive
 * value, the thread shows the plot and table; for 1 to 4 it also picks a matching graph model and
 * a 22-byte setting in bank 255. When the byte changes to zero or below, it hides them, and every
 * change queues init on the dispatcher. init points the view at the 22-byte block at bank 3,
 * offset 27, hands the chosen setting's values to that block's setting and builds X and Y
 * transformators from the chosen setting. saveSettings writes the plotted points, as byte pairs,
 * into the chosen setting; this class keeps its own observer thread and stop flag beside the
 * inherited ones.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.factory;
    using lantetra.lib.interfaces;
    using System.Threading;

    internal class SubConfigView_2DGraph_Detect_And_React_C : SubConfigView_2DGraph_Detect_And_React, IInitializable, IDestructable
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        private bool _isObserving = false;
        /// <summary>
        /// Per instance: each view of this kind has its own observer thread and stop flag.
        /// </summary>
        private Thread _thObserveMode = null;

        /// <summary>
        /// Setting chosen by the current mode. It stays null until the observer first sees a mode
        /// from 1 to 4; while it is null, init builds no transformators and saveSettings writes
        /// nothing.
        /// </summary>
        private EcgSetting _dummySetting = null;
        /// <summary>
        /// Starts at -1, so the first poll that reads any other value counts as a change and queues
        /// init.
        /// </summary>
        private int _actualMode = -1;

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_Detect_And_React_C(EcgController pController) : base(pController)
        {}

        //-------------------------------------------------------------------------------------------
        // methods
        //------------------------------------------------------------------------------------------- 
        protected override void init()
        {
            // Fixed block this view edits: bank 3, offset 27, 22 bytes, which is 11 X/Y byte pairs
            // in the layout used by saveSettings.
            _memoryBankNumber = 3;
            _memoryBankDataOffset = 27;
            _memoryBankDataLength = 22;

            // Runs only after a mode has chosen a setting; before that the view keeps the block
            // setting's values and its existing transformators.
            if (_dummySetting != null)
            {
                // retrieve base setting from controller
                EcgSetting baseSetting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);

                // overwrite values
                baseSetting.Values = _dummySetting.Values;

                // create setting transformators
                TransformatorFactory transformatorFactory = new TransformatorFactory(_controller);
                // Both transformators come from the chosen setting's address, with "x" and "y"
                // selecting the axis; saveSettings uses them to turn plotted values back into raw
                // bytes.
                _transformatorX = transformatorFactory.produceTransformator(_dummySetting.MemBnkNum, _dummySetting.DataOffset, _dummySetting.DataLen, "x");
                _transformatorY = transformatorFactory.produceTransformator(_dummySetting.MemBnkNum, _dummySetting.DataOffset, _dummySetting.DataLen, "y");
            }
            else
            {
                // do nothing
            }
            // Mode byte, also read by the inherited observer to toggle GraphIsActive; reassigned
            // on each init because init runs again after every mode change.
            _activateGraphSetting = _controller.getSetting(3, 26, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
        private void thObserveMode()
        {
            // Records whether the chosen setting has been seeded from the stored block. It turns
            // true on the first positive mode or on any non-positive mode, so seeding happens at
            // most once per observer run.
            bool first = false;

            // Unlike the inherited observer, this loop polls first and sleeps afterwards, so the
            // mode is read right after start.
            while (_isObserving)
            {
                System.Diagnostics.Debug.WriteLine("observing settings");

                // Skips the poll while the mode setting is missing or not exactly one byte long.
                if ((_activateGraphSetting != null) && (_activateGraphSetting.Values.Count == 1))
                {
                    // get actual mode
                    int actMode = _activateGraphSetting.getValue();

                    // check if mode changed
                    if (actMode != _actualMode)
                    {
                        // Any positive mode shows the plot and table, but only 1 to 4 swap the
                        // model and setting, so a higher value keeps the previous model and
                        // setting.
                        if (actMode > 0)
                        {
                            // set graph and table visibility settings
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => setGraphVisibility(System.Windows.Visibility.Visible)));

                            if (actMode == 1)
                            {
                                // Each mode pairs a 22-byte setting in bank 255 with its own graph
                                // model; e.g. mode 3 uses offset 67 with the LED temperature
                                // detection model.
                                _dummySetting = _controller.getSetting(255, 1, 22);
                                Model = new SubConfigView_2DGraphModel_DRI_MovementDetection(_controller);
                            }
                            else if (actMode == 2)
                            {
                                _dummySetting = _controller.getSetting(255, 23, 22);
                                Model = new SubConfigView_2DGraphModel_DRI_LightDetection(_controller);
                            }
                            else if (actMode == 3)
                            {
                                _dummySetting = _controller.getSetting(255, 67, 22);
                                Model = new SubConfigView_2DGraphModel_DRI_LedTemperatureDetection(_controller);
                            }
                            else if (actMode == 4)
                            {
                                _dummySetting = _controller.getSetting(255, 45, 22);
                                Model = new SubConfigView_2DGraphModel_DRI_ResistorDetection(_controller);
                            }
                            else
                            {
                                // do nothing
                            }

                            // On the first positive mode, seeds the chosen setting with a copy of
                            // the values the controller holds for the bank 3, offset 27 block;
                            // later mode switches keep whatever the chosen setting already holds.
                            if ((first == false) && (_dummySetting != null))
                            {
                                EcgSetting baseSetting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);
                                _dummySetting.Values = new System.Collections.Generic.List<byte>(baseSetting.Values);
                                first = true;
                            }
                            else
                            {
                                // do nothing
                            }
                        }
                        else
                        {
                            // A non-positive mode also marks seeding as done, so a later switch to
                            // a positive mode does not copy from the block.
                            first = true;

                            // set graph and table visibility settings
                            this.Dispatcher.BeginInvoke(new dispatcherCallback(() => setGraphVisibility(System.Windows.Visibility.Hidden)));
                        }
                    }
                    else
                    {
                        // do nothing, mode did not change
                    }

                    // refresh if mode has changed
                    if (_actualMode != actMode)
                    {
                        // Updated before queuing, so the next poll sees no change and init is
                        // queued once for each change.
                        _actualMode = actMode;
                        // init rereads the block and builds transformators for the newly chosen
                        // setting on the UI thread, then runs the base init.
                        this.Dispatcher.BeginInvoke(new dispatcherCallback(() => init()));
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

                // Waits about 200 ms in 10 ms steps, so a cleared flag ends the loop quickly.
                for (int t = 0; _isObserving && t < 20; t++)
                {
                    // sleep 200ms
                    Thread.Sleep(10);
                }
            }
        }

        //-------------------------------------------------------------------------------------------
        private void setGraphVisibility(System.Windows.Visibility pVisibility)
        {
            // Shows or hides the plot and its table together; the observer calls this through
            // BeginInvoke so it runs on the UI thread.
            this.MyOxyPlot.Visibility = pVisibility;
            this.StackPanel_Table_Grid.Visibility = pVisibility;
        }

        //-------------------------------------------------------------------------------------------
        public new void destruct()
        {
            // Stop flag for this class's own thread; base.destruct stops the inherited observer
            // through that class's separate flag.
            _isObserving = false;

            // destruct model if the model is destructable
            if ((_model != null) && (_model is IDestructable))
            {
                // cast the model
                IDestructable model = (IDestructable)_model;

                // destruct the model
                model.destruct();
            }

            // Waits only for this class's observer; the inherited one is awaited in base.destruct.
            while ((_thObserveMode != null) && (_thObserveMode.IsAlive))
            {
                // wait until threads is gone
                Thread.Sleep(1);
            }

            // Dropped, so the next initialize starts a fresh thread without waiting.
            _thObserveMode = null;

            base.destruct();
        }

        //-------------------------------------------------------------------------------------------
        public new void initialize()
        {
            // Stops any observer still running before a new one starts, so only one polls the
            // state at a time.
            if ((_thObserveMode != null) && (_thObserveMode.IsAlive))
            {
                // The old thread must be gone before the flag is set to true again, or it would
                // keep running beside the new one.
                _isObserving = false;

                while (_thObserveMode.IsAlive)
                {
                    // wait until threads is gone
                    Thread.Sleep(1);
                }
            }
            else
            {
                // do nothing, thread is not running
            }

            // Started before base.initialize, which starts the inherited observer, so both threads
            // poll the mode byte.
            _thObserveMode = new Thread(thObserveMode);
            _thObserveMode.IsBackground = true;
            // Set before Start, so the thread's first loop check passes.
            _isObserving = true;
            _thObserveMode.Start();

            base.initialize();
        }

        //-------------------------------------------------------------------------------------------
        protected override void saveSettings()
        {
            // save settings only
            System.Collections.Generic.List<OxyPlot.DataPoint> points = ((SubConfigView_2DGraphModel)MyOxyPlot.Model).Points;

            // Works on a copy of the chosen setting's bytes; with no chosen setting it is an empty
            // array, which fails the checks below.
            byte[] currentVals = (_dummySetting != null) ? _dummySetting.Values.ToArray() : new byte[0];

            // Writes only when the byte count equals the setting's length, is even and leaves two
            // bytes per point; e.g. 22 bytes allow up to 11 points.
            if ((_dummySetting != null) && (currentVals.Length == _dummySetting.DataLen) && (currentVals.Length >= (points.Count * 2)) && (currentVals.Length % 2 == 0))
            {
                int i = 0;

                // overwrite all current values with zero
                for (i = 0; i < currentVals.Length; i++)
                {
                    // Zeroes the whole block so slots past the last point read 0; e.g. 4 points
                    // fill bytes 0 to 7 and leave bytes 8 to 21 at zero.
                    currentVals[i] = 0;
                }

                // copy new points to current values
                i = 0;
                foreach (OxyPlot.DataPoint p in points)
                {
                    // use copies from doubles
                    double plotValX = p.X;
                    // The point values are copied because backTransform changes its argument in
                    // place.
                    double plotValY = p.Y;

                    // transform the x value
                    _transformatorX.backTransform(ref plotValX);
                    // The byte casts that follow keep only the integer part of each raw value, so
                    // 12.7 becomes 12.
                    _transformatorY.backTransform(ref plotValY);

                    // set new settings in ECG setting
                    currentVals[i] = (byte)plotValX;
                    // Each point takes two bytes, X then Y: point k goes to bytes 2k and 2k+1.
                    currentVals[i + 1] = (byte)plotValY;

                    // increment i by 2
                    i += 2;
                }

                // A new list replaces the setting's values before setSetting hands the setting to
                // the controller.
                _dummySetting.Values = new System.Collections.Generic.List<byte>(currentVals);
                _controller.setSetting(_dummySetting);
            }
            else
            {
                // do nothing, mismatch in values, would result in error
            }

            // The base save runs in every case, including when the checks above skip the write.
            base.saveSettings();
        }

        //-------------------------------------------------------------------------------------------
    }
}
