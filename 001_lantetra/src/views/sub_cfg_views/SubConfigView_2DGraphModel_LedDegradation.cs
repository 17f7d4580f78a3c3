/*
 * Sets up the axes of a graph model that plots additional output current in percent against
 * operating time. A subclass assigns the output-current setting and then calls this init. This
 * init builds a transformator for that setting and transforms the stored current. It then measures
 * how far that value lies below the setting's MaxValue, in percent, and uses the result to cap the
 * Y axis at no more than 50. The X axis runs from 0 to 200, the model takes 11 points, and the
 * shared graph-model init runs last.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.factory;
    using lantetra.lib.interfaces;
    using lantetra.lib.transformator;

    internal class SubConfigView_2DGraphModel_LedDegradation : SubConfigView_2DGraphModel
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        protected EcgSetting _outputCurrentSetting = null;
        /// <summary>
        /// Default until init replaces it from the factory; init does so only when
        /// _outputCurrentSetting is set.
        /// </summary>
        protected ITransformator _outputCurrentTransformator = new VoidTransformator();

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraphModel_LedDegradation(EcgController pController) : base(pController)
        {
            // do nothing
        }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            TransformatorFactory transformatorFactory = new TransformatorFactory(_controller);
            if (_outputCurrentSetting != null)
            {
                // The empty string is passed as the axis argument, where the graph views pass "x"
                // or "y".
                _outputCurrentTransformator = transformatorFactory.produceTransformator(_outputCurrentSetting.MemBnkNum, _outputCurrentSetting.DataOffset, _outputCurrentSetting.DataLen, string.Empty);
            }

            // Y range used when there is no setting, or when its values are null or longer than
            // two bytes.
            double rangeUntilThreshold = 50;

            if (_outputCurrentSetting != null && _outputCurrentSetting.Values != null && _outputCurrentSetting.Values.Count <= 2)
            {
                int currSetting = _outputCurrentSetting.getValue();
                _outputCurrentTransformator.transform(ref currSetting);
                // Headroom of MaxValue over the transformed current, in percent; e.g. MaxValue
                // 1500 and current 1200 give (300 * 100) / 1200 = 25.
                double maxPercent = ((_outputCurrentSetting.MaxValue - currSetting) * 100.0) / currSetting;

                // Caps the range at 50, so MaxValue 1500 with current 600 gives 150 but becomes
                // 50.
                rangeUntilThreshold = System.Math.Min(maxPercent, rangeUntilThreshold);
                // Keeps at least 1 so the axis still has a range when the current reaches or
                // passes MaxValue and maxPercent drops to zero or below.
                rangeUntilThreshold = System.Math.Max(rangeUntilThreshold, 1);
            }
            else
            {
                // do nothing, no update
            }

            setXAxisMinValue(0);
            setXAxisMaxValue(200);
            setYAxisMinValue(0);
            setYAxisMaxValue(System.Math.Ceiling(rangeUntilThreshold));
            // Half the range, rounded up; e.g. a range of 25 gives a step of 13.
            setYAxisMajorStep(System.Math.Ceiling(rangeUntilThreshold / 2));

            setXAxisTitle("Operating time [x1.000 h]", "Operating time");
            setYAxisTitle("Additional output current [%]", "Add. current");

            _numMaxPoints = 11;

            // Runs after the axis limits and point count are set, so the base model starts from
            // them.
            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
