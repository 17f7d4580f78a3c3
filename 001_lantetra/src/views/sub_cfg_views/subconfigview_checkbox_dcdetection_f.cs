/*
 * DC detection checkbox for type F. The constructor hands its address straight to the base, and
 * init reads the one-byte _activateSetting at bank 3, offset 0x19 - 0x00, before calling
 * base.init().
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_Checkbox_DcDetection_F : SubConfigView_Checkbox_DcDetection
    {
        public SubConfigView_Checkbox_DcDetection_F(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength) : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {

        }

        protected override void init()
        {   
            _activateSetting = _controller.getSetting(3, 0x19 - 0x00, 0x01);
            base.init();
        }
    }
}
