/*
 * Describes one command-line option: its name, a default value and help text, plus an optional
 * name for the argument the option takes.
 */
namespace lantetra.lib.cli_option
{
    class CliOption
    {
        private string _name = string.Empty;
        /// <summary>
        /// Typed as object so an option can default to a bool flag, a number or null.
        /// </summary>
        private object _defaultValue = null;
        private string _optionDescriptor = string.Empty;
        /// <summary>
        /// Stays empty when the three-argument constructor is used, as for flag options such as
        /// help.
        /// </summary>
        private string _parameterDescriptor = string.Empty;

        public CliOption( string pName, object pDefaultValue, string pOptionDescriptor )
        {
            _name = pName;
            _defaultValue = pDefaultValue;
            _optionDescriptor = pOptionDescriptor;
        }

        /// <summary>
        /// Four-argument form for options followed by a value, such as a port name or a path.
        /// </summary>
        public CliOption( string pName, object pDefaultValue, string pOptionDescriptor, string pParameterDescriptor )
        {
            _name = pName;
            _defaultValue = pDefaultValue;
            _optionDescriptor = pOptionDescriptor;
            _parameterDescriptor = pParameterDescriptor;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public object DefaultValue
        {
            get
            {
                return _defaultValue;
            }
        }

        public string OptionDescriptor
        {
            get
            {
                return _optionDescriptor;
            }
        }

        public string ParameterDescriptor
        {
            get
            {
                return _parameterDescriptor;
            }
        }
    }
}
