/*
 * Builds the installation panel: a scan button, a status line, a list of devices found on the bus,
 * and read and write buttons. A scan goes to startProgrammingAction as a ThreadStart. It waits for
 * the bus to go idle, then scans, assigns addresses automatically and checks for duplicate short
 * addresses. It then fills the list with one item per address, reads each device's GTIN, firmware
 * and lamp state in repeated passes, and sorts the list. Read and write use the items that are
 * ticked and have a non-negative DALI address. A read needs exactly one such item; a write takes
 * one or more. The worker code posts every list and status change to the UI through the
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using lantetra.lib;
using lantetra.lib.exception;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.controller;
using lantetra.lib.enums;
using lantetra.uc.button;
using lantetra.lib.project;

namespace lantetra.uc.content
{
    class Uc_Ecg_ProgrammingInstallation : Uc_Ecg_ProgrammingAction
    {
        #region Fields
        
        /// <summary>
        /// Rebuilt by determineSelectedDaliAddresses. The write handler fills it before the
        /// inherited write starts, and thWriteConfiguration reads it later without refreshing it.
        /// </summary>
        protected List<ScanDeviceResultListBoxItem> _selectedEcgs = new List<ScanDeviceResultListBoxItem>();

        private ButtonExeliqo           _buttonScanDevices      = new ButtonScanDevices();
        /// <summary>
        /// Created in the constructor because it needs the controller passed in there.
        /// </summary>
        private Uc_EcgListBox           _scanDeviceResultListBox = null;
        private TextBlock               _infoText               = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };

        #endregion

        #region Constructors

        public Uc_Ecg_ProgrammingInstallation(EcgController pController)
            : base(pController)
        {
            // Five rows, each followed by spacing, then the button row. The placements below
            // depend on this layout: scan button and status text in row 0, the list from row 2
            // spanning 7, and read and write at row 10 spanning 5.
            addRow();
            addSpacing();
            addRow();
            addSpacing();
            addRow();
            addSpacing();
            addRow();
            addSpacing();
            addRow();
            addSpacing();
            addButtonRow();

            _buttonWrite.assignButtonClickEventHandler(write);

            Grid.SetColumn(_buttonWrite, 0);
            Grid.SetColumnSpan(_buttonWrite, 3);
            Grid.SetRow(_buttonWrite, 10);
            Grid.SetRowSpan(_buttonWrite, 5);
            Grid_ProgrammingAction.Children.Add(_buttonWrite);

            _buttonRead.assignButtonClickEventHandler(read);

            Grid.SetColumn(_buttonRead, 4);
            Grid.SetColumnSpan(_buttonRead, 3);
            Grid.SetRow(_buttonRead, 10);
            Grid.SetRowSpan(_buttonRead, 5);
            Grid_ProgrammingAction.Children.Add(_buttonRead);

            _buttonScanDevices.assignButtonClickEventHandler(scanDevices);

            Grid.SetColumn(_buttonScanDevices, 0);
            Grid.SetRow(_buttonScanDevices, 0);
            Grid_ProgrammingAction.Children.Add(_buttonScanDevices);

            _scanDeviceResultListBox = new Uc_EcgListBox(pController);
            Grid.SetColumn(_scanDeviceResultListBox, 0);
            Grid.SetColumnSpan(_scanDeviceResultListBox, 7);
            Grid.SetRow(_scanDeviceResultListBox, 2);
            Grid.SetRowSpan(_scanDeviceResultListBox, 7);
            Grid_ProgrammingAction.Children.Add(_scanDeviceResultListBox);

            Grid.SetColumn(_infoText, 2);
            Grid.SetColumnSpan(_infoText, 5);
            Grid.SetRow(_infoText, 0);
            Grid_ProgrammingAction.Children.Add(_infoText);
        }

        #endregion
    
        #region Programming Actions

        private void scanDevices(Object sender, EventArgs e)
        {
            if (!_actionOngoing) // don't interrupt a running programming event
            {
                // Old results are cleared before the scan thread starts, so items from an earlier
                // scan are not mixed with new ones.
                _scanDeviceResultListBox.clearItemsSource();
                startProgrammingAction(new ThreadStart(thScanDevices));
            }
        }

        /// <summary>
        /// Spinner frames for the status text, picked by a counter modulo their count; for example,
        /// counter 5 gives 5 % 4 = 1, which is "/".
        /// </summary>
        private static string[] _progressSigns = { "|", "/", "-", "\\" };
        private static int _progressSignsLength = _progressSigns.Length;
        // Passes in a row without progress after which the remaining addresses are given up.
        private const int MAX_IDLE_PASSES = 10;

        /// <summary>
        /// Posts the text change to the UI thread without waiting, so the scan thread and the read
        /// passes can call it directly.
        /// </summary>
        private void updateInfo(string pInfo)
        {
            Dispatcher.BeginInvoke(new dispatcherCallback(() => _infoText.Text = pInfo));
        }

        /// <summary>
        /// Each stage must finish before the next starts: idle wait, scan, addressing, duplicate
        /// check, then list fill. A timeout, a duplicate or an empty result throws to the handlers
        /// below, which only set the status text. The finally block always runs, whatever the
        /// outcome.
        /// </summary>
        private void thScanDevices()
        {
            try
            {
                // One stopwatch serves every stage and is restarted at the start of each.
                Stopwatch timeoutWatch = new Stopwatch();
                byte progress = 0;
                bool timedOut = false;

                byte progressOld = 0;

                _controller.ExeliqoInstance.clearDevices();

                updateInfo("Waiting for free bus...");

                // wait until driver is idle
                timeoutWatch.Restart();
                // Leaves the loop when progress reads 0 or at least 100, or when 3 s pass without
                // any change in progress. Each change restarts the watch, so a bus that keeps
                // reporting new values is waited on for longer. Running out of time here throws
                // nothing; the scan simply starts.
                do
                {
                    Thread.Sleep(100);

                    timedOut = timeoutWatch.ElapsedMilliseconds > 3000;

                    progress = _controller.ExeliqoInstance.getScanProgressInPercent();


                    if (progress != progressOld)
                    {
                        progressOld = progress;
                        timeoutWatch.Restart();
                        _controller.raiseNoIdleEvent();
                    }
                }
                while (progress != 0 && progress < 100 && !timedOut); // poll idle

                // scan devices
                _controller.ExeliqoInstance.scan();


                // wait for scanning driver
                updateInfo("Scanning... 0 %");
                // Both values are reset so that the first non-zero reading after scan() counts as
                // a change.
                progress = 0;
                progressOld = 0;
                timeoutWatch.Restart();
                // The 3 s limit runs from the last change in progress, not from the start. For
                // example, readings of 10, 40 and 70 each restart it, and only 3 s stuck at 70
                // times out.
                do
                {
                    Thread.Sleep(100);

                    timedOut = timeoutWatch.ElapsedMilliseconds > 3000;

                    progress = _controller.ExeliqoInstance.getScanProgressInPercent();

                    if (progress != progressOld)
                    {
                        updateInfo("Scanning... " + progress + " %");
                        _controller.raiseNoIdleEvent();
                        progressOld = progress;
                        timeoutWatch.Restart();
                    }
                }
                while (!timedOut && progress < 100);
                timeoutWatch.Stop();

                // check if device scanning timed out
                if (timedOut)
                {
                    // Caught below and shown as "Scanning timed out!".
                    throw new TimeoutException();
                }

                // automatic addressing
                _controller.ExeliqoInstance.addressDevices(0);

                timeoutWatch.Restart();
                int i = 0;
                do
                {
                    Thread.Sleep(100);
                    _controller.raiseNoIdleEvent();

                    // Unlike the scan wait, the watch is not restarted inside this loop, so this
                    // is a total limit on the addressing stage.
                    timedOut = timeoutWatch.ElapsedMilliseconds > 120000;   // 2 Minuten

                    // display progress
                    string infoText = "Addressing devices";
                    // The counter i picks the next spinner frame on every 100 ms poll.
                    infoText += " " + _progressSigns[i % (_progressSignsLength)];

                    updateInfo(infoText);

                    i++;
                }
                while (!timedOut && _controller.ExeliqoInstance.isAddressingRunning());
                timeoutWatch.Stop();

                // check if automatic addressing timed out
                if (timedOut)
                {
                    throw new TimeoutException();
                }

                // The same polling pattern as addressing, with a total limit of 30 s.
                _controller.ExeliqoInstance.detectDuplicateShortAddresses();
                timeoutWatch.Restart();
                i = 0;
                // wait until duplicate address detection has finished
                do
                {
                    Thread.Sleep(100);
                    _controller.raiseNoIdleEvent();

                    timedOut = timeoutWatch.ElapsedMilliseconds > 30000;

                    // display progress
                    string infoText = "Searching for duplicate addresses";
                    infoText += " " + _progressSigns[i % (_progressSignsLength)];

                    updateInfo(infoText);

                    i++;
                }
                while (!timedOut && _controller.ExeliqoInstance.isDuplicateAddressDetectionRunning());
                timeoutWatch.Stop();

                // check if duplicate address detection timed out
                if (timedOut)
                {
                    throw new TimeoutException();
                }

                // Only checked after detection has stopped, so the result is final.
                if (_controller.ExeliqoInstance.duplicateAddressFound()) // duplicate address found
                {
                    throw new DuplicateAddressFoundException();
                }

                updateInfo("Scanning completed!");

                byte[] addresses = _controller.ExeliqoInstance.getDeviceAddresses();

                // A null or empty address array throws NoEcgFoundException, which sets the status
                // to "No ECG found!".
                if (addresses != null && addresses.Length != 0)
                {
                    List<ScanDeviceResultListBoxItem> listBoxItems = new List<ScanDeviceResultListBoxItem>();

                    foreach (byte address in addresses)
                    {
                        ScanDeviceResultListBoxItem entry = new ScanDeviceResultListBoxItem();
                        // Empty name, empty firmware and a null GTIN mark the fields that
                        // updateDeviceInformation still has to read.
                        entry.EcgName = string.Empty;
                        // The byte is cast to sbyte, so values above 127 become negative; for
                        // example, 200 becomes -56, and determineSelectedDaliAddresses never
                        // selects such an item.
                        entry.DaliAddress = (sbyte)address;
                        entry.Firmware = string.Empty;
                        entry.Gtin = null;
                        entry.ButtonVisibility = Visibility.Visible;
                        
                        listBoxItems.Add(entry);
                    }

                    // The list is set on the UI thread. This thread then polls every 10 ms until
                    // getItems returns non-null, so the per-address lookups in the read passes run
                    // only after the list has been filled.
                    Dispatcher.BeginInvoke(new dispatcherCallback(() => _scanDeviceResultListBox.setItemsSource(listBoxItems)));
                    while (_scanDeviceResultListBox.getItems() == null)
                    {
                        Thread.Sleep(10);
                    }


                    // read device info
                    updateDeviceInformation(new List<byte>(addresses));
                }
                else
                {
                    throw new NoEcgFoundException();
                }
            }
            catch (NoEcgFoundException) // no ecgs on bus
            {
                updateInfo("No ECG found!");
            }
            catch (TimeoutException) // communication timed out
            {
                updateInfo("Scanning timed out!");
            }
            catch (DuplicateAddressFoundException) // duplicate address found
            {
                // Besides the message, the scan button is given the error colour, and the thread
                // sleeps 2 s before the finally block unlocks it.
                updateInfo("Duplicate address found! Please use an appropriate tool to resolve the problem!");
                _buttonScanDevices.ColorCurrent = _colorError;
                Thread.Sleep(2000);
            }
            catch (Exception) // an unknown error occurred, cases should be handled above
            {
                // Also reached when sortEcgList rethrows, since nothing in between catches.
                updateInfo("An error occurred!");
                _buttonScanDevices.ColorCurrent = _colorError;
                Thread.Sleep(2000);
            }
            finally
            {
                // Cleared whatever the outcome, so the scan, read and write handlers accept a new
                // action.
                _actionOngoing = false;

                Dispatcher.BeginInvoke(new dispatcherCallback(_buttonScanDevices.unlockButtonState));
            }
        } // thScanDevices()

        /// <summary>
        /// Repeats passes over the remaining addresses until each is removed. An address leaves the
        /// list when GTIN and firmware were read, or when no list item exists for it; a failed read
        /// keeps it for the next pass; MAX_IDLE_PASSES passes in a row that read nothing new and
        /// remove nothing end the loop.
        /// </summary>
        private void updateDeviceInformation(List<byte> pAddresses)
        {
            // Counts consecutive passes that made no progress; any progress resets it to zero.
            int idlePasses = 0;
            while (pAddresses.Count > 0)
            {
                int i = 0;
                // Taken before the pass so that removals can be detected at its end.
                int remainingBefore = pAddresses.Count;
                bool fieldRead = false;

                // Fetched once per pass and compared with each item below to decide its
                // visibility.
                EcgProject project = _controller.getEcgProject();
                
                for (int n = 0; n < pAddresses.Count; n++)
                {
                    string infoText = "Reading ECG information";

                    infoText += " " + _progressSigns[i % (_progressSignsLength)];
                    updateInfo(infoText);

                    i++;
                    byte address = pAddresses[n];

                    ScanDeviceResultListBoxItem item = _scanDeviceResultListBox.getItemFromList(address);
                    bool deviceInfoAvailable = false;
                    if (item != null)
                    {
                        bool operationSucceeded = true;

                        // The GTIN is read only while it is missing. Anything other than exactly 6
                        // bytes counts as a failure and keeps the address for the next pass.
                        if (item.Gtin == null || item.GtinToString == String.Empty)
                        {
                            byte[] gtin = _controller.readGtin(address);

                            if (gtin != null && gtin.Length == 6)
                            {
                                item.Gtin = gtin;
                                fieldRead = true;
                            }
                            else
                            {
                                operationSucceeded = false;
                            }
                        }

                        if (!deviceInfoAvailable)
                        {
                            // A true answer sets LightOn. A false answer leaves the item's LightOn
                            // as it was.
                            if (_controller.ExeliqoInstance.queryLampPowerOn(address))
                            {
                                deviceInfoAvailable = true;
                                item.LightOn = true;
                            }
                        }

                        // Looked up from whatever GTIN the item holds at this point, including one
                        // read earlier in the same step.
                        if (item.EcgName == String.Empty)
                        {
                            item.EcgName = _controller.getEcgNameByGtin(item.Gtin);
                        }

                        if (item.Firmware == String.Empty)
                        {
                            byte[] deviceFirmwareVersion = _controller.readFirmwareVersion(address);

                            if (deviceFirmwareVersion != null && deviceFirmwareVersion.Length == 2)
                            {
                                // Stored as "major.minor"; for example, bytes {2, 15} give "2.15".
                                // A reply that is not exactly 2 bytes fails the step.
                                item.Firmware = deviceFirmwareVersion[0] + "." + deviceFirmwareVersion[1];
                                fieldRead = true;
                            }
                            else
                            {
                                operationSucceeded = false;
                            }
                        }

                        // The item is Visible only when its GTIN bytes and firmware string both
                        // match the loaded project. Otherwise it is Hidden, and this flag is the
                        // first sort key in sortEcgList.
                        if (project != null && project.Gtin != null && item.Gtin != null && item.Gtin.SequenceEqual(project.Gtin) && item.Firmware == project.FirmwareVersion)
                        {
                            item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            item.Visibility = Visibility.Hidden;
                        }


                        // address and item are declared inside the loop, so each posted update
                        // captures its own pair.
                        Dispatcher.BeginInvoke(new dispatcherCallback(() => _scanDeviceResultListBox.updateListItem(address, item)));

                        if (operationSucceeded)
                        {
                            // The index steps back after the removal so the element shifted into
                            // slot n is not skipped.
                            pAddresses.RemoveAt(n);
                            n--;
                        }
                    }
                    else
                    {
                        // With no list item for this address there is nothing to fill, so the
                        // address is dropped.
                        pAddresses.RemoveAt(n);
                    }

                    _controller.raiseNoIdleEvent();
                    Thread.Sleep(1);
                }

                // A pass counts as idle only if it read no field and removed no address. For
                // example, ten such passes in a row end the loop even though addresses remain.
                if (!fieldRead && pAddresses.Count == remainingBefore)
                {
                    if (++idlePasses >= MAX_IDLE_PASSES)
                    {
                        break;
                    }
                }
                else
                {
                    idlePasses = 0;
                }
            }


            // sort ecg list items


            sortEcgList();
            // The status text is cleared after sorting, whether every address was finished or the
            // loop gave up.
            updateInfo(String.Empty);

        } // updateDeviceInformation()

        private void sortEcgList()
        {
            try
            {
                // Works on a copy, which is then handed back to the list box through the
                // Dispatcher.
                List<ScanDeviceResultListBoxItem> items = new List<ScanDeviceResultListBoxItem>(_scanDeviceResultListBox.getItems());

                if (items != null)
                {
                    // sort items
                    items.Sort
                    (
                        delegate(ScanDeviceResultListBoxItem a, ScanDeviceResultListBoxItem b)
                        {
                            // The keys are applied in order: visible before hidden, then name,
                            // firmware and DALI address. Firmware is compared as text, so "10.1"
                            // sorts before "9.0".
                            int ret = 0; // items are equal

                            // 1.: ECGs on current network GTIN before other ECGs
                            if (a.Visibility == Visibility.Visible && b.Visibility == Visibility.Hidden)
                            {
                                ret = -1;
                            }
                            else if (a.Visibility == Visibility.Hidden && b.Visibility == Visibility.Visible)
                            {
                                ret = 1;
                            }

                            // 2.: sort by ECG names
                            if (ret != 0) { }
                            else
                            {
                                ret = a.EcgName.CompareTo(b.EcgName);
                            }

                            // 3.: sort by ECG firmware version
                            if (ret != 0) { }
                            else
                            {
                                ret = a.Firmware.CompareTo(b.Firmware);
                            }

                            // 4.: sort by ECG DALI address
                            if (ret != 0) { }
                            else
                            {
                                ret = a.DaliAddress.CompareTo(b.DaliAddress);
                            }

                            return ret;
                        }
                    );

                    // set headline
                    ScanDeviceResultListBoxItem headline = new ScanDeviceResultListBoxHeadlineItem();
                    // The headline is inserted after the sort, so it always heads the list.
                    items.Insert(0, headline);

                    // set sorted item list to list box
                    Dispatcher.BeginInvoke(new dispatcherCallback(() => _scanDeviceResultListBox.setItemsSource(items)));
                }
            }
            catch (Exception)
            {
                // Passes the exception on unchanged to the caller.
                throw;
            }
        }
        #endregion

        #region Read and Write

        private void determineSelectedDaliAddresses()
        {
            // The selection is rebuilt from scratch on every call, so items unticked since the
            // last call drop out.
            _selectedEcgs.Clear();

            List<ScanDeviceResultListBoxItem> ecgItems = _scanDeviceResultListBox.getItems();

            if (ecgItems != null)
            {
                foreach (ScanDeviceResultListBoxItem item in ecgItems)
                {
                    if (item.Checked && item.DaliAddress >= 0)
                    {
                        _selectedEcgs.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Needs exactly one selected item. Zero or several throw InvalidDaliAddressException,
        /// which becomes the tooltip about the number of selected ECGs.
        /// </summary>
        protected override void thReadConfiguration()
        {
            Stopwatch timeMeasurement = new Stopwatch();
            timeMeasurement.Start();

            _readOngoing = true;
            try
            {
                determineSelectedDaliAddresses();

                if (_selectedEcgs != null && _selectedEcgs.Count == 1)
                {
                    // The byte order used for the read is chosen from the selected device's GTIN.
                    _programmer.readConfiguration((byte)_selectedEcgs[0].DaliAddress, _controller.getEndianness(_selectedEcgs[0].Gtin));
                    _buttonRead.ColorBackground = _colorOk;
                }
                else
                {
                    throw new InvalidDaliAddressException();
                }

            }
            catch (Exception e)
            {
                // Sets the error colour and picks a tooltip by exception type: invalid GTIN, wrong
                // selection count, or a general read failure.
                Thread.Sleep(100);
                _buttonRead.ColorBackground = _colorError;

                string tooltip = string.Empty;

                if (e is InvalidGtinException)
                {
                    tooltip = Properties.Resources.tooltip_invalid_gtin;
                }
                else if (e is InvalidDaliAddressException)
                {
                    tooltip = Properties.Resources.tooltip_installation_invalid_number_of_ecgs_selected;
                }
                else
                {
                    tooltip = Properties.Resources.tooltip_read_failed;
                }
                Dispatcher.BeginInvoke(new dispatcherCallback(() => _buttonRead.setTooltip(tooltip)));
            }
            timeMeasurement.Stop();
            System.Diagnostics.Debug.WriteLine("Elapsed time: " + timeMeasurement.ElapsedMilliseconds);
            // Called on both the success and the error path, with the read button.
            terminateProgrammingAction(_buttonRead);
        } // thReadConfiguration()
        
        protected override void write(Object sender, EventArgs e)
        {
            if (!_actionOngoing)
            {
                _programmingMode = ProgrammingMode.INSTALLATION;

                // Must run here, because thWriteConfiguration uses _selectedEcgs without
                // refreshing it.
                determineSelectedDaliAddresses();
                base.write(sender, e);
            }
            else
            {
                // A click during another action starts nothing; it only releases the write button
                // when the running action is not a write.
                if (!_writeOngoing)
                {
                    _buttonWrite.unlockButtonState();
                }
            }
        } // write()

        protected override void thWriteConfiguration()
        {
            try
            {
                if (_selectedEcgs != null && _selectedEcgs.Count > 0)
                {
                    Stopwatch timeMeasurement = new Stopwatch();
                    timeMeasurement.Start();
                    // Devices are written one after another. An exception on one skips the rest,
                    // and the whole write is marked as failed.
                    foreach (ScanDeviceResultListBoxItem item in _selectedEcgs)
                    {
                        _programmer.writeConfiguration(_programmingMode, (byte)item.DaliAddress, _controller.getEndianness(item.Gtin), true);
                    }
                    timeMeasurement.Stop();
                    System.Diagnostics.Debug.WriteLine("Elapsed time: " + timeMeasurement.ElapsedMilliseconds);
                    _buttonWrite.ColorBackground = _colorOk;
                }
                else
                {
                    throw new InvalidDaliAddressException();
                }

            }
            catch (Exception e)
            {
                Thread.Sleep(100);
                _buttonWrite.ColorBackground = _colorError;

                string tooltip = string.Empty;

                if (e is InvalidGtinException)
                {
                    tooltip = Properties.Resources.tooltip_invalid_gtin;
                }
                else if (e is InvalidDaliAddressException)
                {
                    tooltip = Properties.Resources.tooltip_installation_invalid_number_of_ecgs_selected;
                }
                else
                {
                    tooltip = Properties.Resources.tooltip_write_failed;
                }
                Dispatcher.BeginInvoke(new dispatcherCallback(() => _buttonWrite.setTooltip(tooltip)));
            }
            terminateProgrammingAction(_buttonWrite);
        } // thWriteConfiguration()
        #endregion
    } // class Uc_Ecg_ProgrammingInstallation
} // namespace lantetra.uc.content
