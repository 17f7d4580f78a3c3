/*
 * Ties this DC-detection slider's enabled state to controller setting (3, 10, 1). init stores it
 * for the inherited observer thread, which enables the slider while bit 0 of that setting is set,
 * and then runs the base init.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_Slider_DcDetection_A : SubConfigView_Slider_DcDetection
    {
        public SubConfigView_Slider_DcDetection_A(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        { }

        protected override void init()
        {
            this._activateSetting = this._controller.getSetting(3, 10, 1);

            base.init();
        }
    }
}
