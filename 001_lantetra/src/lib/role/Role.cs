/*
 * Plain holder for one role row; DbUserManager fills ID and Name from the matching column aliases
 * in its role queries.
 */
namespace lantetra.lib.role
{
    public class Role
    {
        private uint _id = 0;
        private string _name = string.Empty;

        public uint ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }
}
