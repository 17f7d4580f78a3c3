/*
 * Temperature graph view for type F. Its init points the view at bank 0x03, offset 0x20, 22 bytes,
 * creates the temperature model, and reads the one-byte _activateGraphSetting at offset 0x1E
 * before calling base.init().
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_2DGraph_Temperature_F : SubConfigView_2DGraph_Temperature
    {
        public SubConfigView_2DGraph_Temperature_F(EcgController pController) : base(pController)
        {

        }

        protected override void init()
        {
            _memoryBankNumber = 0x03;
            _memoryBankDataOffset = 0x20;
            _memoryBankDataLength = 22;
            _model = new SubConfigView_2DGraphModel_Temperature(_controller);
            _activateGraphSetting = _controller.getSetting(0x03, 0x1E, 0x01);
            base.init();
        }
    }
}
