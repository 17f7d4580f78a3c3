/*
 * Configures a graph model for output current in percent over internal ECG temperature, using
 * fixed axes. X runs from -25 to 150 °C and Y from 0 to 100 %, both in steps of 25, and the model
 * takes at most 11 points. Unlike the LED-degradation model, it reads no setting.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_2DGraphModel_Temperature : SubConfigView_2DGraphModel
    {
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraphModel_Temperature(EcgController pController) : base(pController)
        {}

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            setXAxisMinValue(-25);
            setXAxisMaxValue(150);
            setYAxisMinValue(0);
            setYAxisMaxValue(100);
            setXAxisMajorStep(25);
            setYAxisMajorStep(25);

            setXAxisTitle("Internal ECG temperature [°C]", "Temperature");
            setYAxisTitle("Output current [%]", "Output current");

            // Eleven points fit the 22-byte curve blocks, which hold two bytes per point.
            _numMaxPoints = 11;

            // Called last, so the base model starts from these limits.
            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
