/*
 * LED degradation graph view for type E. Its init fixes the view's address to bank 0x03, offset
 * 0x01, 22 bytes, creates the E model, and reads the one-byte _activateGraphSetting at bank 0x03,
 * offset 0x00, all before calling base.init().
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_2DGraph_LedDegradation_E : SubConfigView_2DGraph_LedDegradation
    {
        public SubConfigView_2DGraph_LedDegradation_E(EcgController pController) : base(pController)
        {

        }
        protected override void init()
        {
            _memoryBankNumber = 0x03;
            _memoryBankDataOffset = 0x01;
            _memoryBankDataLength = 22;
            _model = new SubConfigView_2DGraphModel_LedDegradation_E(_controller);
            _activateGraphSetting = _controller.getSetting(0x03, 0x00, 0x01);
            base.init();
        }
    }
}
