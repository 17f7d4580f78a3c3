/*
 * Abstract activatable check box for DC detection that adds nothing to
 * SubConfigView_Checkbox_Activatable. It passes the controller and the memory bank number, offset
 * and length straight through, so the A and B variants only choose their activation byte.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;

    internal abstract class SubConfigView_Checkbox_DcDetection : SubConfigView_Checkbox_Activatable
    {
        //-------------------------------------------------------------------------------------------
        // class attributes
        //-------------------------------------------------------------------------------------------
        
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_Checkbox_DcDetection(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength) : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        { }

        //-------------------------------------------------------------------------------------------
    }
}
