using System.ComponentModel;
using lantetra.lib.enums;

namespace lantetra.lib.monitor
{
    /// <summary>
    /// This class represents an ECG monitor
    /// </summary>
    public class EcgMonitor
    {
        #region fields
            // Persisting fields
        private uint                     _id                         = 0;
        /// <summary>
        /// The bank number, offset and length select the value that is read; ObserverMonitor
        /// matching compares the same three fields.
        /// </summary>
        private string                   _name                       = string.Empty;
        private string                   _unit                       = string.Empty;
        private byte                     _memoryBankNumber           = 0;
        private byte                     _memoryBankDataOffset       = 0;
        private byte                     _memoryBankDataLength       = 0;
        /// <summary>
        /// A monitor built with this true starts in the paused state in StackPanelMonitor.
        /// </summary>
        private bool                     _enabled                    = true;
        /// <summary>
        /// Given to TransformatorFactory to choose how raw values are converted for display.
        /// </summary>
        private uint                     _transformerId              = 0;
        private EcgType                  _ecgType                    = EcgType.UNDEFINED;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public EcgMonitor()
        {
            /* Do nothing  */
        }

        /// <summary>
        /// string representation
        /// </summary>
        public override string ToString()
        {
            // Used as the display text in lists and combo boxes.
            return Name;
        }

        /// <summary>
        /// Parameter constructor
        /// </summary>
        /// <param name="pId">Given ID</param>
        /// <param name="pName">Given name</param>
        /// <param name="pUnit">Given unit</param>
        /// <param name="pMemoryBankNumber">Given memory bank number</param>
        /// <param name="pMemoryBankDataOffset">Given memory bank data offset</param>
        /// <param name="pMemoryBankDataLength">Given memory bank data length</param>
        /// <param name="pEnabled">Given flag indicating wether the monitor is enabled or not</param>
        /// <param name="pTransformerId">Given transformer id</param>
        /// <param name="pEcgType">Given ECG type</param>
        public EcgMonitor( uint pId, string pName, string pUnit, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, bool pEnabled, uint pTransformerId, EcgType pEcgType )
        {
            _id                  = pId;
            _name                = pName;
            _unit                = pUnit;
            _memoryBankNumber    = pMemoryBankNumber;
            _memoryBankDataOffset= pMemoryBankDataOffset;
            _memoryBankDataLength= pMemoryBankDataLength;
            _enabled             = pEnabled;
            _transformerId       = pTransformerId;
            _ecgType             = pEcgType;
        }

        #region accessors
        [Browsable( false )] // Property is not visible in Property grid 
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

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public byte MemoryBankNumber
        {
            get { return _memoryBankNumber; }
            set { _memoryBankNumber = value; }
        }

        public byte MemoryBankDataOffset
        {
            get { return _memoryBankDataOffset; }
            set { _memoryBankDataOffset = value; }
        }

        public byte MemoryBankDataLength
        {
            get { return _memoryBankDataLength; }
            set { _memoryBankDataLength = value; }
        }

        [Browsable( false )] // Property is not visible in Property grid 
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        [Description( "0: no transformer, 1: 100 to 254, 2: plus minus 25, 3: factor 10" )]
        public uint TransformerId
        {
            get { return _transformerId; }
            set { _transformerId = value; }
        }

        [Browsable( false )] // Property is not visible in Property grid 
        public EcgType EcgType
        {
            get { return _ecgType; }
            set { _ecgType = value; }
        }

        #endregion

    }//class EcgMonitor
}//namespace lantetra.lib.monitor
