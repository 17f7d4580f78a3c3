/*
 * Holds a named value of any type; both the name and the value can be replaced later, and
 * ParameterManager finds entries by exact name.
 */
namespace _velrobex.lib.parameter
{


    public class Parameter
    {
        private string _name = string.Empty;
        private object _value = 0;

        public Parameter(string pName, object pValue)
        {
            _name = pName;
            _value = pValue;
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

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
