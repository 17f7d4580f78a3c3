/*
 * Returns the user level stored in AppRegistry under "UserLevel", or UNDEFINED when nothing is
 * stored or the stored object is not a UserLevel.
 */
using lantetra.lib.app_registry;
using lantetra.lib.enums;

namespace lantetra.lib.registry_manager
{
    static class RegistryManager
    {
        public static UserLevel getUserLevel()
        {
            UserLevel retval = UserLevel.UNDEFINED;
            object objRetval = AppRegistry.getValue("UserLevel");

            if(objRetval != null && objRetval is UserLevel)
            {
                retval = (UserLevel)objRetval;
            }
            else
            {
                //nothing to do
            }

            return retval;
        }
    }
}
