/*
 * A plain data record for a user: a numeric id, a name, a forename, a surname and a role id, all
 * settable without checks. The strings default to empty and the ids to 0.
 */
namespace lantetra.lib.user
{
    public class User
    {
        #region fields
        private uint                _id               = 0;
        private string              _name             = string.Empty;
        private string              _forename         = string.Empty;
        private string              _surename         = string.Empty;
        private uint                _roleId           = 0;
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

        /// <summary>
        /// Stored as a bare number; nothing here checks it against a role definition.
        /// </summary>
        public uint RoleID
        {
            get { return _roleId; }
            set { _roleId = value; }
        }

        public string Forename
        {
            get { return _forename; }
            set { _forename = value; }
        }

        public string Surename
        {
            get { return _surename; }
            set { _surename = value; }
        }

        #endregion

    }//class User
}//namespace lantetra.lib.user
