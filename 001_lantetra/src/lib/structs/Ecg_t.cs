using lantetra.lib.fw_version;
using System;
using System.Collections.Generic;

namespace lantetra.lib.structs
{
    /// <summary>
    /// Structure for a device-type (ecg)
    /// </summary>
    public struct Ecg_t
    {
        /// <summary>
        /// unique field as identifier
        /// </summary>
        private uint _id;

        /// <summary>
        /// The GTIN of the device
        /// </summary>
        private byte _gtin0;
        /// <summary>
        /// The GTIN is kept as six byte fields, not an array, so copies of the struct never share
        /// GTIN storage.
        /// </summary>
        private byte _gtin1;
        private byte _gtin2;
        private byte _gtin3;
        private byte _gtin4;
        private byte _gtin5;

        /// <summary>
        /// The name of the device: I.e., 'Velrobex 100W LED driver'
        /// </summary>
        private string _name;

        /// <summary>
        /// The order number of the device: I.e., 'ECG0100-24-C1-L35D-V01-001'
        /// </summary>
        private uint _orderNumber;

        /// <summary>
        /// The firmware versions
        /// </summary>
        private List<FwVersion> _fwVersions;

        /// <summary>
        /// Endianness of the device
        /// </summary>
        private uint _endiannessId;

        /// <summary>
        /// Getter and setter of identifier
        /// </summary>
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

        /// <summary>
        /// Getter and setter of GTIN
        /// </summary>
        public byte Gtin0
        {
            get
            {
                return _gtin0;
            }
            set
            {
                _gtin0 = value;
            }
        }
        public byte Gtin1
        {
            get
            {
                return _gtin1;
            }
            set
            {
                _gtin1 = value;
            }
        }
        public byte Gtin2
        {
            get
            {
                return _gtin2;
            }
            set
            {
                _gtin2 = value;
            }
        }
        public byte Gtin3
        {
            get
            {
                return _gtin3;
            }
            set
            {
                _gtin3 = value;
            }
        }
        public byte Gtin4
        {
            get
            {
                return _gtin4;
            }
            set
            {
                _gtin4 = value;
            }
        }
        public byte Gtin5
        {
            get
            {
                return _gtin5;
            }
            set
            {
                _gtin5 = value;
            }
        }

        /// <summary>
        /// The getter returns a new array on each call, so writing into it does not change the
        /// struct.
        /// </summary>
        public byte[] Gtin
        {
            get
            {
                byte[] temp = { _gtin0, _gtin1, _gtin2, _gtin3, _gtin4, _gtin5 };
                return temp;
            }
            set
            {
                // Exactly six bytes are required, with value[0] going to Gtin0. A null array
                // throws before this check.
                if (value.Length == 6)
                {
                    _gtin0 = value[0];
                    _gtin1 = value[1];
                    _gtin2 = value[2];
                    _gtin3 = value[3];
                    _gtin4 = value[4];
                    _gtin5 = value[5];
                }
                else
                {
                    throw new ArgumentException("Length of byte-array wrong");
                }
            }
        }

        /// <summary>
        /// Getter and setter of name
        /// </summary>
        public string Name
        {
            get
            {
                // Never returns null. A default Ecg_t has a null _name and yields an empty string.
                return ((_name != null) ? _name : string.Empty);
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Getter and setter of order number
        /// </summary>
        public uint OrderNumber
        {
            get
            {
                return _orderNumber;
            }
            set
            {
                _orderNumber = value;
            }
        }

        /// <summary>
        /// Getter and setter for firmware versions
        /// </summary>
        public List<FwVersion> FwVersions
        {
            get
            {
                // May be null, as in default(Ecg_t). The list is a reference, so copies of the
                // struct share it. Struct Equals compares this field by reference, which the
                // Scanner's comparison with new Ecg_t() relies on.
                return _fwVersions;
            }
            set
            {
                _fwVersions = value;
            }
        }

        /// <summary>
        /// Getter and setter of endianness
        /// </summary>
        public uint EndiannessId
        {
            get
            {
                return _endiannessId;
            }
            set
            {
                _endiannessId = value;
            }
        }
    }
}
