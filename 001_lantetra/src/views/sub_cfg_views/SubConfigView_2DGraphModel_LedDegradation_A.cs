/*
 * Graph model for the first LED-degradation variant. Its init only picks the two-byte
 * output-current setting at bank 3, offset 0, and then hands over to the shared LED-degradation
 * init, which uses that setting to size the Y axis.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_2DGraphModel_LedDegradation_A : SubConfigView_2DGraphModel_LedDegradation
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraphModel_LedDegradation_A(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            // Must be assigned before base.init, because the parent reads _outputCurrentSetting to
            // build its transformator and Y range.
            _outputCurrentSetting = _controller.getSetting(3, 0, 2);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
