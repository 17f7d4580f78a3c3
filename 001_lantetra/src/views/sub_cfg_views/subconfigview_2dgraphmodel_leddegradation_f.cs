/*
 * Adds no behaviour: it inherits everything from the B model and only passes the controller on.
 */
using lantetra.lib.controller;

namespace lantetra.views.sub_cfg_views
{
    internal class SubConfigView_2DGraphModel_LedDegradation_F : SubConfigView_2DGraphModel_LedDegradation_B
    {
        public SubConfigView_2DGraphModel_LedDegradation_F(EcgController pController) : base(pController)
        {
        }
    }    
}
