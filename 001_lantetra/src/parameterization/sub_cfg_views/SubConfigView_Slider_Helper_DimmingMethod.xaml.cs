/*
 * Base for the dimming-method sliders. They are enabled only while their activation setting, the
 * channel's dimming-method byte, equals exactly 0x08, the value treated as manual mode; any other
 * value, for example 0x04 or 0x0C, disables them.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    internal abstract class SubConfigView_Slider_Helper_DimmingMethod : SubConfigView_Slider_Activatable
    {
        public SubConfigView_Slider_Helper_DimmingMethod(EcgController pController, Byte pMemoryBankNumber, Byte pMemoryBankDataOffset, Byte pMemoryBankDataLength)
            : base(pController, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength)
        {
        }

        /// <summary>
        /// Method for evaluation the activation condition
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        protected override bool evalActivationCondition(int pValue)
        {
            return (pValue == 0x08);
        }
    }
}
