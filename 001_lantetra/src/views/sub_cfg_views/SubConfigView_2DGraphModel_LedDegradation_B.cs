/*
 * Graph model for the second LED-degradation variant. Its init only picks the two-byte
 * output-current setting at bank 3, offset 21, and then hands over to the shared LED-degradation
 * init, which uses that setting to size the Y axis.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_2DGraphModel_LedDegradation_B : SubConfigView_2DGraphModel_LedDegradation
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraphModel_LedDegradation_B(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            // Assigned before base.init, because the parent reads this setting to build its
            // transformator and to cap the Y range.
            _outputCurrentSetting = _controller.getSetting(3, 21, 2);

            base.init();
        }
    }

    //-------------------------------------------------------------------------------------------
}
