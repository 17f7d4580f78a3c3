using System.Collections.Generic;
using System.Threading;

using _velrobex.lib.command_manager;
using _velrobex.lib.device;
using _velrobex.lib.utilities;
using _velrobex.lib.enums;
using _velrobex.lib.protocol;
using Selnorel.lib.firmware;

namespace _velrobex.lib.firmware_update_protocol
{
    class Fup_WelveraWizForeignFirmware : Fup
    {
        public Fup_WelveraWizForeignFirmware(byte[] pGtin, byte[] pImageData)
            : base(pGtin)
        {
            _firmware = new Firmware(pImageData);
        }

        /// <summary>
        /// The foreign image is written at this fixed address instead of the base start address.
        /// </summary>
        public override uint FW_UPDATE_IMAGE_START_ADDRESS { get { return 0x0803B800; } }
    }

    class Fup_WelveraWizFirmware : Fup
    {
        public Fup_WelveraWizFirmware(byte[] pGtin, byte[] pImageData)
            : base(pGtin)
        {
            _firmware = new WelveraWizFirmware(pImageData);
        }

        /// <summary>
        /// The marker is 128 bytes of 0xFF except the final byte, which is 0xAA.
        /// </summary>
        private byte[] createEndOfFirmwareImageMarker()
        {
            byte[] arr = new byte[FW_UPDATE_DATA_PACKAGE_LENGTH];
            for (uint i = 0; i < (arr.Length - 4); i++)
            {
                arr[i] = 0xFF;
            }

            arr[FW_UPDATE_DATA_PACKAGE_LENGTH - 4] = 0xFF;
            arr[FW_UPDATE_DATA_PACKAGE_LENGTH - 3] = 0xFF;
            arr[FW_UPDATE_DATA_PACKAGE_LENGTH - 2] = 0xFF;
            arr[FW_UPDATE_DATA_PACKAGE_LENGTH - 1] = 0xAA;

            return arr;
        }

        private void writeEndOfImageMarker(ref List<Device> pDevices)
        {
            byte[] marker = createEndOfFirmwareImageMarker();

            // The marker occupies the last 128-byte block of the update section.
            uint startAddress = FW_UPDATE_IMAGE_START_ADDRESS + _firmware.getUpdateImageSectionSize();

            byte[] frame = getWriteFlashCommandFrame(ref marker, startAddress - FW_UPDATE_DATA_PACKAGE_LENGTH);

            /*
             * Schicke den Frame an das Slave
             */
            sendFirmwareUpdateImageData(FW_UPDATE_MEMORY_BANK, 0x00, frame);
            writeVerifyFirmwareUpdateCommand(ref pDevices, frame);
        }

        /// <summary>
        /// Der FW-Update-Prozess muss für das Update im Welvera Wiz etwas anders behandelt werden, 
        /// als "normal", weil im uC des Welvera Wiz bereits FW aus einem ersten Update vorhanden ist. Dieses FW muss vom Ablauf her besonders behandelt werden.
        /// Die Kenntnis über die Behandlung liegt in den Slaves, nicht im Master. Somit ist es Aufgabe des Master FW-The Update-Prozesses (VELROBEX) vom klassischen Ablauf
        /// abzuweichen.
        /// </summary>
        /// <param name="pDevices"></param>
        protected override void executeUpdate(ref List<Device> pDevices)
        {
            unlockFirmwareUpdateMemoryBank();
            resetCurrentUpdateImageAddress();

            if (!_aborted)
            {
                _currentProgressInPercent = 0;
                Firmware foreignFw = ((WelveraWizFirmware)_firmware).getForeignFirmware();
                Fup foreignFwUpdate = new Fup_WelveraWizForeignFirmware(_gtin, foreignFw.getImageData());
                foreignFwUpdate.assignProgressEventHandler(_progressEventHandler);

                /*
                 * Erase the flash pages from the end of the image (rounded up to a full page)
                 * up to the start address of the foreign firmware.
                 */
                int imageLength = _firmware.getImageLength();
                // Rounds the image end up to the next page boundary. For example, with 5000 bytes
                // and 2048-byte pages the offset becomes 6144, that is 0x08021800.
                uint flashEraseStartAddress = (uint)(FW_UPDATE_IMAGE_START_ADDRESS + imageLength + (FLASH_PAGE_SIZE - imageLength % FLASH_PAGE_SIZE) % FLASH_PAGE_SIZE);
                // The page count is cast to byte, so more than 255 pages between erase start and
                // foreign start wraps around.
                eraseFlashPages(ref pDevices, flashEraseStartAddress, (byte)((foreignFwUpdate.FW_UPDATE_IMAGE_START_ADDRESS - flashEraseStartAddress) / FLASH_PAGE_SIZE));


                writeEndOfImageMarker(ref pDevices);
                foreignFwUpdate.execute(pDevices);

                // Waits until shared progress reaches 100. A failed nested update leaves progress
                // at 0xFF, which also ends the wait, but an abort below 100 keeps it waiting.
                while (_currentProgressInPercent < 100)
                {
                    Thread.Sleep(1000);
                }

                _fwUpdateComplete = true;
            }
        }
    }
}
