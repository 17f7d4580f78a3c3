/*
 * LED degradation graph model for type E: its init loads _outputCurrentSetting from bank 3, offset
 * 24, two bytes, before the base init runs.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_2DGraphModel_LedDegradation_E : SubConfigView_2DGraphModel_LedDegradation
    {
        public SubConfigView_2DGraphModel_LedDegradation_E(EcgController pController) : base(pController)
        {

        }

        protected override void init()
        {
            _outputCurrentSetting = _controller.getSetting(3, 24, 2);
            base.init();
        }
    }
}
