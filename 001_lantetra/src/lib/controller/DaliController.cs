/*
 * Drives the DALI screens of a WPF window through five content areas: header, main, navigation,
 * footer and info. The constructor fills the fixed areas, starts a background polling thread and
 * then loads the entry page. The polling thread refreshes `_connectionInfo` every few seconds and
 * hands it to a registered callback many times in between. `loadView` replaces the main view and
 * tears down the old one first, and command calls are passed on to the current main view.
 * `destruct` must stop the thread before it clears the communicator and tears down each area's
 * content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls;
using _exeliqo.lib.core;
using lantetra.lib.button_link;
using lantetra.lib.enums;
using lantetra.lib.interfaces;
using lantetra.lib.structs;
using lantetra.uc.button;
using lantetra.uc.content.dali;
using lantetra.uc.footer;
using lantetra.uc.header;
using lantetra.uc.info;
using lantetra.uc.navi;
using SQLite.Net;
using Selnorel.lib.protocol;
using CommunicatorType = _velrobex.lib.enums.CommunicatorType;

namespace lantetra.lib.controller
{
    public class DaliController : Controller, IDestructable, IDapSend, ISprachUmschaltungDeutsch, ISprachUmschaltungEnglish
    {


        private Exeliqo _velrobex = null;

        private ContentControl _header = null;
        private ContentControl _main = null;
        private ContentControl _navi = null;
        private ContentControl _footer = null;
        private ContentControl _info = null;
        private ConnectionInfo_t _connectionInfo = new ConnectionInfo_t(false, false, false, false, false, View.VIEW_EMPTY);
        /// <summary>
        /// Sets how often the polling thread queries the device. The thread waits in 10 ms steps,
        /// so 3000 / 10 = 300 steps pass between queries, and the callback is invoked on each step.
        /// </summary>
        const int THREAD_UPDATE_INTERVAL_IN_MS = 3000;
        public DaliController(Exeliqo pVelrobex, SQLiteConnection pDbConnection, ContentControl pHeader, ContentControl pMain, ContentControl pNavi, ContentControl pFooter, ContentControl pInfo  ) : base(pDbConnection)
        {
            

            _velrobex = pVelrobex;

            this._header = pHeader;
            this._main = pMain;
            this._navi = pNavi;
            this._footer = pFooter;
            this._info = pInfo;

            // Each area is optional, and a null area is skipped here. The same null checks appear
            // in the view and forwarding methods.
            if (null != _header)
            {
                _header.Content = new Uc_Dali_Header(this);
            }
            if (null != _footer)
            {
                _footer.Content = new Uc_Dali_Footer(this);
            }
            if (null != _info)
            {
                _info.Content = new Uc_Dali_Info(this);
            }


            // `_threadUpdate` and `_threadIsRunning` are static, so every instance shares them,
            // and a second controller replaces both. The thread is marked as a background thread,
            // so it does not keep the process alive.
            _threadUpdate = new Thread(thUpdate);
            _threadIsRunning = true;
            _threadUpdate.IsBackground = true;
            _threadUpdate.Start();
            // Spins until the thread is alive. Only then is the entry view loaded.
            while (!_threadUpdate.IsAlive)
            {
                Thread.Sleep(1);
            }

            loadView(View.VIEW_DALI_ENTRYPAGE);
        }
        /// <summary>
        /// Destructor
        /// </summary>
        public void destruct()
        {

            // Clearing the flag ends the polling loop. The inner loop checks the flag every 10 ms,
            // so the thread usually exits well within the 1000 ms wait, and a further `Join` gives
            // it up to 250 ms more.
            _threadIsRunning = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            while ((stopWatch.ElapsedMilliseconds < 1000) && (null != _threadUpdate) && (_threadUpdate.IsAlive))
            {
                Thread.Sleep(1);
            }
            stopWatch.Stop();
            if ((null != _threadUpdate) && (_threadUpdate.IsAlive))
            {
                _threadUpdate.Join(250);
            }

            // Runs only after the polling thread has been given time to stop, because `thUpdate`
            // queries the interface that this call replaces with `NONE`.
            this._velrobex.setCommunicator(CommunicatorType.NONE, null);
            destructView(this._header);
            destructView(this._footer);
            destructView(this._main);
            destructView(this._navi);
            destructView(this._info);
        }
        /// <summary>
        /// Calls `destruct` only when the area's content implements `IDestructable`; other content
        /// is left as it is.
        /// </summary>
        private void destructView(ContentControl pView)
        {
            if (pView.Content is IDestructable)
            {
                ((IDestructable)(pView.Content)).destruct();
            }
        }
        private void thUpdate()
        {
            while (_threadIsRunning)
            {
                try
                {
                    ProcessThreadCollection threads = Process.GetCurrentProcess().Threads;

                    Debug.WriteLine("Active threads: " + threads.Count);


                    // Invokes the handler on this background thread rather than the UI thread. Any
                    // handler that updates controls has to marshal the work itself.
                    for (uint i = 0; (i < THREAD_UPDATE_INTERVAL_IN_MS / 10) && (_threadIsRunning); i++)
                    {
                        Thread.Sleep(10);

                        if (null != _connectionInfoHandler)
                        {
                            _connectionInfoHandler(_connectionInfo);
                        }
                    }

                    // Returns without a device query if shutdown began during the wait.
                    if (false == _threadIsRunning)
                    {
                        return;
                    }
                    // Only the interface state is read from the device. The other four flags are
                    // reset to false on every cycle.
                    _connectionInfo.IsInterfaceConnected = this._velrobex.isInterfaceConnected();
                    _connectionInfo.IsAnyDeviceConnected = false;
                    _connectionInfo.ProjectCreated = false;
                    _connectionInfo.EcgSelected = false;
                    _connectionInfo.FirmwareSelected = false;
                    
                    Debug.WriteLine("[ecg controller] [update] Thread " + Thread.CurrentThread.ManagedThreadId + " is alive!");
                }
                catch (Exception ex)
                {
                    // Logs the exception and keeps the loop running, so a failure in one cycle
                    // does not end polling.
                    Debug.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Static, so one handler is shared by all instances, and each assignment replaces the
        /// previous one. A null handler just skips the callback.
        /// </summary>
        private static ConnectionInfoCallback _connectionInfoHandler = null;
         public void assignConnectionInfoHandler(ConnectionInfoCallback pCallbackFunction)
        {
            _connectionInfoHandler = pCallbackFunction;
        }

        private static Thread _threadUpdate = null;

        private static bool _threadIsRunning = false;

         /// <summary>
         /// Wraps the button in a one-entry list whose target is `VIEW_EMPTY`. The button may be
         /// null when `loadView` matched no symbol.
         /// </summary>
         private void updateBreadcrumb(ButtonExeliqo pButton)
         {
             List<ButtonLink> newButtonLinks =  new List<ButtonLink>();
             newButtonLinks.Add(new ButtonLink(pButton, View.VIEW_EMPTY));
             updateBreadcrumb(newButtonLinks);
         }

         public delegate void ConnectionInfoCallback(ConnectionInfo_t pDeviceInfo);

         private void updateBreadcrumb(List<ButtonLink> pButtonLinks)
         {
             // Updates the breadcrumb only when the header content implements `IBreadcrumb`.
             if ((null != _header) && (_header.Content is IBreadcrumb))
             {
                 ((IBreadcrumb) _header.Content).updateBreadcrumb(pButtonLinks);
             }
         }

         private void resetNavigation()
         {
             // Resets navigation only when the area holds a `Uc_Dali_Navi`.
             if ((null != _navi) && (null != _navi.Content) && (_navi.Content is Uc_Dali_Navi))
             {
                 ((Uc_Dali_Navi) _navi.Content).reset();
             }
         }

         public override bool loadView(View pSymbol, List<_velrobex.lib.parameter.Parameter> pParameter = null)
         {

             
             // Defaults apply when no branch below matches the symbol: an empty `UserControl`
             // becomes the main view and the breadcrumb button stays null.
             UserControl newView = new UserControl();
             UserControl newNavi = new Uc_Dali_Navi(this);
             ButtonExeliqo newButton = null;

            // The entry page and the desk symbols both produce the desk view and the desk button.
            if (View.VIEW_DALI_ENTRYPAGE == pSymbol)
            {
                newView = new Uc_Dali_Desk(this);
                newButton = new ButtonDesk();
            }
            else if (View.VIEW_DALI_DESK == pSymbol)
            {
                newView = new Uc_Dali_Desk(this);
                newButton = new ButtonDesk();
            }
            else if (View.VIEW_DALI_SCAN_DALI == pSymbol)
            {
                newView = new Uc_Dali_ScanDali(this);
                newButton = new ButtonScanDali();
            }
            else if (View.VIEW_DALI_DEVICE_REPORT == pSymbol)
            {
                newView = new Uc_Dali_DeviceReport(this);
                newButton = new ButtonDeviceReport();
            }
            else if (View.VIEW_DALI_ADDRESS == pSymbol)
            {
                newView = new Uc_Dali_Address(this);
                newButton = new ButtonAddress();
            }
            else if (View.VIEW_DALI_DT8 == pSymbol)
            {
                newView = new Uc_Dali_DT8(this);
                newButton = new ButtonDT8();
            }
            else if (View.VIEW_DALI_DALI_2 == pSymbol)
            {
                newView = new Uc_Dali_DALI2(this);
                newButton = new ButtonDali2();
            }
            else if (View.VIEW_DALI_MONITORING == pSymbol)
            {
                newView = new Uc_Dali_Monitoring(this);
                newButton = new ButtonDaliMonitoring();
            }

             // Tears down the outgoing main view before the new one is initialized and shown, so
             // the two are never active together.
             if ((null != _main) && (null != _main.Content) && (_main.Content is IDestructable))
             {
                 ((IDestructable)_main.Content).destruct();
             }

             if (newView is IInitializable)
             {
                 ((IInitializable) newView).initialize();
             }

             updateBreadcrumb(newButton);

             if (null != _main)
             {
                 _main.Content = newView;
             }

             // A fresh navigation control is built on each call but is used only if the area
             // already holds content of a different type. An empty navigation area therefore stays
             // empty.
             if ((null != _navi) && (null != _navi.Content) && (null != newNavi) && (newNavi.GetType() != _navi.Content.GetType()))
             {
                 _navi.Content = newNavi;
             }

             // Returns true for every symbol, including ones that matched no branch.
             return true;
         }

         public void log(string pString)
         {
             if ((null != _info) && (null != _info.Content) && (_info.Content is Uc_Dali_Info))
             {
                 ((Uc_Dali_Info) _info.Content).WindowLogging(pString);
             }
         }

         /// <summary>
         /// Passes the call on only if the current main view implements `IDapSend`; otherwise
         /// nothing happens. The two language switches below work the same way.
         /// </summary>
         public void dapSend()
         {
             if ((null != _main) && (null != _main.Content) && (_main.Content is IDapSend))
             {
                 ((IDapSend) _main.Content).dapSend();
             }


         }

         public void SprachUmschaltungDeutsch()
         {
             if ((null != _main) && (null != _main.Content) && (_main.Content is ISprachUmschaltungDeutsch))
             {
                 ((ISprachUmschaltungDeutsch)_main.Content).SprachUmschaltungDeutsch();
             }


         }

         public void SprachUmschaltungEnglish()
         {
             if ((null != _main) && (null != _main.Content) && (_main.Content is ISprachUmschaltungEnglish))
             {
                 ((ISprachUmschaltungEnglish)_main.Content).SprachUmschaltungEnglish();
             }


         }

         public byte[] sendBytes(byte[] pBytes)
         {
             byte[] newResponse = null;
             // Accepts only 7-byte frames; null or any other length returns null without sending.
             // Index 6 holds the checksum.
             if ((null != pBytes) && (7 == pBytes.Length))
             {
                 // The caller's array is changed in place. Clearing the old checksum first keeps
                 // it out of the new calculation.
                 pBytes[6] = 0x00; // set checksum to zero, because before calculation is has to be zero

                 pBytes[6] = FrameManager.calcChecksum(pBytes);

                 // Returns the interface's reply to the framed bytes as is.
                 newResponse = this._velrobex.sendBytes(pBytes);
             }

             return newResponse;
         }

    }
}
