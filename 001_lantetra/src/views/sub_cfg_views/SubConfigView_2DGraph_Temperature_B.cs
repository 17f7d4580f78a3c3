/*
 * Temperature graph view for the 22-byte curve block at bank 3, offset 42. It uses the fixed-axis
 * temperature model and reads its activation from the one-byte setting at bank 3, offset 40. Every
 * field is set before base.init runs.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_2DGraph_Temperature_B : SubConfigView_2DGraph_Temperature
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_Temperature_B(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
        // methods
        //------------------------------------------------------------------------------------------- 
        protected override void init()
        {
            _memoryBankNumber = 3;
            _memoryBankDataOffset = 42;
            // 22 bytes match the model's 11-point limit at two bytes per point.
            _memoryBankDataLength = 22;
            // Fixed axes from -25 to 150 °C and 0 to 100 %, with no setting read.
            _model = new SubConfigView_2DGraphModel_Temperature(_controller);
            // One-byte setting whose value decides whether the graph counts as active.
            _activateGraphSetting = _controller.getSetting(3, 40, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
