/*
 * LED degradation graph view for type F. Before calling base.init(), its init sets the address to
 * bank 0x03, offset 0x39, 22 bytes, creates the model, and reads the one-byte
 * _activateGraphSetting at bank 0x03, offset 0x38.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_2DGraph_LedDegradation_F : SubConfigView_2DGraph_LedDegradation
    {
        public SubConfigView_2DGraph_LedDegradation_F(EcgController pController) : base(pController)
        {

        }
        protected override void init()
        {
            _memoryBankNumber = 0x03;
            _memoryBankDataOffset = 0x39;
            _memoryBankDataLength = 22;
            _model = new SubConfigView_2DGraphModel_LedDegradation_B(_controller);
            _activateGraphSetting = _controller.getSetting(0x03, 0x38, 0x01);
            base.init();
        }
    }
}
