/*
 * Implemented by views that rebuild a breadcrumb trail from an ordered list of button-view links.
 */
using lantetra.lib.button_link;
using System.Collections.Generic;

namespace lantetra.lib.interfaces
{
    public interface IBreadcrumb
    {
        /// <summary>
        /// Update the Breadcrumb.
        /// </summary>
        void updateBreadcrumb( List<ButtonLink> pButtonLinks );
    }
}
