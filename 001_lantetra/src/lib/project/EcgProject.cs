/*
 * Holds an ECG project: descriptive metadata plus a list of settings keyed by memory bank number,
 * offset and length. Most setters raise an unsaved-changes flag, some only when the value actually
 * differs. save() serializes the whole object with Json.NET, which reads the public properties.
 * For that reason the Settings getter returns copies of little-endian multi-byte settings carrying
 * reversed bytes, while the project's own settings stay as they are. save() clears the flag and
 * marks the project as saved once before serializing, records the path in the registry and writes
 * the file named by ProjectFilename.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lantetra.lib.app_registry;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.fw_version;
using _velrobex.lib.utilities;
using Newtonsoft.Json;

namespace lantetra.lib.project
{
    public class EcgProject
    {
        private const int PROJECT_CODE_LENGTH = 8;
        private const byte NUM_MAX_CHARS = 100;

        /// <summary>
        /// Ignores null input and settings whose key already exists; only a truly new entry raises
        /// the unsaved flag.
        /// </summary>
        public void addSetting( EcgSetting pSetting )
        {
            if( null != pSetting && null != _settings )
            {
                int index = _settings.FindIndex( x => x.MemBnkNum == pSetting.MemBnkNum && x.DataOffset == pSetting.DataOffset && x.DataLen == pSetting.DataLen );

                if( 0 > index )
                {
                    _settings.Add( pSetting );
                    _unsavedChanges = true;
                }
            }
        }

        // Indicates wether project is loaded (true) or has been created new (false)
        public bool SavedOnce
        {
            get { return _savedOnce; }
            set { _savedOnce = value; }
        }

        /// <summary>
        /// Leaves the unsaved flag untouched.
        /// </summary>
        public void clearSettings()
        {
            if ( null != _settings )
            {
                _settings.Clear();
            }
        }

        /// <summary>
        /// Replaces the entry with the same key or appends a new one, and raises the unsaved flag
        /// in both cases.
        /// </summary>
        public void setSetting( EcgSetting pSetting )
        {
            if( null != pSetting && null != _settings )
            {
                int index = _settings.FindIndex( x => x.MemBnkNum == pSetting.MemBnkNum && x.DataOffset == pSetting.DataOffset && x.DataLen == pSetting.DataLen );

                if( index < 0 )
                {
                    _settings.Add( pSetting );
                }
                else
                {
                    _settings[ index ] = pSetting;
                }
                _unsavedChanges = true;
            }
        }

        /// <summary>
        /// Returns null when no entry has this key.
        /// </summary>
        public EcgSetting getSetting( byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength )
        {
            EcgSetting setting = _settings.Find( x => x.MemBnkNum == pMemoryBankNumber && x.DataOffset == pMemoryBankDataOffset && x.DataLen == pMemoryBankDataLength );
            return setting;
        }

        /// <summary>
        /// Returns the live list, so changes made through it bypass the unsaved flag.
        /// </summary>
        public List<EcgSetting> getSettings()
        {
            return _settings;
        }

        public List<EcgSetting> Settings
        {
            get
            {
                // The list is new, and so is each setting whose bytes are reversed below.
                List<EcgSetting> returnSettings = new List<EcgSetting>( _settings ); // important to create new object, so original endianness still exists

                var count = returnSettings.Count;
                if ( count > 0 )
                {
                    for ( int i = 0; i < count; i++ )
                    {
                        EcgSetting s = returnSettings[ i ];

                        // Big-endian and single-byte settings are passed on as the project's own
                        // objects.
                        if ( s.IsMultiByteValue )
                        {
                            if ( s.Endianness == Endianness.LITTLE_ENDIAN )
                            {
                                // A copy takes the reversed bytes, so serializing it writes the
                                // stored order and the project's own setting stays as it is.
                                returnSettings[ i ] = s.copy();
                                returnSettings[ i ].Values = new List<byte>( s.Values );
                            }
                        }
                    }
                }
                else
                {
                    // An empty list is exposed as null; the setter turns null back into an empty
                    // list, so a loaded file without settings still leaves a usable list.
                    returnSettings = null;
                }
                return returnSettings;
            }
            set
            {
                if ( null == value)
                {
                    _settings = new List<EcgSetting>();
                }
                else
                {
                    _settings = value;
                }
            }
        }

        public bool HasUnsavedChanges
        {
            get { return _unsavedChanges; }
            set { _unsavedChanges = value; }
        }

        public string ProjectFilename
        {
            get 
            {
                // Built fresh on each read, from today's date in yyyy-MM-dd form, the name and the
                // 8-character project code. It is used only while no explicit filename has been
                // set. The property is public, so serializing writes this generated name into the
                // file, and setting it on load fixes it for later saves.
                string    filename    = DateTime.Now.ToString( "yyyy-MM-dd" ) + "_" + Name + "_" + ProjectCode + ".exeliqo";
                if( string.Empty != _projectFilename )
                {
                    filename = _projectFilename;
                }
                return filename;
            }
            set { _projectFilename = value; }
        }

        public string Name
        {
            get{ return _name; }
            set
            {
                // Always raises the unsaved flag, even when the name is unchanged.
                var shorterString = Utilities.substring( value, 0, NUM_MAX_CHARS );
                _name = shorterString;
                _unsavedChanges = true;
            }
        }

        public FwVersion Firmware
        {
            get{ return _firmware; }
            set
            {
                // Raises the flag only when the != comparison reports a difference.
                if ( _firmware != value )
                {
                    _unsavedChanges = true;
                }
                _firmware = value;
            }
        }

        public string FirmwareVersion
        {
            get { return _firmware != null ? _firmware.Version : string.Empty; }
        }

        public uint OrderNumber
        {
            get{ return _orderNumber; }
            set
            {
                _orderNumber    = value;
                _unsavedChanges = true;
            }
        }

        public List<byte> Gtin
        {
            get { return _gtin; }
            set
            {
                // When both lists exist, their contents are compared. Otherwise the references are
                // compared, so null to null raises nothing and null to a list raises the flag.
                if ( _gtin != null && value != null )
                {
                    if ( ! _gtin.ToArray().SequenceEqual( value ) )
                    {
                        _unsavedChanges = true;
                    }
                }
                else
                {
                    if ( _gtin != value )
                    {
                        _unsavedChanges = true;
                    }
                }
                _gtin = value;
            }
        }

        public uint EcgId
        {
            get{ return _ecgId; }
            set 
            {
                if ( _ecgId != value )
                {
                    _unsavedChanges = true;                   
                }
                _ecgId = value;
            }
        }

        public string EcgName
        {
            get{ return _ecgName; }
            set 
            {
                if ( _ecgName != value )
                {
                    _unsavedChanges = true;                   
                }
                _ecgName = value;
            }
        }

        public string MaterialNumber
        {
            // Stored as given and trimmed on every read.
            get{ return _materialNumber.Trim(); }
            set
            {
                _materialNumber = value;
                _unsavedChanges = true;
            }
        }

        public string Comment
        {
            get{ return _comment; }
            set
            {
                _comment = value;
                _unsavedChanges = true;
            }
        }

        public string ProjectCode
        {
            // The first PROJECT_CODE_LENGTH characters of the code, uppercased; the default
            // filename uses this form.
            get { return Utilities.substring( _projectCode, 0, PROJECT_CODE_LENGTH ).ToUpper(); }
        }

        public string ProjectCodeEntire
        {
            get { return _projectCode.ToUpper(); }
            set
            {
                // Stored as given; both getters return it uppercased.
                _projectCode    = value;
                _unsavedChanges = true;
            }
        }

        public void save( string pPath )
        {
            // Set before serializing, so the saved file records the project as saved once and as
            // having no unsaved changes.
            _unsavedChanges = false;
            SavedOnce = true;
            // Json.NET writes the public properties, including Settings, SavedOnce,
            // HasUnsavedChanges and ProjectFilename.
            var settingsJson = JsonConvert.SerializeObject( this );
            AppRegistry.setValue( "PathSave", pPath );
            // pPath is joined directly to the filename, so it must end with a directory separator.
            File.WriteAllText( pPath + ProjectFilename, settingsJson );
        }

        #region fields
        private string                   _name               = string.Empty;
        private FwVersion                _firmware           = null;
        private uint                     _orderNumber        = 0;
        private List<byte>               _gtin               = null;
        private uint                     _ecgId              = 0;
        private string                   _ecgName            = string.Empty;
        private string                   _materialNumber     = string.Empty;
        private string                   _comment            = string.Empty;

        private string                   _projectCode        = string.Empty;
        private bool                     _unsavedChanges     = false;

        private List<EcgSetting>         _settings           = new List<EcgSetting>();

        private string                   _projectFilename    = string.Empty;
        private bool                     _savedOnce          = false;
        #endregion
    }//class EcgProject
}//namespace lantetra.lib.project
