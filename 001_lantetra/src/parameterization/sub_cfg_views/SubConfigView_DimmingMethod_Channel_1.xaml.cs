/*
 * Channel-1 graph: its init installs a channel-1 graph model built from the controller before the
 * shared base init runs.
 */
namespace lantetra.parameterization.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.views.sub_cfg_views;

    internal class SubConfigView_DimmingMethodGraph_Channel_1 : SubConfigView_DimmingMethodGraph
    {
        public SubConfigView_DimmingMethodGraph_Channel_1(EcgController pController)
            : base(pController)
        {
        }

        protected override void init()
        {
            this._model = new SubConfigView_DimmingMethodGraphModel_Channel_1(this._controller);

            base.init();
        }
    }
}
