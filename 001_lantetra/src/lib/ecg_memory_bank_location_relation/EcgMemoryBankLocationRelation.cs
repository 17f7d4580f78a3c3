/*
 * Plain data record that ties a firmware-version relation, a memory bank location, a configuration
 * group and a setting UI type together by their IDs. It also carries a display unit, a resource
 * symbol and two flags. Every property is a direct get/set of its field with no validation.
 */
using System;

namespace lantetra.lib.ecg_memory_bank_location_relation
{
    public class EcgMemoryBankLocationRelation
    {
        private UInt32 _id = 0;
        /// <summary>
        /// The nullable IDs start at 0 rather than null, so a fresh object reads as pointing at ID
        /// 0 until null is assigned explicitly.
        /// </summary>
        private UInt32? _relDevicesFirmwareVersionsId = 0;
        private UInt32? _memoryBankLocationsId = 0;
        private UInt32? _configurationGroupsId = 0;
        /// <summary>
        /// Unit and ResourceSymbol default to empty strings, not null.
        /// </summary>
        private String _unit = String.Empty;
        /// <summary>
        /// For comparison, EcgProgrammer skips reading and verifying any EcgSetting whose
        /// SettingUiTypeId is 3.
        /// </summary>
        private UInt32? _settingUiTypesId = 0;
        private string _resourceSymbol = string.Empty;
        /// <summary>
        /// A flag of the same name on EcgSetting decides whether EcgProgrammer.readConfiguration
        /// reverses the bytes it reads for little-endian data.
        /// </summary>
        private bool _isMultiByteValue = false;
        private bool _Hidden = false;    

        public EcgMemoryBankLocationRelation()
        {
        }

        public UInt32 ID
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

        public UInt32? RelDevicesFirmwareVersionsId
        {
            get
            {
                return _relDevicesFirmwareVersionsId;
            }
            set
            {
                _relDevicesFirmwareVersionsId = value;
            }
        }

        public UInt32? MemoryBankLocationsId
        {
            get
            {
                return _memoryBankLocationsId;
            }
            set
            {
                _memoryBankLocationsId = value;
            }
        }


        public UInt32? ConfigurationGroupsId
        {
            get
            {
                return _configurationGroupsId;
            }
            set
            {
                _configurationGroupsId = value;
            }
        }

        public String Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }

        public UInt32? SettingUiTypesId
        {
            get
            {
                return _settingUiTypesId;
            }
            set
            {
                _settingUiTypesId = value;
            }
        }

        public string ResourceSymbol
        {
            get
            {
                return _resourceSymbol;
            }
            set
            {
                _resourceSymbol = value;
            }
        }

        public bool IsMultiByteValue
        {
            get
            {
                return _isMultiByteValue;
            }
            set
            {
                _isMultiByteValue = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return _Hidden;
            }
            set
            {
                _Hidden = value;
            }
        }
    }
}
