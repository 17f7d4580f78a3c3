/*
 * Points the LED-degradation graph at the 22-byte curve block at bank 3, offset 77, with the
 * activation byte just before it at offset 76. It pairs the view with the
 * SubConfigView_2DGraphModel_LedDegradation_C model and then runs the shared LED-degradation init.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.factory;

    internal class SubConfigView_2DGraph_LedDegradation_C : SubConfigView_2DGraph_LedDegradation
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
       
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_LedDegradation_C(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            _memoryBankNumber = 3;
            _memoryBankDataOffset = 77;
            _memoryBankDataLength = 22;
            // Created before base.init, which initializes the model if it is IInitializable and
            // then runs the graph setup.
            _model = new SubConfigView_2DGraphModel_LedDegradation_C(_controller);
            // Activation byte polled by the inherited observer; a nonzero value marks the graph
            // active.
            _activateGraphSetting = _controller.getSetting(3, 76, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
