namespace lantetra.lib.interfaces
{
    public interface IProjectOverviewView
    {
        /// <summary>
        /// print header
        /// </summary>
        /// <param name="pGroupName"></param>
        void printGroup( string pGroupName, bool pIsLocked );

        /// <summary>
        /// print body / content of the table
        /// </summary>
        /// <param name="pSettingName"></param>
        /// <param name="pSettingValue"></param>
        void printSetting( string pSettingName, string pSettingValue );

    }
}
