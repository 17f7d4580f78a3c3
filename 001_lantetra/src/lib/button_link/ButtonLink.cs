/*
 * Pairs a ButtonExeliqo with a View value, both read-only after construction; the View defaults to
 * VIEW_EMPTY when the one-argument constructor is used.
 */
using lantetra.lib.enums;
using lantetra.uc.button;

namespace lantetra.lib.button_link
{
    public class ButtonLink
    {
        private ButtonExeliqo
            _button = null;

        private View
            _view = View.VIEW_EMPTY;


        /************************************************************************
        ** functions
        ************************************************************************/

        public ButtonLink( ButtonExeliqo pButton )
        {
            _button = pButton;
            _view = View.VIEW_EMPTY; 
        }

        /// <summary>
        /// Links the button to a specific view; nothing checks that pButton is non-null.
        /// </summary>
        public ButtonLink( ButtonExeliqo pButton, View pView )
        {
            _button = pButton;
            _view = pView; 
        }

        public ButtonExeliqo Button
        {
            get { return _button; }
        }

        public View View
        {
            get { return _view; }
        }
    }
}
