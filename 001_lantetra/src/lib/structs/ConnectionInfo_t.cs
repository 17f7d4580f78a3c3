using lantetra.lib.enums;

namespace lantetra.lib.structs
{
    /// <summary>
    /// Represents the connection info structure
    /// </summary>
    public struct ConnectionInfo_t
    {
        /// <summary>
        /// Indicates whether the interface is connected or not
        /// </summary>
        private bool _isInterfaceConnected;

        /// <summary>
        /// Indicates whether the any device is connected or not
        /// </summary>
        private bool _isAnyDeviceConnected;

        /// <summary>
        /// Indicates whether a project has been defined before
        /// </summary>
        private bool _projectCreated;

        /// <summary>
        /// Indicates whether an ecg type has been selected
        /// </summary>
        private bool _ecgSelected;

        /// <summary>
        /// Indicates whether a firmware has been selected
        /// </summary>
        private bool _firmwareSelected;

        /// <summary>
        /// Represents the current view
        /// </summary>
        private View _view;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pIsInterfaceConnected">interface connected or not</param>
        /// <param name="pIsAnyDeviceConnected">any device connected or not</param>
        /// <param name="pProjectCreated">project created or not</param>
        /// <param name="pEcgSelected">is an ecg type selected</param>
        /// <param name="pFirmwareSelected">is a firmware file selected</param>
        /// <param name="pView">current view</param>
        public ConnectionInfo_t(bool pIsInterfaceConnected, bool pIsAnyDeviceConnected, bool pProjectCreated, bool pEcgSelected, bool pFirmwareSelected, View pView)
        {
            // Every field is set here. default(ConnectionInfo_t) instead gives all flags false and
            // a view equal to View's zero value.
            _isInterfaceConnected = pIsInterfaceConnected;
            _isAnyDeviceConnected = pIsAnyDeviceConnected;
            _projectCreated = pProjectCreated;
            _ecgSelected = pEcgSelected;
            _firmwareSelected = pFirmwareSelected;
            _view = pView;
        }

        /// <summary>
        /// getter and setter for _isInterfaceConnected
        /// </summary>
        public bool IsInterfaceConnected
        {
            get
            {
                return _isInterfaceConnected;
            }
            // This is a struct, so a setter changes only the copy it is called on. A value read
            // from a property or a collection must be assigned back after it is changed.
            set
            {
                _isInterfaceConnected = value;
            }
        }

        /// <summary>
        /// getter and setter for _isAnyDeviceConnected
        /// </summary>
        public bool IsAnyDeviceConnected
        {
            get
            {
                return _isAnyDeviceConnected;
            }
            set
            {
                _isAnyDeviceConnected = value;
            }
        }

        /// <summary>
        /// getter and setter for _projectCreated
        /// </summary>
        public bool ProjectCreated
        {
            get
            {
                return _projectCreated;
            }
            set
            {
                _projectCreated = value;
            }
        }

        /// <summary>
        /// getter and setter for _ecgSelected
        /// </summary>
        public bool EcgSelected
        {
            get
            {
                return _ecgSelected;
            }
            set
            {
                _ecgSelected = value;
            }
        }

        /// <summary>
        /// getter and setter for _firmwareSelected
        /// </summary>
        public bool FirmwareSelected
        {
            get
            {
                return _firmwareSelected;
            }
            set
            {
                _firmwareSelected = value;
            }
        }

        /// <summary>
        /// getter and setter for _view
        /// </summary>
        public View CurrentView
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
            }
        }
    }
}
