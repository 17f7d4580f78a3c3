/*
 * Activatable 2D graph view that adds no behaviour of its own. It only passes the controller to
 * SubConfigView_2DGraph_Activatable and serves as the shared base of the detect-and-react views,
 * such as variant C.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.interfaces;

    internal class SubConfigView_2DGraph_Detect_And_React : SubConfigView_2DGraph_Activatable, IDestructable, IInitializable
    {
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_Detect_And_React(EcgController pController) : base(pController)
        { }

        //-------------------------------------------------------------------------------------------
    }
}
