/*
 * Declares the eMode actions for user management; BACK is set apart at 99 from the sequential
 * values 0 to 2.
 */
using System.Windows;
using System.Windows.Controls;
using lantetra.uc.button;
using lantetra.lib.app_registry;
using lantetra.lib.enums;
using lantetra.lib.button_link;


#region
// ## enum  eMode:
namespace lantetra.uc.backend
{
    public enum eMode
    {
        CREATE_USER = 0,
        EDIT_USER,
        DELETE_USER,
        BACK = 99
    }
}
#endregion
