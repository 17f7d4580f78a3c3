/*
 * Points the LED-degradation graph at the 22-byte curve block at bank 3, offset 67, with the
 * activation byte at offset 66. It uses model variant B, which sizes its Y axis from the
 * output-current setting at bank 3, offset 21.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_2DGraph_LedDegradation_B : SubConfigView_2DGraph_LedDegradation
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_LedDegradation_B(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            _memoryBankNumber = 3;
            _memoryBankDataOffset = 67;
            _memoryBankDataLength = 22;
            // Created before base.init, which initializes the model and then runs the graph setup.
            _model = new SubConfigView_2DGraphModel_LedDegradation_B(_controller);
            // Activation byte polled by the inherited observer; a nonzero value marks the graph
            // active.
            _activateGraphSetting = _controller.getSetting(3, 66, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
