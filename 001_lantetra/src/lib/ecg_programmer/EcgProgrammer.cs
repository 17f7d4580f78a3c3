/*
 * Drives configuration of a connected device through EcgController and its ExeliqoInstance. Each
 * write mode hands the controller's setting list to a protocol produced by
 * EcgConfigurationWriteProtocolFactory; single and factory writes first identify the device by the
 * project's GTIN. Reading and verifying check the GTIN, unlock memory bank 3, then read each
 * setting back one at a time, skipping settings with UI type 3. writeVerifyConfiguration chains a
 * write, a wait for the device to drop and return, and a verify, repeating once on a mismatch.
 * raiseNoIdleEvent is called throughout the long waits and loops.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using lantetra.lib.ecg_setting;
using lantetra.lib.factory;
using lantetra.lib.enums;
using lantetra.lib.ecg_configuration_write_protocol;
using lantetra.lib.controller;
using lantetra.lib.exception;
using System.Threading;

namespace lantetra.lib.ecg_programmer
{
    public class EcgProgrammer
    {
        /// <summary>
        /// With a value of 1, both retry loops allow two attempts in total. The counter is checked
        /// after it has been incremented, so the first failure (count 1) retries and the second
        /// (count 2) gives up.
        /// </summary>
        private const int NUM_MAX_REPEAT_FACTORY_PROGRAMMING = 1;
        private EcgController _controller = null;

        public EcgProgrammer(EcgController pController)
        {
            _controller = pController;
        }

        /// <summary>
        /// Waits 1 s, then polls every 100 ms until any device is connected again, and throws
        /// TimeoutException once polling has run longer than 5 s. It runs between the write and the
        /// verification.
        /// </summary>
        private void waitForReset()
        {
            bool deviceFound = false;
            bool timeout = false;

            Debug.WriteLine("wait for ecg reset");

            _controller.raiseNoIdleEvent();
            Thread.Sleep(1000);
            Stopwatch timeout_timer = new Stopwatch();
            timeout_timer.Start();

            do
            {
                _controller.raiseNoIdleEvent();
                Thread.Sleep(100);

                deviceFound = _controller.ExeliqoInstance.isAnyDeviceConnected();
                timeout = timeout_timer.ElapsedMilliseconds > 5000;
            }
            while (!timeout && !deviceFound);
            timeout_timer.Stop();

            if (timeout)
            {
                throw new System.TimeoutException();
            }

            Debug.WriteLine("reset duration: " + (2000 + timeout_timer.ElapsedMilliseconds));
        }

        public void writeVerifyConfiguration(Endianness pEndianness)
        {
            byte numRepeat = 0;
            bool retry = true;
            bool tryReadFirmware = true;

            while (retry)
            {
                // Alle Werte schreiben
                numRepeat++;
                // The write is always in SINGLE mode to address 0xFF, and the firmware check flag
                // is true only on the first attempt.
                writeConfiguration(ProgrammingMode.SINGLE, 0xFF, pEndianness, tryReadFirmware);

                // Warten bis ECG resettet
                waitForReset();

                // Alle Werte lesen und überprüfen
                try
                {
                    // Only a ValueMissmatchException from verification leads to a retry; any other
                    // exception, such as InvalidGtinException, propagates at once.
                    verifyConfiguration(0xFF, pEndianness);
                    retry = false;
                }
                catch (ValueMissmatchException)
                {
                    if (numRepeat > EcgProgrammer.NUM_MAX_REPEAT_FACTORY_PROGRAMMING)
                    {
                        throw;
                    }
                    else
                    {
                        // Nochmaliger Versuch des programmierens, aber kein Auslesen der Firmware-Version mehr
                        tryReadFirmware = false;
                    }
                }
            }
        }

        /// <summary>
        /// Tries at most twice to identify the device at the given address against the project's
        /// GTIN, which is null when the project has none, pausing 200 ms after a failure. After the
        /// first failure retries is 1, and 1 &lt;= 1 allows a second pass, after which it is 2 and
        /// the loop ends. Only InvalidGtinException counts as a failure, so any other exception
        /// from identifyDeviceByAddress escapes.
        /// </summary>
        private bool isValidEcg(byte pAddress)
        {
            uint addrRetries = 0;
            bool addrSucceeded = false;

            do
            {
                try
                {
                    // The flag is assumed good before the call so that a pass without an exception
                    // ends the loop.
                    addrSucceeded = true;

                    byte[] GTIN = _controller.getEcgProject().Gtin != null ?
                        _controller.getEcgProject().Gtin.ToArray() : null;

                    if (!_controller.ExeliqoInstance.identifyDeviceByAddress(pAddress, GTIN))
                    {
                        throw new InvalidGtinException();
                    }
                }
                catch (InvalidGtinException)
                {
                    addrSucceeded = false;
                    Thread.Sleep(200);
                }
                addrRetries++;
            }
            while (!addrSucceeded && addrRetries <= 1);

            return addrSucceeded;
        }

        /// <summary>
        /// Dispatches on the programming mode, and a mode other than SINGLE, SINGLE_REPEAT, FACTORY
        /// or INSTALLATION does nothing. In every branch, a null protocol from the factory raises
        /// ProtocolNotFoundException.
        /// </summary>
        public void writeConfiguration(ProgrammingMode pProgrammingMode, byte pAddress, Endianness pEndianness, bool pCheckForBrandNewEcg = true)
        {
            _controller.raiseNoIdleEvent();

            Debug.WriteLine("write config");

            // Einzelprogrammierung und Wiederholung einer Einzelprogrammierung werden identisch behandelt
            if (ProgrammingMode.SINGLE == pProgrammingMode || ProgrammingMode.SINGLE_REPEAT == pProgrammingMode)
            {
                Stopwatch writeConfigTime = new Stopwatch();
                writeConfigTime.Start();

                // Prüfwert des ECG validieren
                if (!isValidEcg(0xFF))
                {
                    throw new InvalidGtinException();
                }
                Debug.WriteLine("-> validate ECG: " + writeConfigTime.ElapsedMilliseconds);
                writeConfigTime.Restart();

                // Einstellungen und Protokoll holen
                List<EcgSetting> settings = _controller.getSettings();
                EcgConfigurationWriteProtocolFactory programmingProtocolHandler = new EcgConfigurationWriteProtocolFactory(_controller);
                EcgConfigurationWriteProtocol programmingProtocol = programmingProtocolHandler.produceConfigurationWriteProtocol();
                Debug.WriteLine("-> get protocol: " + writeConfigTime.ElapsedMilliseconds);
                writeConfigTime.Stop();

                // Einstellungen setzen
                if (null != programmingProtocol)
                {
                    programmingProtocol.execute(settings, pAddress, pProgrammingMode, pEndianness, pCheckForBrandNewEcg);
                }
                else
                {
                    throw new ProtocolNotFoundException();
                }
            }
            else if (ProgrammingMode.FACTORY == pProgrammingMode)
            {
                // Each factory pass clears short addresses at 0xFF, empties the device list,
                // starts addressing and waits for it to finish, then checks the device at address
                // 0. It then clears short addresses again, writes, and watches for a reset. The
                // firmware flag is true only on the first pass.
                int numRepeat = 0;
                bool resetDetected = false;
                bool tryReadFirmware = true;

                do
                {
                    // Alle ECGs suchen
                    _controller.ExeliqoInstance.eraseShortAddress(0xFF);
                    _controller.ExeliqoInstance.clearDevices();
                    _controller.ExeliqoInstance.addressDevices(1);

                    // Waits with no time limit for as long as ExeliqoInstance reports that
                    // addressing is running, polling every 100 ms.
                    do
                    {
                        Thread.Sleep(100);
                        _controller.raiseNoIdleEvent();
                    }
                    while (_controller.ExeliqoInstance.isAddressingRunning());

                    // wir brechen ab
                    // 1. wenn ein ECG validiert ist
                    // 2. wenn ein Fehler auftritt
                    if (!isValidEcg(0))
                    {
                        throw new InvalidGtinException();
                    }
                    _controller.ExeliqoInstance.eraseShortAddress(0xFF);

                    // Einstellungen und Protokoll holen
                    List<EcgSetting> settings = _controller.getSettings();
                    EcgConfigurationWriteProtocolFactory programmingProtocolHandler = new EcgConfigurationWriteProtocolFactory(_controller);
                    EcgConfigurationWriteProtocol programmingProtocol = programmingProtocolHandler.produceConfigurationWriteProtocol();

                    // Einstellungen setzen
                    if (null != programmingProtocol)
                    {
                        _controller.raiseNoIdleEvent();
                        // The write goes to pAddress, not to address 0, which was used for the
                        // identity check.
                        programmingProtocol.execute(settings, pAddress, pProgrammingMode, pEndianness, tryReadFirmware);
                    }
                    else
                    {
                        throw new ProtocolNotFoundException();
                    }

                    tryReadFirmware = false;
                    numRepeat++;

                    // ECG Reset abfragen
                    Stopwatch resetWaiter = new Stopwatch();
                    resetWaiter.Start();
                    bool timeout = false;
                    _controller.raiseNoIdleEvent();
                    do
                    {
                        // A reset counts as seen as soon as no device is reported connected; this
                        // is polled every 10 ms for up to 1 s.
                        resetDetected = !_controller.ExeliqoInstance.isAnyDeviceConnected();
                        Thread.Sleep(10);
                        timeout = resetWaiter.ElapsedMilliseconds > 1000;
                    }
                    while (!timeout && !resetDetected);
                }
                while (numRepeat <= EcgProgrammer.NUM_MAX_REPEAT_FACTORY_PROGRAMMING && !resetDetected);

                // Reaching here means neither pass produced a detectable reset.
                if (!resetDetected)
                {
                    throw new FactoryProgrammingException();
                }
            }
            else if (ProgrammingMode.INSTALLATION == pProgrammingMode)
            {
                // Installation mode skips the GTIN check and passes false for the firmware check.
                List<EcgSetting> settings = _controller.getSettings();
                EcgConfigurationWriteProtocolFactory programmingProtocolHandler = new EcgConfigurationWriteProtocolFactory(_controller);
                EcgConfigurationWriteProtocol programmingProtocol = programmingProtocolHandler.produceConfigurationWriteProtocol();
                if (null != programmingProtocol)
                {
                    programmingProtocol.execute(settings, pAddress, pProgrammingMode, pEndianness, false);
                }
                else
                {
                    throw new ProtocolNotFoundException();
                }
            }
        }

        public void readConfiguration(byte pAddress, Endianness pEndianness)
        {
            // Prüfwert überprüfen
            if (!isValidEcg(pAddress))
            {
                throw new InvalidGtinException();
            }

            List<EcgSetting> settings = _controller.getSettings();
            Stopwatch sw = new Stopwatch();
            sw.Start();

            _controller.raiseNoIdleEvent();
            int numSettings = settings.Count;    // Anzahl der auszulesendenen Parameter
            // The unlock key for bank 3 is sent once, before any setting is read, whichever banks
            // the settings use.
            _controller.sendMemoryBankUnlockKey((uint)0x03);
            Debug.WriteLine("read time test: " + sw.ElapsedMilliseconds);
            sw.Restart();

            // Mit den zu holenden Werten
            for (int setting = 0; setting < numSettings; setting++)
            {
                EcgSetting currentSetting = settings[setting];
                // Settings with UI type 3 are left untouched and keep their current values.
                if (0x03 == currentSetting.SettingUiTypeId)
                {
                    // ignore fixed values which were maybe configured
                }
                else
                {
                    _controller.raiseNoIdleEvent();
                    byte[] data = _controller.readMemoryLocation(pAddress, currentSetting.MemBnkNum, currentSetting.DataOffset, currentSetting.DataLen);
                    // The read length is compared with the number of values the setting already
                    // holds, so each setting must carry values of its full size beforehand. A null
                    // or differently sized result raises ReadException and stops the whole read.
                    if (data == null || data.Length != currentSetting.Values.Count)
                    {
                        throw new ReadException();
                    }

                    List<byte> values = new List<byte>(data);
                    // Multi-byte values read for little-endian configurations are reversed before
                    // storing, so bytes 0xF4, 0x01 are stored as 0x01, 0xF4.
                    if (Endianness.LITTLE_ENDIAN == pEndianness && currentSetting.IsMultiByteValue)
                    {
                        values.Reverse();
                    }

                    // The read bytes replace the setting's value list and are handed back to the
                    // controller through setSetting.
                    currentSetting.Values = values;

                    // Ausgelesenes Setting zurück in die Liste holen
                    _controller.setSetting(currentSetting);

                    _controller.raiseNoIdleEvent();
                }
            }

            Debug.WriteLine("read time: " + sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads each setting back and compares it byte by byte, in read order, with the values the
        /// setting currently holds; no byte reversal is applied before comparing.
        /// </summary>
        public void verifyConfiguration(byte pAddress, Endianness pEndianness)
        {
            Debug.WriteLine("verify config");

            // Prüfwert überprüfen
            if (!isValidEcg(pAddress))
            {
                throw new InvalidGtinException();
            }

            List<EcgSetting> settings = _controller.getSettings();

            _controller.raiseNoIdleEvent();
            // Counts consecutive failures and returns to 0 after any setting that matches, so the
            // limit applies to a run of failures, not to the total.
            byte numRetriesMissmatch = 0;
            int numSettings = settings.Count;    // Anzahl der auszulesendenen Parameter
            _controller.sendMemoryBankUnlockKey((uint)0x03);

            // Mit den zu holenden Werten
            for (int setting = 0; setting < numSettings; setting++)
            {
                EcgSetting currentSetting = settings[setting];
                if (0x03 == currentSetting.SettingUiTypeId)
                {
                    // ignore fixed values which were maybe configured
                }
                else
                {
                    _controller.raiseNoIdleEvent();
                    // The read call sits outside the try, so an exception from the read itself is
                    // not retried and leaves the method at once.
                    byte[] data = _controller.readMemoryLocation(pAddress, currentSetting.MemBnkNum, currentSetting.DataOffset, currentSetting.DataLen);
                    try
                    {
                        if (data == null || currentSetting.Values.Count != data.Length)
                        {
                            Debug.WriteLine("read error");
                            throw new ValueMissmatchException();
                        }

                        for (int ii = data.Length, i = 0; i < ii; i++)
                        {
                            if (data[i] != currentSetting.Values[i])
                            {
                                Debug.WriteLine("unequal value");
                                throw new ValueMissmatchException();
                            }
                        }

                        numRetriesMissmatch = 0;
                    }
                    catch (Exception)
                    {
                        // Up to 10 failures in a row are retried; the 11th rethrows the
                        // ValueMissmatchException.
                        numRetriesMissmatch++;
                        if (numRetriesMissmatch > 10)
                        {
                            throw;
                        }
                        // Stepping the index back makes the for loop read the same setting again
                        // on its next iteration.
                        setting--;

                        _controller.raiseNoIdleEvent();
                    }

                    _controller.raiseNoIdleEvent();
                }
            }
        }
    }
}
