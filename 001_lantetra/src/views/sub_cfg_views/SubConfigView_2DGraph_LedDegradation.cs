/*
 * Activatable graph view for LED-degradation curves. Its init turns warnings on, initializes the
 * model when the model supports IInitializable, and then runs the activatable base init.
 * Subclasses create the model and choose the memory block before they call this init.
 */
namespace lantetra.views.sub_cfg_views
{
    using lantetra.lib.controller;
    using lantetra.lib.interfaces;

    internal class SubConfigView_2DGraph_LedDegradation : SubConfigView_2DGraph_Activatable, IDestructable, IInitializable
    {
        //-------------------------------------------------------------------------------------------
        // constructors
        //-------------------------------------------------------------------------------------------
        public SubConfigView_2DGraph_LedDegradation(EcgController pController) : base(pController)
        {
            // do nothing
        }

        //-------------------------------------------------------------------------------------------
        protected override void init()
        {
            WarningEnabled = true;

            // Subclasses create _model before calling this, so the check sees the new model; a
            // model that does not implement IInitializable is left as it is.
            if (_model != null && _model is IInitializable)
            {
                ((IInitializable)_model).initialize();
            }
            else
            {
                // do nothing, not initializable
            }

            base.init();
        }

        //-------------------------------------------------------------------------------------------
    }
}
