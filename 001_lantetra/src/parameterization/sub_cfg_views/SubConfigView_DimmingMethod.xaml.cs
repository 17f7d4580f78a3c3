/*
 * Edits one channel's dimming method with a combo box, three linked sliders (output current, light
 * level in percent, DALI level) and a graph. init reads the master bit of setting (3, 3, 1) to
 * decide which channel tabs are enabled. It then uses the selected tab's Tag to bind the controls
 * to channel 1, channel 2 or the parallel channel, and places them in that tab's grid. initialize
 * starts one static background thread that polls the sliders every 10 ms; whichever slider changed
 * drives the other two through the DALI dimming curve and the output-current scale, and fixed or
 * auto mode then forces the light level. Changing the tab rebuilds everything through destruct,
 * init and initialize.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib;
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.interfaces;
    using lantetra.views.sub_cfg_views;
    using _velrobex.lib.dali;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SubConfigView_DimmingMethod : UserControl, IInitializable, IDestructable
    {
        /// <summary>
        /// Set after a tab switch so that the next poll derives output current and DALI level from
        /// the light level even when the light level has not moved; that branch clears it again.
        /// </summary>
        private bool _dimmingMethodChanged = false;

        /// <summary>
        /// The channel's dimming-method byte; its offset (93, 95 or 99) is also the byte the combo
        /// box edits and the byte the slider helpers poll to decide whether they are enabled.
        /// </summary>
        private EcgSetting _dimmingMethod = null;

        private SubConfigView_DimmingMethodGraph _dimmingMethodGraph = null;

        private SubConfigView_Slider_Helper_DimmingMethod _sliderDaliLevel = null;
        private SubConfigView_ComboBox _comboboxDimmingMethod = null;
        private SubConfigView_Slider_Helper_DimmingMethod _sliderLightLevel = null;
        private SubConfigView_Slider_Helper_DimmingMethod _sliderOutputCurrent = null;
        /// <summary>
        /// The channel's output-current setting. Its value is the 100 % point and the maximum of
        /// the output-current slider, and its MinValue sets the lowest allowed light level.
        /// </summary>
        private EcgSetting _outputCurrent = null;

        private EcgController _controller = null;

        /// <summary>
        /// False while the constructor runs init, so SelectionChanged events raised during
        /// construction do not trigger a rebuild; it is never reset afterwards.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Static, so it is shared with every other instance: starting or destroying any instance
        /// stops whichever update thread is currently running.
        /// </summary>
        private static bool _isRunning = false;

        private delegate void dispatcherCallback();

        /// <summary> SubConfigView_DimmingMethod </summary>
        /// <param name="pController"></param>
        public SubConfigView_DimmingMethod(EcgController pController)
        {
            this.InitializeComponent();
            this._controller = pController;

            this._initialized = false;

            this.init();

            this._initialized = true;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void init()
        {
            var settingMaster = this._controller.getSetting(3, 3, 1);

            // Bit 0 set means master mode: only the parallel tab is usable, and it is selected so
            // that the Tag read below picks the parallel bindings.
            if ((settingMaster.getValue() & 0x01) > 0)
            {
                //master mode
                this.TabItem_Channel_1.IsEnabled = false;
                this.TabItem_Channel_2.IsEnabled = false;

                this.TabItem_Channel_Parallel.IsEnabled = true;
                this.TabItem_Channel_Parallel.IsSelected = true;
            }
            else
            {
                //slave mode
                this.TabItem_Channel_1.IsEnabled = true;
                this.TabItem_Channel_2.IsEnabled = true;
                this.TabItem_Channel_Parallel.IsEnabled = false;
            }

            // Tag 1 binds channel 1, Tag 2 binds channel 2 and Tag 0 binds the parallel channel;
            // any other value leaves all fields as they were.
            var mode = Convert.ToInt32(((TabItem)this.TabControl_Tabs.SelectedItem).Tag);
            Grid gridParent = null;

            if (mode == 1)
            {
                this._dimmingMethod = this._controller.getSetting(0xFF, 0x00 + 93, 1);
                this._sliderDaliLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_1(this._controller, 0xFF, 0x00 + 92, 1);
                this._sliderLightLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_1(this._controller, 0xFF, 0x00 + 91, 1);
                this._sliderOutputCurrent = new SubConfigView_Slider_Helper_DimmingMethod_Channel_1(this._controller, 0xFF, 0x00 + 89, 2);
                this._comboboxDimmingMethod = new SubConfigView_ComboBox(this._controller, 0xFF, 0x00 + 93, 1);

                this._dimmingMethodGraph = new SubConfigView_DimmingMethodGraph_Channel_1(this._controller);

                // Channel 1 and the parallel channel both scale against output current (3, 1, 2);
                // channel 2 uses (3, 11, 2).
                this._outputCurrent = this._controller.getSetting(3, 0x00 + 1, 2);
                gridParent = this.Grid_DimmingMethod_Channel_1;
            }
            else if (mode == 2)
            {
                this._dimmingMethod = this._controller.getSetting(0xFF, 0x00 + 95, 1);
                this._sliderDaliLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_2(this._controller, 0xFF, 0x00 + 94, 1);
                this._sliderLightLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_2(this._controller, 0xFF, 0x00 + 98, 1);
                this._sliderOutputCurrent = new SubConfigView_Slider_Helper_DimmingMethod_Channel_2(this._controller, 0xFF, 0x00 + 96, 2);
                this._comboboxDimmingMethod = new SubConfigView_ComboBox(this._controller, 0xFF, 0x00 + 95, 1);

                this._dimmingMethodGraph = new SubConfigView_DimmingMethodGraph_Channel_2(this._controller);

                this._outputCurrent = this._controller.getSetting(3, 0x00 + 11, 2);
                gridParent = this.Grid_DimmingMethod_Channel_2;
            }
            else if (mode == 0)
            {
                this._dimmingMethod = this._controller.getSetting(0xFF, 0x00 + 99, 1);
                this._sliderDaliLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_Parallel(this._controller, 0xFF, 0x00 + 103, 1);
                this._sliderLightLevel = new SubConfigView_Slider_Helper_DimmingMethod_Channel_Parallel(this._controller, 0xFF, 0x00 + 102, 1);
                this._sliderOutputCurrent = new SubConfigView_Slider_Helper_DimmingMethod_Channel_Parallel(this._controller, 0xFF, 0x00 + 100, 2);
                this._comboboxDimmingMethod = new SubConfigView_ComboBox(this._controller, 0xFF, 0x00 + 99, 1);

                this._dimmingMethodGraph = new SubConfigView_DimmingMethodGraph_Channel_Parallel(this._controller);

                this._outputCurrent = this._controller.getSetting(3, 0x00 + 1, 2);
                gridParent = this.Grid_DimmingMethod_Channel_Parallel;
            }
            else
            {
            }

            // All five controls span the grid's 5 columns and are stacked in rows 0, 2, 4 and 6,
            // with the graph filling rows 8 to 16.
            Grid.SetColumn(this._comboboxDimmingMethod, 0);
            Grid.SetColumnSpan(this._comboboxDimmingMethod, 5);
            Grid.SetRow(this._comboboxDimmingMethod, 0);

            Grid.SetColumn(this._sliderOutputCurrent, 0);
            Grid.SetColumnSpan(this._sliderOutputCurrent, 5);
            Grid.SetRow(this._sliderOutputCurrent, 2);

            Grid.SetColumn(this._sliderLightLevel, 0);
            Grid.SetColumnSpan(this._sliderLightLevel, 5);
            Grid.SetRow(this._sliderLightLevel, 4);

            Grid.SetColumn(this._sliderDaliLevel, 0);
            Grid.SetColumnSpan(this._sliderDaliLevel, 5);
            Grid.SetRow(this._sliderDaliLevel, 6);

            Grid.SetColumn(this._dimmingMethodGraph, 0);
            Grid.SetColumnSpan(this._dimmingMethodGraph, 5);
            Grid.SetRow(this._dimmingMethodGraph, 8);
            Grid.SetRowSpan(this._dimmingMethodGraph, 9);

            if (gridParent != null)
            {
                // Clearing first removes the controls left in this grid by an earlier init of the
                // same tab.
                gridParent.Children.Clear();
                gridParent.Children.Add(this._comboboxDimmingMethod);
                gridParent.Children.Add(this._sliderOutputCurrent);
                gridParent.Children.Add(this._sliderLightLevel);
                gridParent.Children.Add(this._sliderDaliLevel);
                gridParent.Children.Add(this._dimmingMethodGraph);
            }
            else
            {
            }
            // Lowest light level at which the output current still reaches its minimum, rounded up
            // so that it never maps below that minimum; for example, MinValue 150 with value 700
            // gives 150 * 100 / 700 = 21.43, which becomes 22.
            int iMinLightLevel = (int)Math.Ceiling(this._outputCurrent.MinValue * 100d / this._outputCurrent.getValue());

            this._sliderLightLevel.setMinValue(iMinLightLevel);
            this._sliderLightLevel.setMaxValue(100d);

            // The DALI minimum is the curve's level for that light minimum, and 254 is the DALI
            // maximum.
            this._sliderDaliLevel.setMinValue(Math.Round(_velrobex.lib.dali.Dali.DimmingCurve.lightLevelToDaliLevel(iMinLightLevel)));
            this._sliderDaliLevel.setMaxValue(254d);

            // Continuing the example, round(22 * 700 / 100) = 154 is the lowest selectable
            // current.
            this._sliderOutputCurrent.setMinValue(Math.Round(iMinLightLevel * this._outputCurrent.getValue() / 100d));
            this._sliderOutputCurrent.setMaxValue(this._outputCurrent.getValue());

            {
                // The initial sync treats the stored DALI level as the source: light level comes
                // from the curve, and output current is that percentage of the full scale.
                double dDali = this._sliderDaliLevel.getValue();
                double dLight = Dali.DimmingCurve.daliLevelToLightLevel(dDali);

                //initial slider value update
                this._sliderLightLevel.setValue(dLight);

                this._sliderOutputCurrent.setValue(this._outputCurrent.getValue() * dLight / 100d);
            }
        }

        /// <summary>
        /// Static like _isRunning, so at most one update thread is tracked across all instances.
        /// </summary>
        private static Thread _thUpdate = null;

        private void thUpdate()
        {
            // Last values seen or written; each branch below refreshes all three so that values it
            // just wrote are not taken as user changes by the branches that follow.
            double dOutputCurrent = this._sliderOutputCurrent.getValue();
            double dLightValue = this._sliderLightLevel.getValue();
            double dDali = this._sliderDaliLevel.getValue();

            while (_isRunning)
            {
                Thread.Sleep(10);

                if (this._initialized == false)
                {
                    continue;
                }
                else
                {
                }

                // Checked in a fixed order: output current first, then light level, then DALI
                // level.
                if (this._sliderOutputCurrent.getValue() != dOutputCurrent)
                {
                    int iValue = this._sliderOutputCurrent.getValue();
                    // Current converts to a percentage of the full scale; for example, 350 out of
                    // 700 gives 50.
                    int iLightLevel = (int)Math.Round(iValue * 100d / this._outputCurrent.getValue());


                    this._sliderLightLevel.setValue(iLightLevel);
                    int idlilevel = (int)Math.Round(_velrobex.lib.dali.Dali.DimmingCurve.lightLevelToDaliLevel(iLightLevel));
                    this._sliderDaliLevel.setValue(idlilevel);
                    dOutputCurrent = iValue;
                    dLightValue = iLightLevel;
                    dDali = idlilevel;
                }
                else
                {
                }

                // Also runs after a tab switch, when the flag forces the new sliders to be
                // re-derived from the light level.
                if (this._sliderLightLevel.getValue() != dLightValue || this._dimmingMethodChanged == true)
                {
                    int iLightLevel = this._sliderLightLevel.getValue();

                    // Percentage converts back to current; for example, 50 % of 700 gives 350.
                    double iOuput = Math.Round((this._outputCurrent.getValue() * iLightLevel) / 100d);

                    this._sliderOutputCurrent.setValue(iOuput);
                    int idlilevel = (int)Math.Round(_velrobex.lib.dali.Dali.DimmingCurve.lightLevelToDaliLevel(iLightLevel));
                    this._sliderDaliLevel.setValue(idlilevel);
                    dOutputCurrent = iOuput;
                    dLightValue = iLightLevel;
                    dDali = idlilevel;
                    this._dimmingMethodChanged = false;
                }
                else
                {
                }

                if (this._sliderDaliLevel.getValue() != dDali)
                {
                    int iDali = this._sliderDaliLevel.getValue();

                    // A DALI change is converted to light level through the curve, and the output
                    // current is then computed from that light level.
                    int iLight = (int)Math.Round(_velrobex.lib.dali.Dali.DimmingCurve.daliLevelToLightLevel(iDali));
                    this._sliderLightLevel.setValue(iLight);

                    double iOuput = Math.Round((this._outputCurrent.getValue() * iLight) / 100d);
                    this._sliderOutputCurrent.setValue(iOuput);

                    dOutputCurrent = iOuput;
                    dLightValue = iLight;
                    dDali = iDali;
                }
                else
                {
                }
                System.Diagnostics.Debug.WriteLine("Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);

                // Runs on every pass, so in fixed or auto mode the light level is overwritten, and
                // the next pass's light-level branch carries that value to current and DALI.
                this.evaluateDimmingMethod();
            }
        }

        private void evaluateDimmingMethod()
        {
            // 0x08 leaves the sliders free, 0x04 pins the light level to the computed minimum,
            // 0x02 pins it to 100, and any other value changes nothing.
            int iValue = this._dimmingMethod.getValue();

            if (iValue == 0x08)
            {
                //manual operation mode
            }
            else if (iValue == 0x04)
            {
                //auto mode (min accoding the output current range)
                int iMinLightLevel = (int)Math.Ceiling(this._outputCurrent.MinValue * 100d / this._outputCurrent.getValue());

                this._sliderLightLevel.setValue(iMinLightLevel);
            }
            else if (iValue == 0x02)
            {
                //fixed mode
                this._sliderLightLevel.setValue(100d);
            }
            else
            {
            }
        }

        /// <summary>
        /// Destructs this instance.
        /// </summary>
        public void destruct()
        {
            // Clearing the shared flag ends the update loop; the child sliders then stop their
            // observers, and the method blocks, polling every 1 ms, until the update thread has
            // exited.
            _isRunning = false;

            this._dimmingMethodGraph.destruct();
            this._sliderDaliLevel.destruct();
            this._sliderLightLevel.destruct();
            this._sliderOutputCurrent.destruct();

            while (_thUpdate != null && _thUpdate.IsAlive)
            {
                Thread.Sleep(1);
            }

            SubConfigView_DimmingMethod._thUpdate = null;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void initialize()
        {
            // Child observers restart first; any update thread still running, possibly one started
            // by another instance, is stopped before the new one starts.
            this._sliderDaliLevel.initialize();
            this._sliderLightLevel.initialize();
            this._sliderOutputCurrent.initialize();
            this._dimmingMethodGraph.initialize();

            if (SubConfigView_DimmingMethod._thUpdate != null && SubConfigView_DimmingMethod._thUpdate.IsAlive)
            {
                _isRunning = false;
                while (SubConfigView_DimmingMethod._thUpdate.IsAlive)
                {
                    Thread.Sleep(1);
                }
            }
            else
            {
            }

            SubConfigView_DimmingMethod._thUpdate = new Thread(this.thUpdate);
            SubConfigView_DimmingMethod._thUpdate.IsBackground = true;

            // Set before Start so that the new loop does not see false and exit at once.
            _isRunning = true;

            SubConfigView_DimmingMethod._thUpdate.Start();
        }

        private void SelectionChanged_EventHandler(object sender, SelectionChangedEventArgs e)
        {
            if (this._initialized == true)
            {
                // A tab change tears down the current bindings, rebinds to the newly selected tab
                // and restarts the threads, in that order.
                this.destruct();
                this.init();
                this.initialize();


                // Set after the restart so that the new thread's first passes push the new light
                // level to current and DALI.
                this._dimmingMethodChanged = true;
            }
            else
            {
            }
        }
    }
}
