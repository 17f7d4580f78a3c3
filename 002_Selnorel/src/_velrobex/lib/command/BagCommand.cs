/*
 * Two-byte bag-level commands: each subclass sets a command byte and a data byte in its
 * constructor, and the shared getCommandBytes returns them as {cmd, data}. Because that method is
 * an explicit interface implementation, callers need an IVelrobexCommand reference to reach it.
 */
using Selnorel.lib.interfaces;

namespace _velrobex.lib.command
{
    abstract class BagCommand : IVelrobexCommand
    {
        protected byte cmd = 0;
        protected byte data = 0;

        protected BagCommand()
        {
        }

        /// <summary>
        /// A new array is built on each call, so changing the returned array does not change the
        /// command.
        /// </summary>
        byte[] IVelrobexCommand.getCommandBytes()
        {
            byte[] lcReturnValue = { cmd, data };
            return lcReturnValue;
        }
    }

    /// <summary>
    /// The baud-setting classes all use cmd 2 and differ only in data: 4800 sends {2,0}, 2400
    /// {2,1}, 1600 {2,2} and 1200 {2,3}, the same order as the DaliBaud members.
    /// </summary>
    class BagCmdSetBaud1200 : BagCommand, IVelrobexCommand
    {
        public BagCmdSetBaud1200()
        {
            cmd = 2;
            data = 3;
        }
    }

    class BagCmdSetBaud1600 : BagCommand, IVelrobexCommand
    {
        public BagCmdSetBaud1600()
        {
            cmd = 2;
            data = 2;
        }
    }

    class BagCmdSetBaud2400 : BagCommand, IVelrobexCommand
    {
        public BagCmdSetBaud2400()
        {
            cmd = 2;
            data = 1;
        }
    }
    class BagCmdSetBaud4800 : BagCommand, IVelrobexCommand
    {
        public BagCmdSetBaud4800()
        {
            cmd = 2;
            data = 0;
        }
    }

    class BagCmdGetVersionNumber : BagCommand, IVelrobexCommand
    {
        public BagCmdGetVersionNumber()
        {
            // Only cmd is set, so data keeps its default of 0 and the bytes are {1, 0}.
            cmd = 1;
        }
    }

    class BagCmdGetDaliMode : BagCommand, IVelrobexCommand
    {
        public BagCmdGetDaliMode()
        {
            cmd = 5;
            data = 0;
        }
    }

    class BagCmdEnableDaliBusPower : BagCommand, IVelrobexCommand
    {
        public BagCmdEnableDaliBusPower()
        {
            cmd = 6;
            data = 1;
        }
    }

    class BagCmdGetDaliBusPowerStatus : BagCommand, IVelrobexCommand
    {
        public BagCmdGetDaliBusPowerStatus()
        {
            cmd = 7;
            data = 0;
        }
    }
}
