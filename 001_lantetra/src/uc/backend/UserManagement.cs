using System.Windows;
using System.Windows.Controls;
using lantetra.uc.textbox;
using lantetra.uc.button;
using lantetra.uc.label;
using lantetra.lib.user_management;
using lantetra.lib.hash;
using lantetra.lib.log;
using lantetra.lib.app_registry;
using lantetra.uc.pages.UcUeberschrift_20;
using lantetra.uc.breadcrumbs;
using lantetra.lib.enums;
using lantetra.lib.button_link;
using lantetra.lib.eventargs.table;
using lantetra.uc.pages.UcEntryPage;


#region
// ## enum  eMode:
namespace lantetra.uc.backend
{
    public enum eMode
    {
        CREATE_USER = 0,
        EDIT_USER,
        DELETE_USER,
        /// <summary>
        /// BACK is set apart at 99, away from the action values.
        /// </summary>
        BACK = 99
    }
}
#endregion
