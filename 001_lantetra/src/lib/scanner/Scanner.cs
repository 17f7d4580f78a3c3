/*
 * Captures one scan whose text arrives in a WPF TextBox and turns it into ECG and firmware
 * selections on an EcgController. scanOrderPdf starts a background thread that polls the box
 * through its Dispatcher until the text stops growing or five seconds pass. The thread then
 * decodes the label and sets the shared static state to OK or NOK. Callers poll getState and call
 * reset to return to IDLE. Only the RUNNING state blocks a new scan, so one scan runs at a time.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_label;
using lantetra.lib.factory;
using lantetra.lib.structs;
using lantetra.lib.user;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls;

namespace lantetra.lib.scanner
{
    static class Scanner
    {
        /// <summary>
        /// IDLE before any scan or after reset, RUNNING while polling, and OK or NOK once the
        /// thread finishes.
        /// </summary>
        public enum State
        {
            IDLE,
            RUNNING,
            OK,
            NOK
        }
        
        private const uint TIMEOUT_SCANNING_IN_MS = 5000;
        /// <summary>
        /// Last text read from the box; getScanData writes it on the UI thread and the polling
        /// thread reads it.
        /// </summary>
        private static string _scanData = String.Empty;
        private static TextBox _textBox = null;
        private static EcgController _controller = null;
        private static State _state = State.IDLE;

        private delegate void dispatcherCallback();

        public static void scanOrderPdf(EcgController pController, TextBox pTextBox)
        {
            _textBox = pTextBox;
            _controller = pController;

            if (_controller != null && _textBox != null && _state != State.RUNNING)
            {
                _state = State.RUNNING;
                _textBox.Text = string.Empty;
                _scanData = String.Empty;
                // Focus sends typed input into the cleared box, where the polling thread looks for
                // it.
                _textBox.Focus();

                // A background thread does not keep the process alive if the application exits
                // during a scan.
                Thread scanThread = new Thread(thWaitForScanCompletionEvent);
                scanThread.IsBackground = true;
                scanThread.Start();
            }
            else
            {
                //nothing to do
            }
        }

        public static State getState()
        {
            return _state;
        }

        /// <summary>
        /// Setting IDLE also ends a running poll loop early, because the loop only continues while
        /// the state is RUNNING.
        /// </summary>
        public static void reset()
        {
            _state = State.IDLE;
        }

        private static void getScanData()
        {
            if(_textBox != null)
            {
                _scanData = _textBox.Text;
            }
            else
            {
                //nothing to do
            }
        }

        private static void thWaitForScanCompletionEvent()
        {
            Stopwatch timeout = new Stopwatch();
            timeout.Start();
            int previousLength = 0;

            // Stops when the state leaves RUNNING, when a non-empty length repeats between two
            // checks, or at the timeout. Example: if a dispatched read sees 40 characters, the
            // next pass stores previousLength 40, and the following check, still seeing 40, exits.
            while (_state == State.RUNNING && (previousLength == 0 || previousLength != _scanData.Length) && timeout.ElapsedMilliseconds < TIMEOUT_SCANNING_IN_MS)
            {
                previousLength = _scanData.Length;
                // A TextBox can only be read on its dispatcher thread, so the read is queued there
                // with BeginInvoke and lands in _scanData later.
                _textBox.Dispatcher.BeginInvoke(new dispatcherCallback(getScanData));
                Thread.Sleep(100);
            }

            timeout.Stop();

            // If nothing was typed within the timeout, the text is still empty and the scan ends
            // as NOK.
            if (_scanData != String.Empty)
            {
                _textBox.Dispatcher.BeginInvoke(new dispatcherCallback(getScanData));

                uint orderNumber = 0;
                string firmwareVersion = String.Empty;
                
                try
                {
                    EcgLabel.fetchEcgInfoFromLabelCode(_scanData, ref orderNumber, ref firmwareVersion);

                    Ecg_t ecg = _controller.getEcgByOrderNumber(orderNumber);

                    // A default Ecg_t means no device matched the order number.
                    if (!ecg.Equals(new Ecg_t()))
                    {
                        uint ecgId = ecg.ID;
                        lantetra.lib.fw_version.FwVersion firmwareVersionStruct = _controller.getFwVersionByString(ecgId, firmwareVersion);

                        //ecg and firmware found
                        _controller.updateEcg(ecg.ID, ecg.Name, false);
                        _controller.updateEcgFirmwareVersion(firmwareVersionStruct, false);
                        
                        EcgLabelFactory ecgLabelFactoryCreator = new EcgLabelFactory(_controller);
                        // The factory is created after the controller updates above; a null label
                        // ends the scan as NOK.
                        EcgLabel label = ecgLabelFactoryCreator.produceEcgLabel();

                        if (label != null)
                        {
                            label.decodeLabelCode(_scanData);
                            _state = State.OK;
                        }
                        else
                        {
                            _state = State.NOK;
                        }
                    }
                    else
                    {
                        _state = State.NOK;
                    }

                }
                catch (Exception)
                {
                    // Any exception from parsing, lookup or decoding ends the scan as NOK instead
                    // of leaving the background thread.
                    _state = State.NOK;
                }


            }
            else
            {
                _state = State.NOK;
            }
        }
    }
}
