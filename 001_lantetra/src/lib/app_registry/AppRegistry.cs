/************************************************************************
** this app-registry will store all values which could be used by the main-frame or the windows
** this values could be filled, read, eddited and so on...
*/
using System;
using System.Windows;
using System.Windows.Controls;
using lantetra.uc.button;
using lantetra.lib.enums;
using lantetra.lib.def;
using lantetra.lib.interfaces;
using SQLite.Net;
using SQLite.Net.Platform.Generic;

namespace lantetra.lib.app_registry
{
    /// <summary>
    /// Stores app-wide values in the WPF Application.Properties dictionary, keyed by any object.
    /// </summary>
    static class AppRegistry
    {
        public static void setValue( object pKey, object pValue )
        {
            // With no running Application, for instance in CLI or test use, the value is silently
            // dropped.
            if( Application.Current != null )
            {
                if( Application.Current.Properties.Contains( pKey ) )
                {
                    // An existing key is overwritten, because Add would throw on a duplicate key.
                    Application.Current.Properties[ pKey ] = pValue;
                }
                else
                {
                    Application.Current.Properties.Add( pKey, pValue );
                }
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a stored null, so the two cannot be told
        /// apart here.
        /// </summary>
        public static object getValue( object pKey )
        {
            object
                returnValue = null;

            if( Application.Current != null )
            {
                if( Application.Current.Properties.Contains( pKey ) )
                {
                    returnValue = Application.Current.Properties[ pKey ];
                }
            }

            return returnValue;
        }
    }
}
