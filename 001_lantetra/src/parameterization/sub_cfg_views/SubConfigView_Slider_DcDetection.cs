/*
 * Common base for DC-detection sliders. It adds nothing to the activatable slider, so subclasses
 * only choose the activation setting in init, and the default bit-0 activation test applies.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.ecg_setting;
    using lantetra.lib.enums;
    using lantetra.lib.interfaces;
    using System.Windows;
    using System.Windows.Controls;

    internal abstract class SubConfigView_Slider_DcDetection : SubConfigView_Slider_Activatable
    {
        public SubConfigView_Slider_DcDetection(EcgController pController, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        { }
    }
}
