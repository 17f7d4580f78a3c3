/*
 * A plain data record for a configuration group: a numeric id, a name, a resource symbol and a
 * parent id, all settable without checks, with defaults of 0 and empty strings.
 */
namespace lantetra.lib.ecg_configuration_group
{
    public class EcgConfigurationGroup
    {
        #region fields
        private uint   _id                   = 0;
        private string _name                 = string.Empty;
        private string _resourceSymbol       = string.Empty;
        /// <summary>
        /// Defaults to 0, and nothing here checks it against another group's ID.
        /// </summary>
        private uint   _parentId             = 0;
        #endregion

        #region properties
        public uint ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ResourceSymbol
        {
            get { return _resourceSymbol; }
            set { _resourceSymbol = value; }
        }

        public uint ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        #endregion

    }//class EcgConfigurationGroup
}//namespace lantetra.lib.ecg_configuration_group
