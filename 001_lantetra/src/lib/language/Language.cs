/*
 * A plain data record for a language: a numeric id, a shortcut and a display name, all settable
 * without checks, with defaults of 0 and empty strings.
 */
namespace lantetra.lib.language
{
    public class Language
    {
        #region fields
        private uint               _id               = 0;
        /// <summary>
        /// Empty until set; no format or length is enforced.
        /// </summary>
        private string             _shortcut         = string.Empty;
        private string             _name             = string.Empty;
        #endregion

        #region propertuies
        public uint ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Shortcut
        {
            get { return _shortcut; }
            set { _shortcut = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

    }//class Language
}//namespace lantetra.lib.language
