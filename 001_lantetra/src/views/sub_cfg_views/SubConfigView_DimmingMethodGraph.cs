/*
 * A WPF user control shows a DALI dimming curve in an OxyPlot chart. A family of PlotModel
 * subclasses builds that chart from settings that EcgController reads out of device memory banks.
 * The view hosts a SubConfigView_DimmingMethodGraphModel, hooks its mouse events for dragging
 * points, and runs a background thread that asks the UI thread to call refresh() every 200 ms or
 * so. refresh() re-reads the setting and redraws the series and annotations. The expected order
 * is: construct the view with a controller, assign Model, call initialize() to start polling, and
 * call destruct() to stop it. The 2D graph models at the end only fix axis ranges and titles; the
 * LED degradation one also runs its own thread that rescales the Y axis.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Annotations;
using _velrobex.lib.dali;

namespace lantetra.views.sub_cfg_views
{
    public abstract partial class SubConfigView_DimmingMethodGraph : UserControl, lantetra.lib.interfaces.IDestructable, lantetra.lib.interfaces.IInitializable
    {
        /// <summary>
        /// Per instance like the thread below: each graph view has its own observer.
        /// </summary>
        private bool _isObservingModel = false;
        /// <summary>
        /// Observer thread started by initialize(); it is cleared only by destruct(), after
        /// destruct() has waited for the thread to finish.
        /// </summary>
        private Thread _thObserveModel = null;

        /// <summary>
        /// Parameterless callback type used to queue work on this control's Dispatcher from other
        /// threads.
        /// </summary>
        protected delegate void dispatcherCallback();

        /// <summary>
        /// Source of every EcgSetting read here; it is assigned before init() runs, because the
        /// constructor calls init() afterwards.
        /// </summary>
        protected lantetra.lib.controller.EcgController _controller = null;

        /// <summary>
        /// DataPoint.Undefined means no point is being dragged; MouseMove does nothing while it
        /// holds that value.
        /// </summary>
        private DataPoint _selectedPoint = DataPoint.Undefined;

        protected SubConfigView_DimmingMethodGraphModel _model = null;

        /// <summary>
        /// Placeholder until the first refresh(), which replaces it with the setting at the bank
        /// coordinates below.
        /// </summary>
        protected lantetra.lib.ecg_setting.EcgSetting _setting = new lantetra.lib.ecg_setting.EcgSetting(0, 0, 0);

        /// <summary>
        /// Memory bank, data offset and length that refresh() and the transformator factory use to
        /// locate this view's setting; all three start at 0.
        /// </summary>
        protected byte _memoryBankNumber = 0;
        protected byte _memoryBankDataOffset = 0;
        protected byte _memoryBankDataLength = 0;

        /// <summary>
        /// These default RoundTransformator instances mark the transformators as not yet chosen:
        /// init() replaces any transformator that is still a RoundTransformator or a
        /// VoidTransformator with one built by the factory.
        /// </summary>
        protected lantetra.lib.interfaces.ITransformator _transformatorX = new lantetra.lib.transformator.RoundTransformator();
        protected lantetra.lib.interfaces.ITransformator _transformatorY = new lantetra.lib.transformator.RoundTransformator();


        /**
         * @constructor SubConfigView_DimmingMethodGraph
         */
        public SubConfigView_DimmingMethodGraph(lantetra.lib.controller.EcgController pController)
            : base()
        {
            // Must run first so that MyOxyPlot exists before init() or the Model setter touch it.
            InitializeComponent();

            _controller = pController;

            // Does nothing while _model is still null, which is the case unless a derived class
            // has assigned a model before this point.
            init();
        }

        /**
         * @property   Model
         * @brief      Model of SubConfigView
         * @param      {SubConfigView_DimmingMethodGraphModel}  pModel  A model
         */
        public SubConfigView_DimmingMethodGraphModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;

                // HACK
                // Update model later to avoid InvalidOperationException, as this
                // may be set from a thread that is not allowed to manipulate this
                // view directly.
                Dispatcher.BeginInvoke(new dispatcherCallback(() => updateModel()));
            }
        }

        /**
         * @brief      Updates the model.
         */
        private void updateModel()
        {
            // Runs on the UI thread through the Dispatcher queue, so the model can be handed over
            // from a worker thread.
            MyOxyPlot.Model = _model;
        }

        /**
         * @brief      Initialize the model.
         */
        protected virtual void init()
        {
            // Without a model there is nothing to draw or to attach mouse handlers to.
            if (_model == null)
                return;

            lantetra.lib.factory.TransformatorFactory lFactory = new lantetra.lib.factory.TransformatorFactory(_controller);
            // Only default transformators are replaced, so a derived class that installed its own
            // transformator before calling init() keeps it; the "x" and "y" arguments ask the
            // factory for one transformator per axis.
            if (_transformatorX is lib.transformator.RoundTransformator || _transformatorX is lib.transformator.VoidTransformator)
            {
                _transformatorX = lFactory.produceTransformator(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength, "x");
            }
            else { }

            if (_transformatorY is lib.transformator.RoundTransformator || _transformatorY is lib.transformator.VoidTransformator)
            {
                _transformatorY = lFactory.produceTransformator(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength, "y");
            }
            else { }

            // The model is attached before refresh() so that InvalidatePlot redraws the chart that
            // is actually shown.
            MyOxyPlot.Model = _model;

            refresh();

            // Handlers are attached here and not in the Model setter, so they exist only for a
            // model that was present when init() ran.
            _model.MouseUp += OxyPlot_LineSeries_MouseUp;
            _model.MouseMove += OxyPlot_LineSeries_MouseMove;
            _model.MouseDown += OxyPlot_LineSeries_MouseDown;
        }

        /**
         * @brief      Refresh the model.
         */
        protected void refresh()
        {
            // The setting is re-read before the null check, so _setting stays current even when no
            // model is attached.
            _setting = _controller.getSetting(_memoryBankNumber, _memoryBankDataOffset, _memoryBankDataLength);

            if (_model == null)
                return;

            // draw() rebuilds every series and annotation from the current settings;
            // InvalidatePlot(true) then makes OxyPlot re-read that data, not just repaint.
            _model.draw();
            _model.InvalidatePlot(true);

            // Hook for derived views; it runs after every redraw, including every drag step and
            // every observer tick.
            saveSettings();
        }

        /**
         * @brief      Saves the settings.
         */
        protected virtual void saveSettings() { }

        /**
         * @brief      Event - serie left mouse button moved.
         *
         * @param      {object}             sender  The sender
         * @param      {OxyMouseEventArgs}  e       The event arguments
         */
        private void OxyPlot_LineSeries_MouseMove(object sender, OxyMouseEventArgs e)
        {
            // Mouse moves are ignored unless a drag is in progress.
            if (_selectedPoint.Equals(DataPoint.Undefined))
                return;

            // updatePoint returns the moved point, or DataPoint.Undefined when the old point is no
            // longer in Points, which ends the drag.
            _selectedPoint = ((SubConfigView_DimmingMethodGraphModel)MyOxyPlot.Model).updatePoint(_selectedPoint, e.Position);
            refresh();
        }

        /**
         * @brief      Event - serie left mouse button released.
         *
         * @param      {object}             sender  The sender
         * @param      {OxyMouseEventArgs}  e       The event arguments
         */
        private void OxyPlot_LineSeries_MouseUp(object sender, OxyMouseEventArgs e)
        {
            // Releasing the button ends any drag.
            _selectedPoint = DataPoint.Undefined;
        }

        /**
         * @brief      Event - series left mousebutton pressed
         *
         * @param      {object}             sender  The sender
         * @param      {OxyMouseEventArgs}  e       The event arguments
         */
        private void OxyPlot_LineSeries_MouseDown(object sender, OxyMouseEventArgs e)
        {
            SubConfigView_DimmingMethodGraphModel lModel = MyOxyPlot.Model as SubConfigView_DimmingMethodGraphModel;
            List<DataPoint> lRefPoints = _model.Points;
            // Looks for a series within 7 screen units of the click; a click farther from every
            // series returns without a redraw.
            Series lSelectedSeries = lModel.GetSeriesFromPoint(e.Position, 7);

            if (lSelectedSeries == null)
                return;

            DataPoint lPoint = lSelectedSeries.GetNearestPoint(e.Position, false).DataPoint;

            // Redraws the chart after a hit on a series.
            refresh();
        }

        /**
         * @brief      Threaded observe model settings.
         */
        private void thObserveModel()
        {
            // The loop also ends if the model is removed, so a view without a model stops polling
            // on its own.
            while (_isObservingModel && _model != null)
            {
                Debug.WriteLine("observing settings");

                // trigger always for now
                _model.UpdateGraph = true;

                if (_model.UpdateGraph)
                {
                    // refresh() touches the model and the chart, so it is queued on the UI thread
                    // instead of being called from this worker thread.
                    Dispatcher.BeginInvoke(new dispatcherCallback(() => refresh()));
                    // The flag is reset right after queuing; the refresh itself runs later on the
                    // UI thread.
                    _model.UpdateGraph = false;
                }
                else { }

                // The ~200 ms pause is split into 10 ms naps so that clearing _isObservingModel
                // stops the thread within about 10 ms, which keeps destruct() and initialize()
                // from waiting long.
                for (int i = 0; _isObservingModel && i < 20; i++)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /**
         * @brief      Destructs the object.
         */
        public void destruct()
        {
            // Clearing the flag first lets the observer loop exit while the model is torn down.
            _isObservingModel = false;

            // Only models that implement IDestructable, such as the LED degradation model, have
            // their own thread to stop.
            if (_model != null && _model is lantetra.lib.interfaces.IDestructable)
            {
                ((lantetra.lib.interfaces.IDestructable)_model).destruct();
            }
            else { }

            // Busy-waits until the observer has left its loop, so no refresh is queued by this
            // thread after destruct() returns.
            while (_thObserveModel != null && _thObserveModel.IsAlive)
            {
                // wait for thread to terminate ...
                Thread.Sleep(1);
            }
            _thObserveModel = null;
        }

        /**
         * @brief      Starts the thread observing the model.
         */
        public void initialize()
        {
            // Any running observer is stopped and waited for before the fields are
            // replaced, so only one observer thread per view is ever running.
            if (_thObserveModel != null && _thObserveModel.IsAlive)
            {
                // Calling initialize() twice therefore restarts the observer instead of running
                // two threads on the same flag.
                _isObservingModel = false;

                while (_thObserveModel.IsAlive)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            else { }

            // A fresh Thread is needed each time, because a Thread object cannot be started a
            // second time.
            _thObserveModel = new Thread(thObserveModel);
            // As a background thread it does not keep the process alive if destruct() is never
            // called.
            _thObserveModel.IsBackground = true;
            // The flag is set before Start() so the new thread does not see false and exit at
            // once.
            _isObservingModel = true;

            _thObserveModel.Start();
        }
    } // class SubConfigView_DimmingMethodGraph


    /// <summary>
    /// Model for the parallel channel setting. Its init() override runs from the base constructor,
    /// so the four settings are in place before base.init() and the first draw().
    /// </summary>
    public class SubConfigView_DimmingMethodGraphModel_Channel_Parallel : SubConfigView_DimmingMethodGraphModel
    {
        public SubConfigView_DimmingMethodGraphModel_Channel_Parallel(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            _settingDimmingMethod = _controller.getSetting(0xFF, 99, 1);
            _settingDaliLevel     = _controller.getSetting(0xFF, 103, 1);
            _settingLightLevel    = _controller.getSetting(0xFF, 102, 1);
            // Reads the same output-current setting as Channel_1; the other arguments are the
            // bank, offset and length used by getSetting.
            _outputCurrent        = _controller.getSetting(3, 1, 2);
            
            // Adds the axes and curve points once the settings are set.
            base.init();
        }
    }

    public class SubConfigView_DimmingMethodGraphModel_Channel_2 : SubConfigView_DimmingMethodGraphModel
    {
        public SubConfigView_DimmingMethodGraphModel_Channel_2(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        /// <summary>
        /// Same order as the other channel models: read the dimming method, DALI level, light level
        /// and output current, then call base.init().
        /// </summary>
        protected override void init()
        {
            _settingDimmingMethod = _controller.getSetting(0xFF, 95, 1);
            _settingDaliLevel = _controller.getSetting(0xFF, 94, 1);
            _settingLightLevel = _controller.getSetting(0xFF, 98, 1);
            // The output current for channel 2 is read from offset 11 of bank 3, where channel 1
            // uses offset 1.
            _outputCurrent = _controller.getSetting(3, 11, 2);

            base.init();
        }
    }

    /// <summary>
    /// Channel 1 variant; it differs from the others only in the setting offsets it reads.
    /// </summary>
    public class SubConfigView_DimmingMethodGraphModel_Channel_1 : SubConfigView_DimmingMethodGraphModel
    {
        public SubConfigView_DimmingMethodGraphModel_Channel_1(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            _settingDimmingMethod = _controller.getSetting(0xFF, 93, 1);
            _settingDaliLevel = _controller.getSetting(0xFF, 92, 1);
            _settingLightLevel = _controller.getSetting(0xFF, 91, 1);
            _outputCurrent = _controller.getSetting(3, 1, 2);

            base.init();
        }
    }

    /// <summary>
    /// PlotModel that draws a DALI-level to light-level curve. It shades the band above the light
    /// level at the current DALI level, marks the lowest reachable light level with a dashed line
    /// and labels the amplitude and PWM regions. Subclasses must set _settingDaliLevel,
    /// _settingLightLevel and _outputCurrent in their init() override before base.init(), because
    /// draw() and printAnnotations() read them without a null check; _settingDimmingMethod may stay
    /// null.
    /// </summary>
    public abstract class SubConfigView_DimmingMethodGraphModel : PlotModel
    {
        /// <summary>
        /// Margin added outside every axis bound, so values exactly on a bound, such as 0 or 254,
        /// lie inside the axis range.
        /// </summary>
        protected const double EPS_AXIS = 0.000001;

        /// <summary>
        /// Set by observers to request a redraw; plain field with no locking, written and read from
        /// several threads.
        /// </summary>
        private bool _updateGraph = false;
        /// <summary>
        /// Text annotation placed by a pixel offset from the top-left corner of the plot area
        /// instead of by data coordinates.
        /// </summary>
        private class CustomTextAnnotation : Annotation
        {
            public string Text { get; set; }
            public double X { get; set; }
            public double Y { get; set; }

            public CustomTextAnnotation() { }

            public override void Render(IRenderContext rc)
            {
                base.Render(rc);
                // X and Y are screen offsets, so the text keeps its position in pixels when the
                // axis ranges change.
                var lTextPosition = new ScreenPoint(this.PlotModel.PlotArea.Left + this.X, this.PlotModel.PlotArea.Top + this.Y);
                // Uses the annotation's own color and font settings, with 12 as the spacing
                // between lines.
                OxyPlot.RenderingExtensions.DrawMultilineText(rc, lTextPosition, this.Text, this.TextColor, this.Font, this.FontSize, this.FontWeight, 12);
            }
        }

        /// <summary>
        /// Short axis titles are only stored here and exposed through XTitleShort and YTitleShort.
        /// </summary>
        private string _xTitleShort = string.Empty,
                       _yTitleShort = string.Empty;

        /// <summary>
        /// All four stay null until a subclass init() assigns them.
        /// </summary>
        protected lantetra.lib.ecg_setting.EcgSetting _settingDaliLevel = null,
                                                         _settingLightLevel = null,
                                                         _settingDimmingMethod = null,
                                                         _outputCurrent = null;

        /// <summary>
        /// At this DALI level or above, the amplitude label is not shown.
        /// </summary>
        private const byte SHOW_TEXT_AMPLITUDE_DALI_LEVEL_THRESHOLD = 254;

        /// <summary>
        /// X is typed as Axis while Y is a LinearAxis; both are created as LinearAxis in the
        /// constructor.
        /// </summary>
        protected Axis X;
        protected LinearAxis Y;

        protected lantetra.lib.controller.EcgController _controller = null;

        /// <summary>
        /// Points holds the curve samples that updatePoint searches; ReferencePoint is set again on
        /// every draw().
        /// </summary>
        public string Title             { get; private set; }
        public List<DataPoint> Points   { get; private set; }
        public DataPoint ReferencePoint { get; private set; }

        /**
         * @constructor SubConfigView_DimmingMethodGraphModel
         * @param      {EcgController}  pController  The controller
         */
        public SubConfigView_DimmingMethodGraphModel(lantetra.lib.controller.EcgController pController)
            : base()
        {
            _controller = pController;

            PlotAreaBorderThickness = new OxyThickness(1);
            PlotAreaBorderColor = OxyColors.White;

            Title           = string.Empty;
            ReferencePoint  = new DataPoint();
            Points          = new List<DataPoint>();

            // The X axis covers DALI levels 0 to 254 and the Y axis light level 0 to 100 %, each
            // widened by EPS_AXIS. Zoom and pan are off so drag positions map to fixed axis
            // ranges.
            X = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                Minimum = -1 * EPS_AXIS,
                Maximum = 254 + 1 * EPS_AXIS,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.White,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColors.White,
                TextColor = OxyColors.White,
                Title = "DALI level [1]",
                TitleColor = OxyColors.White,
                TicklineColor = OxyColors.White,
                AxisTitleDistance = 25,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            Y = new LinearAxis()
            {
                Position = AxisPosition.Left,
                Minimum = -1 * EPS_AXIS,
                Maximum = 100 + 1 * EPS_AXIS,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.White,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColors.White,
                TextColor = OxyColors.White,
                Title = "Light level [%]",
                TitleColor = OxyColors.White,
                TicklineColor = OxyColors.White,
                AxisTitleDistance = 25,
                MajorStep = 25,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            // This virtual call runs the subclass init() before the subclass constructor body, so
            // overrides must not depend on anything that body sets.
            init();
        }

        /**
         * @brief      Initialize the graph.
         */
        protected virtual void init()
        {
            // add axes
            Axes.Add(X);
            // Axes are added here, after the subclass has set any ranges, so every model gets
            // exactly these two axes.
            Axes.Add(Y);

            // Samples the DALI curve every 0.1 level, about 2,540 points. Because 0.1 is added
            // repeatedly as a double, the last sample may fall just short of 254.
            for (double x = 0; x <= 254; x += 0.1)
            {
                Points.Add(new DataPoint(x, Dali.DimmingCurve.daliLevelToLightLevel(x)));
            }
        }

        /**
         * @brief      Gets or sets whether the graph needs an update.
         */
        public bool UpdateGraph
        {
            // Read and written without locking by the observer thread of the view and by the
            // degradation model's observer.
            get
            {
                return _updateGraph;
            }
            set
            {
                _updateGraph = value;
            }
        }

        /**
         * @brief      Gets the axis x.
         *
         * @return     The axis x.
         */
        public Axis getAxisX()
        {
            // The returned axis is the live instance, so changes through it apply to the chart
            // directly.
            return X;
        }

        /**
         * @brief      Gets the axis y.
         *
         * @return     The axis y.
         */
        public Axis getAxisY()
        {
            return Y;
        }

        /**
         * @brief      Sets the x axis title.
         *
         * @param      {string}  pTitle       The title
         * @param      {string}  pTitleShort  The title short
         */
        public void setXAxisTitle(string pTitle, string pTitleShort)
        {
            // Only the long title appears on the axis; the short one is just stored.
            X.Title = pTitle;
            _xTitleShort = pTitleShort;
        }

        /**
         * @brief      Sets the x axis minimum value.
         *
         * @param      {double}  pValue  The minimum value
         */
        public void setXAxisMinValue(double pValue)
        {
            // The bound is widened by EPS_AXIS: setXAxisMinValue(0) gives -0.000001, so a point at
            // 0 stays inside the axis.
            X.Minimum = pValue - EPS_AXIS;
        }

        /**
         * @brief      Sets the x axis maximum value.
         *
         * @param      {double}  pValue  The value
         */
        public void setXAxisMaxValue(double pValue)
        {
            // The bound is widened by EPS_AXIS: setXAxisMaxValue(10) gives 10.000001.
            X.Maximum = pValue + EPS_AXIS;
        }

        /**
         * @brief      Sets the x axis major step.
         *
         * @param      {double}  pMajorStep  The major step
         */
        public void setXAxisMajorStep(double pMajorStep)
        {
            // Sets the spacing between major ticks and grid lines.
            X.MajorStep = pMajorStep;
        }

        /**
         * @brief      Sets the y axis title.
         *
         * @param      {string}  pTitle       The title
         * @param      {string}  pTitleShort  The title short
         */
        public void setYAxisTitle(string pTitle, string pTitleShort)
        {
            // Same pattern as setXAxisTitle for the vertical axis.
            Y.Title = pTitle;
            _yTitleShort = pTitleShort;
        }

        /**
         * @brief      Sets the y axis minimum value.
         *
         * @param      {double}  pValue  The value
         */
        public void setYAxisMinValue(double pValue)
        {
            // Widened by EPS_AXIS like the X bounds; for example, setYAxisMinValue(250) gives
            // 249.999999.
            Y.Minimum = pValue - EPS_AXIS;
        }

        /**
         * @brief      Sets the y axis maximum value.
         *
         * @param      {double}  pValue  The value
         */
        public void setYAxisMaxValue(double pValue)
        {
            Y.Maximum = pValue + EPS_AXIS;
        }

        /**
         * @brief      Sets the y axis major step.
         *
         * @param      {double}  pMajorStep  The major step
         */
        public void setYAxisMajorStep(double pMajorStep)
        {
            Y.MajorStep = pMajorStep;
        }

        /**
         * @brief      Sets the x axis label formatter.
         *
         * @param      {Func<double, string>}  pFormatter  The formatter
         */
        public void setXAxisLabelFormatter(System.Func<double, string> pFormatter)
        {
            // The formatter turns each tick value into its label text.
            X.LabelFormatter = pFormatter;
        }

        /// <summary>
        /// Returns the value last passed to setXAxisTitle, or an empty string.
        /// </summary>
        public string XTitleShort
        {
            get
            {
                return _xTitleShort;
            }
        }

        public string YTitleShort
        {
            get
            {
                return _yTitleShort;
            }
        }

        /// <summary>
        /// Rebuilds every series from scratch on each call, so it can run on every refresh or drag
        /// step without piling up series.
        /// </summary>
        public void draw()
        {
            // A canonical spline smooths the line between the 0.1-level samples.
            LineSeries lCurrentDimCurveSerie = new LineSeries()
            {
                Color = OxyColors.YellowGreen,
                LineJoin = LineJoin.Round,
                InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline
            };

            LineSeries lReferencePointSerie = new LineSeries()
            {
                MarkerType = MarkerType.Circle,
                MarkerFill = OxyColors.White,
                MarkerSize = 5
            };
            
            // The reference point sits on the curve at the configured DALI level: level 200 gives
            // the point (200, daliLevelToLightLevel(200)).
            int lReferencePointX = _settingDaliLevel.getValue();
            double lReferencePointY = Dali.DimmingCurve.daliLevelToLightLevel(lReferencePointX);
            ReferencePoint = new DataPoint(lReferencePointX, lReferencePointY);
            lReferencePointSerie.Points.Add(ReferencePoint);

            LineSeries lLineInvalidLightLevel = new LineSeries()
            {
                Color = OxyColors.Gray,
                LineStyle = LineStyle.Dash
            };

            //
            // output current 
            //
            int lInvalidRangeMax = (int)Math.Ceiling(_outputCurrent.MinValue * 100.0 / (double)_outputCurrent.getValue());

            // The dashed line spans the full X range at the lowest light level the output current
            // allows, computed as ceil(MinValue*100/current). For example, MinValue 100 and
            // current 350 give ceil(28.57) = 29, so the line is drawn at 29 %.
            DataPoint lDataPointLeft  = new DataPoint(0, lInvalidRangeMax),
                      lDataPointRight = new DataPoint(254, lInvalidRangeMax);
            lLineInvalidLightLevel.Points.Add(lDataPointLeft);
            lLineInvalidLightLevel.Points.Add(lDataPointRight);

            // Points is copied into a new series each time, so edits to Points appear on the next
            // draw().
            foreach (DataPoint lPoint in Points)
            {
                lCurrentDimCurveSerie.Points.Add(lPoint);
            }

            // create serie to display area above current dimming curve
            AreaSeries lRangeAreaSerie = new AreaSeries();
            // Semi-transparent green fill with no outline.
            lRangeAreaSerie.Fill = OxyColor.FromArgb(80, 27, 155, 20);
            lRangeAreaSerie.Color = OxyColors.Transparent;
            // The four corners enclose the band from the reference light level up to 100 % across
            // the full DALI range.
            lRangeAreaSerie.Points.Add(new DataPoint(0, 100));
            lRangeAreaSerie.Points.Add(new DataPoint(254, 100));
            lRangeAreaSerie.Points.Add(new DataPoint(254, lReferencePointY));
            lRangeAreaSerie.Points.Add(new DataPoint(0, lReferencePointY));

            // add series to model
            Series.Clear();
            // Draw order: the shaded band goes first, so the curve and the dashed line are painted
            // over it.
            Series.Add(lRangeAreaSerie);
            Series.Add(lCurrentDimCurveSerie);
            Series.Add(lLineInvalidLightLevel);

            // Annotations are rebuilt after the series so the labels match the current settings.
            printAnnotations();
        }

        private void printAnnotations()
        {
            // The stored light level is used as a duty cycle in percent when placing the labels.
            int lPwmDutyCycle = _settingLightLevel.getValue();

            // The labels are placed in the middle of the two vertical parts that the duty cycle
            // splits 165 pixels into. At duty 40, the Amplitude label sits at (60*1.65)/2-10 =
            // 39.5 and the PWM label at (40*1.65)/2 + 60*1.65 - 10 = 122.
            CustomTextAnnotation lAmplAnnotation = new CustomTextAnnotation()
            {
                TextColor = OxyColors.White,
                X = 450,
                Y = ((100 - lPwmDutyCycle) * 1.65) / 2 - 10,
                Text = "Amplitude"
            },
                                 lPwmAnnotation = new CustomTextAnnotation()
                                 {
                                     TextColor = OxyColors.White,
                                     X = 450,
                                     Y = (lPwmDutyCycle * 1.65) / 2 + ((100 - lPwmDutyCycle) * 1.65) - 10,
                                     Text = "PWM"
                                 };
            // With amplitude dimming, the PWM part is labeled as not used.
            if (isAmplitudeDimming())
            {
                lPwmAnnotation.Text = "not used";
            }
            else { }

            // Cleared first so that repeated draws do not stack labels.
            Annotations.Clear();

            // At DALI level 254 and above, only the PWM label is shown.
            if (_settingDaliLevel.getValue() < SHOW_TEXT_AMPLITUDE_DALI_LEVEL_THRESHOLD)
            {
                Annotations.Add(lAmplAnnotation);
            }
            else { }

            Annotations.Add(lPwmAnnotation);
        }

        /// <summary>
        /// Returns false when no dimming-method setting was assigned.
        /// </summary>
        private bool isAmplitudeDimming()
        {
            bool lRet = false;

            if (_settingDimmingMethod != null)
            {
                // Only bits 1 to 3 are compared, so 5 (0b101) masks to 4 and counts as amplitude
                // dimming, while 6 masks to 6 and does not.
                lRet = (_settingDimmingMethod.getValue() & 0xE) == 4;
            }
            else { }

            return lRet;
        }

        private void thUpdate() { }

        /// <summary>
        /// Clamps a dragged X to the axis range and otherwise rounds it to one decimal, matching
        /// the 0.1 sampling step. For example, 300 gives 254, -5 gives 0 and 37.46 gives 37.5.
        /// </summary>
        private double mapToLimitX(double pX)
        {
            double lRet = 0.0;

            // Both bounds carry EPS_AXIS, so removing it returns the exact limit that was set.
            if (pX >= X.Maximum - EPS_AXIS)
            {
                lRet = X.Maximum - EPS_AXIS;
            }
            else if (pX <= X.Minimum - EPS_AXIS)
            {
                // Adding EPS_AXIS to Minimum, which is limit minus EPS_AXIS, gives back the exact
                // lower limit.
                lRet = X.Minimum + EPS_AXIS;
            }
            else
            {
                lRet = Math.Round(pX, 1);
            }

            return lRet;
        }

        /// <summary>
        /// Same clamping as mapToLimitX, but in-range values are rounded to whole numbers: 37.6
        /// gives 38 and 120 gives 100.
        /// </summary>
        private double mapToLimitY(double pY)
        {
            double lRet = 0.0;

            if (pY >= Y.Maximum - EPS_AXIS)
            {
                lRet = Y.Maximum - EPS_AXIS;
            }
            else if (pY <= Y.Minimum - EPS_AXIS)
            {
                lRet = Y.Minimum + EPS_AXIS;
            }
            else
            {
                // Whole-number rounding keeps dragged light levels on integer percent.
                lRet = Math.Round(pY);
            }

            return lRet;
        }

        /// <summary>
        /// Maps a screen position to data space and returns the clamped new point. It returns
        /// DataPoint.Undefined if pRef is not found in Points, which ends a drag in the view.
        /// </summary>
        public DataPoint updatePoint(DataPoint pRef, ScreenPoint pNew)
        {
            DataPoint lRet = DataPoint.Undefined;

            // Exact double comparison; a point changed by rounding elsewhere would no longer be
            // found.
            int lIndex = Points.FindIndex(x => x.X == pRef.X && x.Y == pRef.Y);
            
            // Not found: no redraw happens and Undefined is returned.
            if (lIndex < 0)
                return lRet;
            
            // Converts pixels to data coordinates using the current X and Y axes.
            DataPoint lNewPos = Axis.InverseTransform(pNew, X, Y);
            double lNewY = 0.0;
            double lNewX = 0.0;

            //
            // y
            //
            lNewY = mapToLimitY(lNewPos.Y);

            //
            // x
            //
            if (lIndex > 0 && lIndex < (Points.Count-1) )
            {
                // Only inner points may move horizontally.
                lNewX = mapToLimitX(lNewPos.X);
            }
            else
            {
                // The first and last points keep their X, so the curve always spans the full
                // range.
                lNewX = pRef.X;
            }

            // The new point is only returned; Points itself is not updated here.
            lRet = new DataPoint(lNewX, lNewY);
            
            // Redraws with the current Points and settings.
            draw();

            return lRet;
        }
    } // class SubConfigView_DimmingMethodGraphModel

  
    /// <summary>
    /// The 2D graph models only configure axes and then defer to base.init(). Every setter here
    /// runs before base.init(), so the ranges, steps, titles and _numMaxPoints are in place when
    /// the base builds the graph.
    /// </summary>
    class SubConfigView_2DGraphModel_DRI_LightDetection : SubConfigView_2DGraphModel
    {
        public SubConfigView_2DGraphModel_DRI_LightDetection(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            this.setXAxisMinValue(0);
            this.setXAxisMaxValue(10);
            this.setYAxisMinValue(0);
            this.setYAxisMaxValue(100);
            this.setXAxisMajorStep(2);
            this.setYAxisMajorStep(25);

            this.setXAxisTitle("DRI resistor [kOhm]", "DRI resistor");
            this.setYAxisTitle("Light level [%]", "Light level");

            // Eleven points matches 0 to 10 on the X axis in steps of 1.
            this._numMaxPoints = 11;

            base.init();
        }
    }

    /// <summary>
    /// Same X range as the light-detection model; only the Y axis title differs.
    /// </summary>
    class SubConfigView_2DGraphModel_DRI_LedTemperatureDetection : SubConfigView_2DGraphModel
    {
        public SubConfigView_2DGraphModel_DRI_LedTemperatureDetection(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            this.setXAxisMinValue(0);
            this.setXAxisMaxValue(10);
            this.setYAxisMinValue(0);
            this.setYAxisMaxValue(100);
            this.setXAxisMajorStep(2);
            this.setYAxisMajorStep(25);

            this.setXAxisTitle("DRI resistor [kOhm]", "DRI resistor");
            this.setYAxisTitle("Output current [%]", "Output current");

            this._numMaxPoints = 11;

            base.init();
        }
    }

    /// <summary>
    /// Here the Y axis shows absolute current from 250 to 900 instead of a percentage.
    /// </summary>
    class SubConfigView_2DGraphModel_DRI_ResistorDetection : SubConfigView_2DGraphModel
    {
        public SubConfigView_2DGraphModel_DRI_ResistorDetection(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            this.setXAxisMinValue(0);
            this.setXAxisMaxValue(10);
            // The Y axis starts at 250, and its major step of 250 gives ticks at 250, 500 and 750.
            this.setYAxisMinValue(250);
            this.setYAxisMaxValue(900);
            this.setXAxisMajorStep(2);
            this.setYAxisMajorStep(250);

            this.setXAxisTitle("DRI resistor [kOhm]", "DRI resistor");
            this.setYAxisTitle("Output current [mA]", "Output current");

            this._numMaxPoints = 11;

            base.init();
        }
    }

    /// <summary>
    /// Graph of additional output current against operating time. It has its own background thread
    /// that caps the Y axis at the headroom between the configured current and the channel maximum.
    /// </summary>
    class SubConfigView_2DGraphModel_LedDegradation_2_Channel : SubConfigView_2DGraphModel, lantetra.lib.interfaces.IDestructable, lantetra.lib.interfaces.IInitializable
    {
        /// <summary>
        /// Upper limit of the Y axis in percent; the observer never sets the axis above this value.
        /// </summary>
        private const double MAX_ADDITIONAL_CURRENT = 50;
        /// <summary>
        /// Per instance, so each model has its own flag and thread.
        /// </summary>
        private bool _isObserving = false;
        /// <summary>
        /// Same lifecycle as the view's observer: started by initialize() and stopped by
        /// destruct().
        /// </summary>
        private Thread _thObserveSettings = null;

        /// <summary>
        /// Null here; a subclass such as LedDegradation_C must assign them before initialize(),
        /// because thObserve reads the two channel settings at once.
        /// </summary>
        protected lantetra.lib.ecg_setting.EcgSetting _outputCurrentSettingChannel1 = null,
                                                         _outputCurrentSettingChannel2 = null,
                                                         _channelSelectionSetting = null;

        public SubConfigView_2DGraphModel_LedDegradation_2_Channel(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        /// <summary>
        /// The fixed axis setup runs before base.init(); thObserve may later change the Y maximum
        /// and step.
        /// </summary>
        protected override void init()
        {
            setXAxisMinValue(0);
            setXAxisMaxValue(200);
            setYAxisMinValue(0);
            // Starts at 50 % until the observer narrows it.
            setYAxisMaxValue(MAX_ADDITIONAL_CURRENT);
            setXAxisTitle("Operating time [x1.000 h]", "Operating time");
            setYAxisTitle("Additional output current [%]", "Add. current");

            _numMaxPoints = 11;

            base.init();
        }

        /// <summary>
        /// Computes the headroom once per thread start, so a later change to the currents takes
        /// effect only after initialize() restarts the thread.
        /// </summary>
        private void thObserve()
        {
            int lOutpCInit_1 = _outputCurrentSettingChannel1.getValue();
            int lOutpCInit_2 = _outputCurrentSettingChannel2.getValue();

            // Headroom in percent is (MaxValue - current)*100/current. For example, MaxValue 500
            // and current 350 give 42.86 %.
            double lOutpCMax_1 = ((_outputCurrentSettingChannel1.MaxValue - lOutpCInit_1) * 100.0) / lOutpCInit_1;
            double lOutpCMax_2 = ((_outputCurrentSettingChannel2.MaxValue - lOutpCInit_2) * 100.0) / lOutpCInit_2;

            double lYMax = MAX_ADDITIONAL_CURRENT;
            double lAddCurrent = 0;
            double lYMaxOld = lYMax;

            // Runs until destruct() or initialize() clears _isObserving.
            while (_isObserving)
            {
                Debug.WriteLine("observing settings");

                // Rescaling happens only when the channel-selection setting holds exactly one
                // value.
                if (_channelSelectionSetting != null && _channelSelectionSetting.Values.Count == 1)
                {
                    lYMax = MAX_ADDITIONAL_CURRENT;
                    lAddCurrent = 0;
                    int lChannelSelection = _channelSelectionSetting.getValue();

                    // Selection 1 or 2 picks that channel's headroom; any other value uses the
                    // larger of the two.
                    if (lChannelSelection == 1)
                    {
                        lAddCurrent = lOutpCMax_1;
                    }
                    else if(lChannelSelection == 2)
                    {
                        lAddCurrent = lOutpCMax_2;
                    }
                    else
                    {
                        lAddCurrent = Math.Max(lOutpCMax_1, lOutpCMax_2);
                    }

                    // The result is capped at 50 % and raised to at least 1 %. A current above
                    // MaxValue gives negative headroom, which therefore becomes 1 %.
                    lYMax = Math.Min(lAddCurrent, lYMax);
                    lYMax = Math.Max(lYMax, 1);

                    // The maximum and the step are rounded up to whole numbers. For 42.86 this
                    // gives a maximum of 43 and a step of ceil(21.43) = 22, which makes two major
                    // intervals.
                    setYAxisMaxValue(Math.Ceiling(lYMax));
                    setYAxisMajorStep(Math.Ceiling(lYMax / 2.0));

                    // UpdateGraph is requested only when the cap changes, so a steady setting
                    // causes no repeated redraw requests.
                    if (lYMax != lYMaxOld)
                    {
                        lYMaxOld = lYMax;
                        UpdateGraph = true;
                    }
                    else { }
                }
                else { }
                
                // Polls about every 200 ms; destruct() may wait up to that long for the loop to
                // notice the flag.
                System.Threading.Thread.Sleep(200);
            }
        }

        public void destruct()
        {
            // Clearing the flag lets thObserve leave its loop after its current sleep.
            _isObserving = false;

            // Waits for the thread to finish so that no axis change happens after destruct()
            // returns.
            while (_thObserveSettings != null && _thObserveSettings.IsAlive)
            {
                // wait for thread to terminate ...
                Thread.Sleep(1);
            }
            _thObserveSettings = null;
        }

        public void initialize()
        {
            // A running observer is stopped and awaited first, so each model has at most one
            // thread.
            if (_thObserveSettings != null && _thObserveSettings.IsAlive)
            {
                _isObserving = false;

                while (_thObserveSettings.IsAlive)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            else { }

            // A new thread each time, because a finished Thread cannot be restarted; the flag is
            // set before Start() so the loop runs.
            _thObserveSettings = new Thread(thObserve);
            _thObserveSettings.IsBackground = true;
            _isObserving = true;

            _thObserveSettings.Start();
        }
    } // class SubConfigView_2DGraphModel_LedDegradation_2_Channel

    /// <summary>
    /// Supplies the two channel output-current settings and the channel selection that the
    /// degradation model's observer needs.
    /// </summary>
    class SubConfigView_2DGraphModel_LedDegradation_C : SubConfigView_2DGraphModel_LedDegradation_2_Channel
    {
        public SubConfigView_2DGraphModel_LedDegradation_C(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            // These are assigned before base.init(), and so before any initialize() call can start
            // the observer that reads them.
            _outputCurrentSettingChannel1 = _controller.getSetting(3, 1, 2);
            _outputCurrentSettingChannel2 = _controller.getSetting(3, 11, 2);
            _channelSelectionSetting      = _controller.getSetting(3, 99, 1);

            base.init();
        }
    } // class SubConfigView_2DGraphModel_LedDegradation_C

    /// <summary>
    /// Light level over 0 to 60 minutes, with major ticks every 10 minutes.
    /// </summary>
    class SubConfigView_2DGraphModel_DRI_MovementDetection : SubConfigView_2DGraphModel
    {
        public SubConfigView_2DGraphModel_DRI_MovementDetection(lantetra.lib.controller.EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            this.setXAxisMinValue(0);
            // Eleven points over 60 minutes.
            this.setXAxisMaxValue(60);
            this.setYAxisMinValue(0);
            this.setYAxisMaxValue(100);
            this.setXAxisMajorStep(10);
            this.setYAxisMajorStep(25);

            this.setXAxisTitle("Time [min]", "Time");
            this.setYAxisTitle("Light level [%]", "Light level");

            this._numMaxPoints = 11;

            base.init();
        }
    }
} // namespace lantetra.views.sub_cfg_views
