/*
 * Channel-2 dimming-method slider. init points the activation check at setting (0xFF, 95, 1), the
 * byte the channel-2 combo box edits, before running the base init.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using System;

    internal class SubConfigView_Slider_Helper_DimmingMethod_Channel_2 : SubConfigView_Slider_Helper_DimmingMethod
    {
        public SubConfigView_Slider_Helper_DimmingMethod_Channel_2(EcgController pController, Byte pMemoryBankNumber, Byte pMemoryBankDataOffset, Byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {
        }

        protected override void init()
        {
            this._activateSetting = this._controller.getSetting(0xFF, 0x00 + 95, 1);

            base.init();
        }
    }
}
