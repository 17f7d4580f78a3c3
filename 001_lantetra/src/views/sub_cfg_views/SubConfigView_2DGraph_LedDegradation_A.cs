/*
 * Points the LED-degradation graph at the 22-byte curve block at bank 3, offset 41, with the
 * activation byte at offset 40. It uses model variant A, which sizes its Y axis from the
 * output-current setting at bank 3, offset 0.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.factory;

    internal class SubConfigView_2DGraph_LedDegradation_A : SubConfigView_2DGraph_LedDegradation
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
       
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_LedDegradation_A(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            _memoryBankNumber = 3;
            _memoryBankDataOffset = 41;
            _memoryBankDataLength = 22;
            // Created before base.init, which initializes the model and then runs the graph setup.
            _model = new SubConfigView_2DGraphModel_LedDegradation_A(_controller);
            // Activation byte polled by the inherited observer; a nonzero value marks the graph
            // active.
            _activateGraphSetting = _controller.getSetting(3, 40, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
