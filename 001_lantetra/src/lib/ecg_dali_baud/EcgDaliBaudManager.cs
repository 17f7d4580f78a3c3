using lantetra.lib.controller;
using lantetra.lib.enums;

using _velrobex.lib.enums;

using System.Linq;

using System.Diagnostics;

namespace lantetra.lib.ecg_dali_baud
{
    /// <summary>
    /// Sets the DALI baud rate through writes to memory bank 4.
    /// </summary>
    class EcgDaliBaudManager
    {
        protected EcgController _controller = null;


        // memory bank configuration infos

        protected byte _memoryBankNumber = 0x04;


        // memory bank write offsets
        protected byte _memoryBankCommandOffset = 0x00;

        protected byte _memoryBankDataOffset = 0x01;

        protected byte _memoryBankEnterOffset = 0x02;


        // default constructor
        public EcgDaliBaudManager(EcgController pController)
        {
            _controller = pController;
        }


        // Returns a byte associated with the specified DALI baud rate.
        // 
        // This function can be overridden in child classes for 
        // product specific byte number association.
        // 
        protected virtual byte getDataByte(DaliBaud pDaliBaud)
        {
            // Unknown values map to automatic (0x03), the same as BAUD_AUTO.
            byte value = 0x03;

            switch (pDaliBaud)
            {
                case DaliBaud.BAUD_600:
                    value = 0x02;
                    break;
                case DaliBaud.BAUD_1200:
                    value = 0x01;
                    break;
                case DaliBaud.BAUD_2400:
                    value = 0x00;
                    break;
                case DaliBaud.BAUD_AUTO:
                default:
                    value = 0x03;
                    break;
            }

            return value;
        }


        // Sets the DALI baud rate as specified in the user interface by following the outline below.
        // 
        // 1) Switch from gear to memory bank #4.
        // 2) Write the data byte of the selected baud rate.
        // 3) Enter the command and hand the baud rate to the EXELIQO instance.
        // 
        public bool setBaud(DaliBaud pDaliBaud)
        {
            // Called first so the bus is not seen as idle during the following command chain.
            _controller.raiseNoIdleEvent();


            // 
            // switch memory bank to #4
            // 
            _controller.sendMemoryBankUnlockKey(_memoryBankNumber);
            // The order unlock, enable write, DTR1 bank select is kept for every bank switch; DTR0
            // then selects the offset.
            _controller.enableWriteMemory(255);
            _controller.writeDtr1(_memoryBankNumber);

            _controller.writeDtr0(_memoryBankCommandOffset);
            _controller.enableWriteMemory(255);
            // Writes 1 to the command offset before the data byte is written.
            _controller.writeMemoryLocation(1, DaliEdition.DALI_II, false);


            // 
            // write DALI baud rate in microframes 600, 1200, 2400 and auto to the data offset
            // 
            byte value = getDataByte(pDaliBaud);

            _controller.writeDtr0(_memoryBankDataOffset);
            _controller.enableWriteMemory(255);
            // Takes effect only after the enter write below.
            _controller.writeMemoryLocation(value, DaliEdition.DALI_II, false);


            // 
            // enter command to memory bank #4 and take over microframe parameter
            // 
            _controller.writeDtr0(_memoryBankEnterOffset);
            _controller.enableWriteMemory(255);
            // After this the gear uses the new rate, so the tool's own rate is changed right
            // after.
            _controller.writeMemoryLocation(1, DaliEdition.DALI_II, false);


            // 
            // set baud rate on the EXELIQO instance
            // 
            bool success = _controller.ExeliqoInstance.setBagDaliBaud(pDaliBaud);

            return success;
        }
    }
}
