using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.exception;

using _velrobex.lib.enums;

using System;
using System.Collections.Generic;
using System.Linq;

namespace lantetra.lib.ecg_configuration_write_protocol
{
    /// <summary>
    /// Writes a project's settings to the gear: header (GUID, timestamp, checksum) first, then each
    /// setting at its bank and offset, and last the execute command, after which the gear resets.
    /// Subclasses give the header layout of their ECG type.
    /// </summary>
    public abstract class EcgConfigurationWriteProtocol
    {
        protected const int NUM_WRITE_REPEATS = 5;

        // Written to the execute command location; makes the gear take over the configuration.
        protected const byte EXECUTE_COMMAND = 0x01;

        protected EcgController _controller = null;

        // memory bank configuration infos; the checksum default is the header CRC after the 19-byte header
        protected byte _memoryBankNumberChecksum = 3;
        protected byte _memoryBankOffsetChecksum = 0x13;

        protected byte _memoryBankNumberGuid = 3;
        protected byte _memoryBankOffsetGuid = 0;
        protected byte _memoryBankLengthGuid = 16;

        protected byte _memoryBankNumberTimestamp = 3;
        protected byte _memoryBankOffsetTimestamp = 0;

        protected byte _memoryBankNumberExecuteCommand = 4;
        protected byte _memoryBankOffsetExecuteCommand = 0;


        protected EcgConfigurationWriteProtocol(EcgController pController)
        {
            _controller = pController;
        }


        protected abstract byte[] generateGuid();

        protected abstract void writeHeader(Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, List<EcgSetting> pSettings, ProgrammingMode pProgrammingMode);


        /// <summary>
        /// Unlocks every bank written, writes header and settings, and last the execute command.
        /// The header may change pSettings (F and B move settings into the header and add CRCs).
        /// Callers pass pCheckForBrandNewEcg true only on a first pass; no check is bound to it here.
        /// </summary>
        public void execute(List<EcgSetting> pSettings, byte pAddress, ProgrammingMode pProgrammingMode, Endianness pEndianness, bool pCheckForBrandNewEcg)
        {
            _controller.raiseNoIdleEvent();

            // version number 8 (2.0) and above is DALI-2
            DaliEdition daliEdition = (_controller.queryDaliEdition(pAddress) >= (byte)DaliEdition.DALI_II) ? DaliEdition.DALI_II : DaliEdition.DALI_I;

            List<byte> memoryBanks = new List<byte>() { _memoryBankNumberGuid, _memoryBankNumberTimestamp, _memoryBankNumberChecksum, _memoryBankNumberExecuteCommand };
            memoryBanks.AddRange(pSettings.Select(x => x.MemBnkNum));
            foreach (byte memoryBank in memoryBanks.Distinct())
            {
                _controller.sendMemoryBankUnlockKey(memoryBank);
            }

            writeHeader(pEndianness, pAddress, daliEdition, pSettings, pProgrammingMode);

            foreach (EcgSetting setting in pSettings)
            {
                // Values is already in bus order
                writeBytes(setting.Values.ToArray(), pAddress, daliEdition, setting.MemBnkNum, setting.DataOffset, pProgrammingMode);
            }

            writeBytes(new byte[] { EXECUTE_COMMAND }, pAddress, daliEdition, _memoryBankNumberExecuteCommand, _memoryBankOffsetExecuteCommand, pProgrammingMode);
            _controller.raiseNoIdleEvent();
        }


        // 5 bytes: yy, MM, dd, HH, mm
        protected byte[] generateTimestamp()
        {
            DateTime now = DateTime.Now;
            return new byte[] { (byte)(now.Year % 100), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute };
        }


        // Selects bank and offset, enables writing and writes the bytes one after the other; the gear
        // counts DTR0 up after each write, so afterwards DTR0 points behind the last byte.
        protected void writeBytes(byte[] pData, byte pAddress, DaliEdition pDaliEdition, byte pMemoryBankNumber, byte pMemoryBankOffset, ProgrammingMode pProgrammingMode)
        {
            _controller.raiseNoIdleEvent();
            _controller.writeDtr1(pMemoryBankNumber);
            _controller.writeDtr0(pMemoryBankOffset);
            _controller.enableWriteMemory(pAddress);

            for (int i = 0; i < pData.Length; i++)
            {
                writeByteRepeatedly((byte)(pMemoryBankOffset + i), pAddress, pData[i], pDaliEdition, NUM_WRITE_REPEATS, pProgrammingMode);
            }
        }


        // Writes one byte at the current DTR0, which the caller has set to pOffset. A failed write may
        // still have moved DTR0 on, so each retry selects pOffset again. Throws WriteValueException
        // once pRepeats writes have failed.
        protected void writeByteRepeatedly(byte pOffset, byte pAddress, byte pValue, DaliEdition pDaliEdition, int pRepeats, ProgrammingMode pProgrammingMode)
        {
            // In factory mode several gear answer at once, so the echoed value is not checked
            bool singleEcg = ProgrammingMode.FACTORY != pProgrammingMode;

            for (int i = 0; i < pRepeats; i++)
            {
                if (i > 0)
                {
                    _controller.writeDtr0(pOffset);
                    _controller.enableWriteMemory(pAddress);
                }

                if (_controller.writeMemoryLocation(pValue, pDaliEdition, singleEcg))
                {
                    return;
                }
            }

            throw new WriteValueException();
        }


        // Writes a 16-bit checksum to the checksum location, low byte first for little endian.
        protected void writeChecksum(ushort pChecksum, Endianness pEndianness, byte pAddress, DaliEdition pDaliEdition, ProgrammingMode pProgrammingMode)
        {
            byte high = (byte)((pChecksum >> 8) & 0xff);
            byte low = (byte)(pChecksum & 0xff);

            if (Endianness.LITTLE_ENDIAN == pEndianness)
            {
                writeBytes(new byte[] { low, high }, pAddress, pDaliEdition, _memoryBankNumberChecksum, _memoryBankOffsetChecksum, pProgrammingMode);
            }
            else
            {
                writeBytes(new byte[] { high, low }, pAddress, pDaliEdition, _memoryBankNumberChecksum, _memoryBankOffsetChecksum, pProgrammingMode);
            }
        }
    }
}
