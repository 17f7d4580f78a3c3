/*
 * Describes one setting stored in a device memory bank. It is keyed by bank number, data offset
 * and data length, and carries its raw bytes plus metadata: range, unit, mask, bit position and
 * endianness. The Values getter hands out a copy, reversed for little-endian multi-byte settings,
 * and getValue rebuilds an int from those bytes. The helpers find settings in a list by the
 * three-part key, compare their bytes, or sort a list by offset.
 */
using System.Collections.Generic;
using lantetra.lib.enums;
using lantetra.lib.def;

namespace lantetra.lib.ecg_setting
{
    public class EcgSetting
    {
        #region constructor
        public EcgSetting()
        {
            // Do nothing
        }

        /// <summary>
        /// Shallow copy; the Values list is shared until one of the two is given a new list.
        /// </summary>
        public EcgSetting copy()
        {
            return (EcgSetting)MemberwiseClone();
        }

        /// <summary>
        /// True only when the bank number equals the dummy constant from GuiDef; the other fields
        /// are not checked.
        /// </summary>
        public bool isDummySetting()
        {
            return _memoryBankNumber == GuiDef.DUMMY_SETTING_MEMORY_BANK_NUMBER;
        }

        /// <summary>
        /// Sets only the three key fields; every other field keeps its default.
        /// </summary>
        public EcgSetting( byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength )
        {
            _memoryBankNumber       = pMemoryBankNumber;
            _memoryBankDataOffset   = pMemoryBankDataOffset;
            _memoryBankDataLength   = pMemoryBankDataLength;
        }
        #endregion

        #region fields
        private uint                 _rel_devices_memory_bank_locations_id = 0;
        private byte                 _memoryBankNumber         = 0;
        private byte                 _memoryBankDataOffset     = 0;
        private byte                 _memoryBankDataLength     = 0;
        /// <summary>
        /// Bytes in the order given to the setter; null until set.
        /// </summary>
        private List<byte>           _values                   = null;
        private int                  _minValue                 = 0;
        private int                  _maxValue                 = 0;
        private uint                 _configuration_group_id   = 0;
        private string               _unit                     = string.Empty;
        private string               _resourceSymbol           = string.Empty;
        private bool                 _isMultiByteValue         = false;
        private uint                 _settingUiTypeId          = 0;
        private Endianness           _endianness               = Endianness.BIG_ENDIAN;
        private byte                 _bitPos                   = 0;
        private uint                 _mask                     = 0;
        private bool                 _hidden                   = false;
        #endregion


        #region properties
        public uint RelDevicesMemoryBankLocationsId
        {
            get { return _rel_devices_memory_bank_locations_id; }
            set { _rel_devices_memory_bank_locations_id = value; }
        }

        public uint SettingUiTypeId
        {
            get { return _settingUiTypeId; }
            set { _settingUiTypeId= value; }
        }

        public uint ConfigurationGroupId
        {
            get { return _configuration_group_id; }
            set { _configuration_group_id = value; }
        }

        public string ResourceSymbol
        {
        get { return _resourceSymbol; }
        set { _resourceSymbol= value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit= value; }
        }

        public byte MemBnkNum
        {
            get { return _memoryBankNumber; }
            set { _memoryBankNumber = value; }
        }

        public byte DataLen
        {
            get { return _memoryBankDataLength; }
            set { _memoryBankDataLength = value; }
        }

        public byte DataOffset
        {
            get { return _memoryBankDataOffset; }
            set { _memoryBankDataOffset = value; }
        }

        public List<byte> Values
        {
            get
            {
                // Gives null when no bytes are set; otherwise a new list, so changes made by the
                // caller never reach the stored bytes. The order is reversed only when the setting
                // is both little-endian and multi-byte: stored [0x12, 0x34] comes back as [0x34,
                // 0x12].
                List<byte> returnList = null;
                if ( null != _values )
                {
                    returnList = new List<byte>( _values );
                    if ( _endianness == Endianness.LITTLE_ENDIAN && IsMultiByteValue )
                    {
                        // Reverse them for LITTLE_ENDIAN storage format
                        returnList.Reverse();
                    }
                }
                return returnList;
            }
            set { _values = value; }
        }
        
        /// <summary>
        /// Matches on the key only, not on the values; a null list gives false.
        /// </summary>
        public bool settingIsListed( List<EcgSetting> pList )
        {
            bool found = false;
            if ( null != pList )
            {
                found = pList.Exists( x => x.MemBnkNum == MemBnkNum && x.DataOffset == DataOffset && x.DataLen == DataLen );
            }
            return found;
        }
        
        /// <summary>
        /// pList must not be null, and both this setting and the matched entry need non-null
        /// Values. Each side is read through its own Values getter, so each is reordered by its own
        /// endianness. A missing entry, a different length or any differing byte gives false.
        /// </summary>
        public bool settingIsEqualToListEntry( List<EcgSetting> pList )
        {
            bool equal   = false;
            var  setting = pList.Find( x => x.MemBnkNum == MemBnkNum && x.DataOffset == DataOffset && x.DataLen == DataLen );

            if ( null != setting && setting.Values.Count == Values.Count )
            {
                equal = true;
                for ( int i = 0; i < Values.Count; i++ )
                {
                    if ( setting.Values[ i ] != Values[ i ] )
                    {
                        equal = false;
                        break;
                    }
                }
            }

            return equal;
        }
        
        /// <summary>
        /// Returns the first entry with the same key, or null when none matches.
        /// </summary>
        public static EcgSetting getSettingFromList( List<EcgSetting> pList, byte pNum, byte pOffset, byte pLength )
        {
            return pList.Find( x => x.MemBnkNum == pNum && x.DataOffset == pOffset && x.DataLen == pLength );
        }
        
        /// <summary>
        /// Sorts the list in place by offset only. List.Sort is not stable, so entries with equal
        /// offsets may change order.
        /// </summary>
        public static void sortListByOffset( List<EcgSetting> pList )
        {
            pList.Sort( delegate( EcgSetting a, EcgSetting b )
                        {
                            if      ( a.DataOffset < b.DataOffset ) return -1;
                            else if ( a.DataOffset > b.DataOffset ) return  1;
                            else                                    return  0;
                        } );
        }

        public int MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public bool IsMultiByteValue
        {
            get { return _isMultiByteValue; }
            set { _isMultiByteValue = value; }
        }

        public Endianness Endianness
        {
            get { return _endianness; }
            set { _endianness= value; }
        }

        public byte BitPos
        {
            get { return _bitPos; }
            set { _bitPos = value; }
        }

        public uint Mask
        {
            get { return _mask; }
            set { _mask = value; }
        }

        /// <summary>
        /// Any nonzero mask makes this a bit field; BitPos is not consulted.
        /// </summary>
        public bool IsBitField
        {
            get { return 0 != _mask ; }
        }

        /// <summary>
        /// Values must not be null. The getter reverses little-endian multi-byte data and this
        /// method reverses it again, so the two cancel and the stored order is read with the first
        /// byte as the most significant. Stored [0x12, 0x34] gives 0x1234 for both endiannesses.
        /// </summary>
        public int getValue()
        {
            List<byte> list = new List<byte>( Values );
            if ( _endianness == Endianness.LITTLE_ENDIAN && IsMultiByteValue )
            {
                list.Reverse();
            }

            int count       = list.Count;
            int returnValue = 0;
            for ( int i = 0; i < count; i++ )
            {
                returnValue = returnValue | ( list[ i ] << 8 * ( count - i -1 ) );
            }
            return returnValue;
        }

        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }
            
        #endregion properties

    }//class EcgSetting
}//namespace lantetra.lib.ecg_setting
