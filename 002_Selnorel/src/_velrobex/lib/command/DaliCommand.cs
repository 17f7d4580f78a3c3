/*
 * Three-byte DALI frames: each subclass fixes the address byte, the data byte or both in its
 * constructor, and blocks later changes by overriding the matching setter with an empty body.
 * getCommandBytes assembles {config, address, data}, where the config byte packs priority,
 * answer-expected and send-twice flags. Address-settable commands take an index and shift it left,
 * setting bit 0 by default and clearing it in DaliDapc, so callers pass the plain index rather
 * than an encoded byte.
 */
using System;
using Selnorel.lib.interfaces;

namespace _velrobex.lib.command
{
    /// <summary>
    /// Subclasses that list IVelrobexCommand again provide no getCommandBytes of their own, so this
    /// explicit implementation serves all of them.
    /// </summary>
    abstract class DaliCommand : IVelrobexCommand
    {
        /// <summary>
        /// 0xFF is what getCommandBytes sends if neither a constructor nor setDaliAddress assigns
        /// an address.
        /// </summary>
        protected byte daliAddress = 0xFF;
        protected byte daliData = 0;
        /// <summary>
        /// Only the low three bits are used, placed in bits 2 to 4 of the config byte; subclasses
        /// that set 0 here produce config 0x00.
        /// </summary>
        protected byte priority = 1;
        /// <summary>
        /// Both flags use only bit 0; getConfigByte masks off any other bits.
        /// </summary>
        protected byte answerExpected = 0;
        protected byte sendTwice = 0;

        protected DaliCommand()
        {
        }

        /// <summary>
        /// The config byte is computed at call time, so priority or flag changes made earlier are
        /// included. Example: DaliCmdOff after setDaliAddress(3) gives {0x04, 0x07, 0x00}.
        /// </summary>
        byte[] IVelrobexCommand.getCommandBytes()
        {
            byte configByte = getConfigByte();
            byte[] lcReturnValue = { configByte, daliAddress, daliData };
            return lcReturnValue;
        }

        /// <summary>
        /// Stores the byte unchanged; subclasses with a fixed data byte override this with an empty
        /// body, so calls on them are ignored without error.
        /// </summary>
        public virtual void setDaliData(byte pData)
        {
            daliData = pData;
        }

        /// <summary>
        /// Moves the index into bits 1 to 7 and sets bit 0, so 5 becomes 0x0B. Inputs above 127
        /// lose their top bit in the byte cast: 0x80 becomes 0x01.
        /// </summary>
        public virtual void setDaliAddress(byte pAddress)
        {
            daliAddress = (byte)((pAddress << 1) | 0x1);
        }

        /// <summary>
        /// get selected DALI address in Broadcast/Group/Short Address
        /// format (see DALI std)
        /// </summary>
        public byte getDaliAddress()
        {
            // Returns the stored, already encoded byte, not the index that was passed to
            // setDaliAddress.
            return daliAddress;
        }

        /// <summary>
        /// With the defaults, (1 &amp; 7) &lt;&lt; 2 = 4 and both flags are 0, giving 0x04;
        /// priority 7 with both flags set gives 0x1F.
        /// </summary>
        private byte getConfigByte()
        {
            // After the mask the shifted value is at most 28, so Convert.ToByte cannot overflow
            // here.
            byte lcReturnValue = Convert.ToByte((priority & 0x7) << 2);
            lcReturnValue |= Convert.ToByte((answerExpected & 0x1) << 1);
            lcReturnValue |= Convert.ToByte(sendTwice & 0x1);
            return lcReturnValue;
        }
    }

    /// <summary>
    /// Both address and data come from the caller; only the address encoding differs from the base
    /// class.
    /// </summary>
    class DaliDapc : DaliCommand, IVelrobexCommand
    {
        public DaliDapc()
            : base()
        {
        }

        /// <summary>
        /// Bit 0 stays clear, so index 5 becomes 0x0A instead of the base's 0x0B; indices above 127
        /// again lose their top bit.
        /// </summary>
        public override void setDaliAddress(byte pAddress)
        {
            daliAddress = (byte)(pAddress << 1);
        }
    }

    /// <summary>
    /// This class and those that follow it up to DaliCmdReadMemoryLocation fix only the data byte;
    /// the address comes from the base setDaliAddress with bit 0 set, and the config byte stays
    /// 0x04.
    /// </summary>
    class DaliCmdOff : DaliCommand, IVelrobexCommand
    {
        public DaliCmdOff()
        {
            daliData = 0x00;
        }

        /// <summary>
        /// The empty override keeps the constructor's data byte for the whole life of the object.
        /// </summary>
        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdUp : DaliCommand, IVelrobexCommand
    {
        public DaliCmdUp()
        {
            daliData = 0x01;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdOnAndStepUp : DaliCommand, IVelrobexCommand
    {
        public DaliCmdOnAndStepUp()
        {
            daliData = 0x08;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdStoreDtrAsMaxLevel : DaliCommand, IVelrobexCommand
    {
        public DaliCmdStoreDtrAsMaxLevel()
        {
            daliData = 0x2A;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdStoreDtrAsShortAddress : DaliCommand, IVelrobexCommand
    {
        public DaliCmdStoreDtrAsShortAddress()
        {
            daliData = 0x80;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdEnableWriteMemory : DaliCommand, IVelrobexCommand
    {
        public DaliCmdEnableWriteMemory()
        {
            daliData = 0x81;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// If setDaliAddress is never called, the frame goes out with address 0xFF: {0x04, 0xFF, 0x91}.
    /// </summary>
    class DaliCmdQueryControlGear : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryControlGear()
        {
            daliData = 0x91;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryLampPowerOn : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryLampPowerOn()
        {
            daliData = 0x93;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryVersionNumber : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryVersionNumber()
        {
            daliData = 0x97;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryContentDtr : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryContentDtr()
        {
            daliData = 0x98;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryContentDtr1 : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryContentDtr1()
        {
            daliData = 0x9C;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryContentDtr2 : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryContentDtr2()
        {
            daliData = 0x9D;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryRandomAddressL : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryRandomAddressL()
        {
            daliData = 0xC4;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryRandomAddressH : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryRandomAddressH()
        {
            daliData = 0xC2;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdQueryRandomAddressM : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryRandomAddressM()
        {
            daliData = 0xC3;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdReadMemoryLocation : DaliCommand, IVelrobexCommand
    {
        public DaliCmdReadMemoryLocation()
        {
            daliData = 0xC5;
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// This class and those that follow it through DaliCmdWriteMemoryLocationNoReply fix the
    /// address byte in the constructor and make setDaliAddress do nothing.
    /// </summary>
    class DaliCmdTerminate : DaliCommand, IVelrobexCommand
    {
        public DaliCmdTerminate()
        {
            daliAddress = 0xA1;
            daliData = 0x00;
            // Priority 0 makes the config byte 0x00, and both setters do nothing, so the frame is
            // {0x00, 0xA1, 0x00}.
            priority = 0;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// The address is fixed but data can still be set; with data d the frame is {0x00, 0xA5, d},
    /// and d is 0 if never set.
    /// </summary>
    class DaliCmdInitialise : DaliCommand, IVelrobexCommand
    {
        public DaliCmdInitialise()
        {
            daliAddress = 0xA5;
            priority = 0;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    /// <summary>
    /// Both bytes are fixed and priority is 0, so the frame is {0x00, 0xA7, 0x00}.
    /// </summary>
    class DaliCmdRandomise : DaliCommand, IVelrobexCommand
    {
        public DaliCmdRandomise()
        {
            daliAddress = 0xA7;
            daliData = 0x00;
            priority = 0;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// Both bytes are fixed at the default priority, giving {0x04, 0xA9, 0x00}; DaliCmdWithdraw
    /// differs only in its address byte 0xAB.
    /// </summary>
    class DaliCmdCompare : DaliCommand, IVelrobexCommand
    {
        public DaliCmdCompare()
        {
            daliAddress = 0xA9;
            daliData = 0x00;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    class DaliCmdWithdraw : DaliCommand, IVelrobexCommand
    {
        public DaliCmdWithdraw()
        {
            daliAddress = 0xAB;
            daliData = 0x00;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// The three search-address classes fix the address and leave data settable, so each carries
    /// one byte from the caller; data that is never set is sent as 0.
    /// </summary>
    class DaliCmdSearchaddrH : DaliCommand, IVelrobexCommand
    {
        public DaliCmdSearchaddrH()
        {
            daliAddress = 0xB1;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdSearchaddrM : DaliCommand, IVelrobexCommand
    {
        public DaliCmdSearchaddrM()
        {
            daliAddress = 0xB3;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdSearchaddrL : DaliCommand, IVelrobexCommand
    {
        public DaliCmdSearchaddrL()
        {
            daliAddress = 0xB5;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    /// <summary>
    /// The data byte is sent exactly as given, with no shift, unlike the argument of the base
    /// setDaliAddress.
    /// </summary>
    class DaliCmdProgramShortAddress : DaliCommand, IVelrobexCommand
    {
        public DaliCmdProgramShortAddress()
        {
            daliAddress = 0xB7;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdVerifyShortAddress : DaliCommand, IVelrobexCommand
    {
        public DaliCmdVerifyShortAddress()
        {
            daliAddress = 0xB9;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    /// <summary>
    /// Both bytes are fixed, so the frame is {0x04, 0xBB, 0x00}.
    /// </summary>
    class DaliCmdQueryShortAddress : DaliCommand, IVelrobexCommand
    {
        public DaliCmdQueryShortAddress()
        {
            daliAddress = 0xBB;
            daliData = 0x00;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }

        public override void setDaliData(byte pData)
        {
            //no operation
        }
    }

    /// <summary>
    /// The three data-transfer-register classes differ only in their fixed address byte;
    /// setDaliData supplies the value that is sent.
    /// </summary>
    class DaliCmdDataTransferRegister : DaliCommand, IVelrobexCommand
    {
        public DaliCmdDataTransferRegister()
        {
            daliAddress = 0xA3;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdDataTransferRegister1 : DaliCommand, IVelrobexCommand
    {
        public DaliCmdDataTransferRegister1()
        {
            daliAddress = 0xC3;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdDataTransferRegister2 : DaliCommand, IVelrobexCommand
    {
        public DaliCmdDataTransferRegister2()
        {
            daliAddress = 0xC5;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    /// <summary>
    /// Address is fixed and data can be set; the NoReply class below differs only in its address
    /// byte, and neither sets answerExpected, so both send config 0x04.
    /// </summary>
    class DaliCmdWriteMemoryLocation : DaliCommand, IVelrobexCommand
    {
        public DaliCmdWriteMemoryLocation()
        {
            daliAddress = 0xC7;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }

    class DaliCmdWriteMemoryLocationNoReply : DaliCommand, IVelrobexCommand
    {
        public DaliCmdWriteMemoryLocationNoReply()
        {
            daliAddress = 0xC9;
        }

        public override void setDaliAddress(byte pAddress)
        {
            //no operation
        }
    }
}
