/*
 * Commands built on the three-byte DaliCommand frame; HedCommand adds nothing of its own. Its
 * subclasses either fix the data byte and keep the base address encoding with bit 0 set, or leave
 * data free and clear bit 0 when encoding the address.
 */
using Selnorel.lib.interfaces;

namespace _velrobex.lib.command
{
    abstract class HedCommand : DaliCommand, IVelrobexCommand
    {
        protected HedCommand()
        {
        }
    }

    class HedCmdSendBlockIndex : HedCommand
    {
        public HedCmdSendBlockIndex()
        {
        }

        /// <summary>
        /// Index 4 becomes 0x08; HedCmdSendFirmwareByte encodes addresses the same way, and both
        /// take their data from setDaliData.
        /// </summary>
        public override void setDaliAddress(byte pAddress)
        {
            daliAddress = (byte)(pAddress << 1);
        }
    }

    class HedCmdSendFirmwareByte : HedCommand
    {
        public HedCmdSendFirmwareByte()
        {
        }

        public override void setDaliAddress(byte pAddress)
        {
            daliAddress = (byte)(pAddress << 1);
        }
    }

    /// <summary>
    /// Start, Save, Reset, ProgramMemory and DataMemory fix data at 0x00, 0x01, 0x02, 0x05 and
    /// 0x04; at the default priority, Save sent to index 2 gives {0x04, 0x05, 0x01}.
    /// </summary>
    class HedCmdStart : HedCommand
    {
        public HedCmdStart()
        {
            daliData = 0x00;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class HedCmdSave : HedCommand
    {
        public HedCmdSave()
        {
            daliData = 0x01;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class HedCmdReset : HedCommand
    {
        public HedCmdReset()
        {
            daliData = 0x02;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class HedCmdProgramMemory : HedCommand
    {
        public HedCmdProgramMemory()
        {
            daliData = 0x05;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class HedCmdDataMemory : HedCommand
    {
        public HedCmdDataMemory()
        {
            daliData = 0x04;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }
}
