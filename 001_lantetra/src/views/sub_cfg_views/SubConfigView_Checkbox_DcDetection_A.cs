/*
 * DC-detection check box whose enabled state follows the one-byte activation setting at bank 3,
 * offset 10. The setting it edits comes from the constructor arguments. init assigns the
 * activation setting and then runs the base init.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal class SubConfigView_Checkbox_DcDetection_A : SubConfigView_Checkbox_DcDetection
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_Checkbox_DcDetection_A(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength) : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {}

        //-------------------------------------------------------------------------------------------
        // methods
        //------------------------------------------------------------------------------------------- 
        protected override void init()
        {
            // The inherited observer reads this field; until it is set, each poll leaves the check
            // box unchanged.
            _activateSetting = _controller.getSetting(3, 10, 1);

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
