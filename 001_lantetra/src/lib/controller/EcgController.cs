/*
 * Coordinates a WPF device-configuration front end: it holds the current EcgProject, fills the
 * header, main, navigation, footer and info content controls through loadView, and talks to the
 * bus through the Exeliqo instance. A background update thread pushes the project and connection
 * snapshot to observers every 10 ms and checks interface and device presence between those pushes.
 * When a device is present and the bus is idle, it reads the device's GTIN and firmware version
 * and switches the project to that device. An optional monitoring thread polls memory-bank values
 * into StackPanelMonitor panels and can append them as rows to a CSV log. Three watchdogs decide
 * "connected" and "idle": each bus access feeds the no-idle watchdog, and presence probing runs
 * only once that watchdog has passed five seconds. destruct stops both threads and detaches the
 * communicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using lantetra.lib.enums;
using lantetra.lib.structs;
using lantetra.lib.monitor;
using lantetra.lib.interfaces;
using lantetra.lib.ecg_setting;
using lantetra.lib.ecg_configuration_group;
using lantetra.views.grp_cfg_views;
using _velrobex.lib.parameter;
using _exeliqo.lib.watchdog;
using lantetra.uc.footer;
using lantetra.uc.info;
using lantetra.uc.header;
using lantetra.uc.button;
using lantetra.uc.content;
using lantetra.uc.navi;
using lantetra.uc.content.ecg_newproject;
using _velrobex.lib.utilities;
using lantetra.lib.registry_manager;
using lantetra.lib.button_link;
using lantetra.lib.ecg_setting_option;
using lantetra.lib.project;
using lantetra.lib.factory;
using lantetra.lib.fw_version;
using lantetra.lib.incs_manager;
using lantetra.lib.project_overview;
using SQLite.Net;
using SQLite.Net.Platform.Generic;
using lantetra.lib.db_manager;
using lantetra.lib.app_registry;
using lantetra.Properties;
using _exeliqo.lib.core;
using _velrobex.lib.parameter_manager;
using _velrobex.lib.enums;

namespace lantetra.lib.controller
{
    /// <summary>
    /// Implements IDestructable so the owner can end both worker threads through destruct. The
    /// threads, their run flags, the watchdogs, the connection handler and the last loaded view are
    /// static, so every instance shares them.
    /// </summary>
    public class EcgController : Controller, IDestructable
    {
        /// <summary>
        /// Length of one update cycle. The wait loop in thUpdate splits it into 10 ms sleeps, so
        /// 3000 gives 300 pushes to observers between connection checks.
        /// </summary>
        private const int THREAD_UPDATE_INTERVAL_IN_MS = 3000;
        /// <summary>
        /// Pause between monitoring rounds. It is slept in 1 ms steps, so a cleared run flag is
        /// noticed within about a millisecond.
        /// </summary>
        private const uint MONITORING_INTERVAL_IN_MS = 500;
        private const string MONITORING_LOG_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss:fff";
        /// <summary>
        /// IsAnyDeviceConnected and IsInterfaceConnected stay true only while their watchdog's
        /// elapsed time is below these limits. Idle becomes true once the no-idle watchdog exceeds
        /// 5000 ms.
        /// </summary>
        private const uint WATCHDOG_IS_ANY_DEVICE_CONNECTED_TIMEOUT_IN_MS = 3000;
        private const uint WATCHDOG_IS_INTERFACE_CONNECTED_TIMEOUT_IN_MS = 3000;
        private const uint WATCHDOG_NO_IDLE_TIMEOUT_IN_MS = 5000;
        private static Thread _threadUpdate = null;
        private delegate void dispatcherCallback();
        private static Thread _threadMonitoring = null;
        /// <summary>
        /// Run flag for thUpdate. destruct clears it, and it is checked on every 10 ms step of the
        /// wait loop.
        /// </summary>
        private static bool _threadIsRunning = false;
        /// <summary>
        /// Run flag for thMonitoring. stopMonitoring clears it, and it is checked on each 1 ms wait
        /// step and before each monitor is read.
        /// </summary>
        private static bool _threadMonitoringIsRunning = false;
        private static Watchdog _watchdogIsInterfaceConnected = new Watchdog();
        private static Watchdog _watchdogIsAnyDeviceConnected = new Watchdog();
        private static Watchdog _watchdogNoIdle = new Watchdog();
        private DbEcgConfigurationManager _dbEcgConfigurationManager = null;
        private DbEcgMonitorManager _dbEcgMonitorManager = null;
        private DbDeviceManager _dbDeviceManager = null;
        public delegate void ConnectionInfoCallback(ConnectionInfo_t pDeviceInfo);
        /// <summary>
        /// The single subscriber that receives _connectionInfo every 10 ms from the update thread;
        /// a later assignConnectionInfoHandler call replaces it.
        /// </summary>
        private static ConnectionInfoCallback _connectionInfoHandler = null;
        private Exeliqo _exeliqo = null;
        private List<StackPanelMonitor> _monitors = new List<StackPanelMonitor>();
        /// <summary>
        /// View last passed to loadView, or the entry page after a new project. Outside production
        /// mode, reloadView loads it again.
        /// </summary>
        private static View _viewLoaded = View.VIEW_EMPTY;
        /// <summary>
        /// Connection snapshot that is refreshed at the end of each update cycle and handed to
        /// navigation controls. loadView sets CurrentView.
        /// </summary>
        private ConnectionInfo_t _connectionInfo = new ConnectionInfo_t { IsInterfaceConnected = false, IsAnyDeviceConnected = false, ProjectCreated = false, EcgSelected = false, FirmwareSelected = false, CurrentView = View.VIEW_EMPTY };
        /// <summary>
        /// Toggled by toggleMonitoring. While it is false, the monitoring thread sets every monitor
        /// to zero instead of reading the bus.
        /// </summary>
        private bool _monitoringActive = false;
        /// <summary>
        /// Logging switch and target CSV path. The monitoring thread copies both at the start of
        /// each round, so a toggle during a round cannot mix two settings in one row.
        /// </summary>
        private bool _logMonitors = false;
        private string _logMonitorsFilename = string.Empty;
        private EcgProject _ecgProject = new EcgProject();
        /// <summary>
        /// Firmware version read from the connected device as "major.minor", or empty when none was
        /// read. EcgSelected compares it with the project's version.
        /// </summary>
        private string _fwVersionOfConnectedEcg = string.Empty;
        /// <summary>
        /// Last values seen by the two state-change properties, which compare against these values
        /// and then overwrite them on each read.
        /// </summary>
        private bool _ecgSelectedState = false;
        private bool _ecgConnectedState = false;

        private ContentControl _header = null;
        private ContentControl _main = null;
        private ContentControl _navi = null;
        private ContentControl _footer = null;
        private ContentControl _info = null;

        /// <summary>
        /// The device and configuration managers are always created. The monitor manager, the user
        /// controls, the update thread and the watchdogs are created only when the "nodesktop"
        /// registry value is absent or false.
        /// </summary>
        public EcgController(Exeliqo pExeliqo, SQLiteConnection pDbConnection, ContentControl pHeader, ContentControl pMain, ContentControl pNavi, ContentControl pFooter, ContentControl pInfo)
            : base(pDbConnection)
        {
            _exeliqo = pExeliqo;

            _dbDeviceManager = new DbDeviceManager(pDbConnection);
            _dbEcgConfigurationManager = new DbEcgConfigurationManager(pDbConnection);

            // A missing value counts as false, so the desktop set-up runs by default. The no-idle
            // watchdog starts first, and presence probing in checkInterfaceConnection waits until
            // its elapsed time passes 5000 ms.
            if (AppRegistry.getValue("nodesktop") == null || ((bool)AppRegistry.getValue("nodesktop")) == false)
            {
                //watchdog start
                _watchdogNoIdle.start();

                // Stopwatch.Start resumes without resetting, so each figure logged below is the
                // total time since this point rather than the length of the step.
                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                            
                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("EXELIQO initialized: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Start();
                
                //database
                _dbEcgMonitorManager = new DbEcgMonitorManager(pDbConnection);

                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("db manager instantiated: "+stopwatch.ElapsedMilliseconds);
                stopwatch.Start();

                // Loads a project file passed as the first command-line argument, before the user
                // controls that display the project are created.
                loadProject();

                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("project loaded: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Start();

                _header = pHeader;
                _main = pMain;
                //navigation part
                _navi = pNavi;
                _footer = pFooter;
                _info = pInfo;
                if (_header != null)
                {
                    _header.Content = new Uc_Ecg_Header(this);
                }
                if (_footer != null)
                {
                    _footer.Content = new Uc_Ecg_Footer(this);
                }
                if (_info != null)
                {
                    _info.Content = new Uc_Ecg_Info(this);
                }
                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("user controls created: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Start();
                

                // Production users start on the programming view; all other user levels start on
                // the entry page.
                UserLevel ul = RegistryManager.getUserLevel();
                if(ul == UserLevel.PRODUCTION)
                {
                    loadView(View.VIEW_ECG_PROGRAMMING);
                }
                else
                {
                loadView(View.VIEW_ECG_ENTRYPAGE);
                }
                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("entry page loaded: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Start();
                
                // The update thread is a background thread, so it does not keep the process alive.
                // The spin-wait below returns only once the thread is running.
                _threadUpdate = new Thread(() => thUpdate());
                _threadIsRunning = true;
                _threadUpdate.IsBackground = true;
                _threadUpdate.Start();
                while (!_threadUpdate.IsAlive)
                {
                    Thread.Sleep(1);
                }
                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("threads started: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Start();
                //watchdog start
                _watchdogIsAnyDeviceConnected.start();
                _watchdogIsInterfaceConnected.start();
                stopwatch.Stop();
                System.Diagnostics.Debug.WriteLine("time: " + stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Body of the monitoring thread. Every 500 ms, if monitoring is active and a device counts
        /// as connected, it reads each enabled monitor's memory range, turns the bytes into an
        /// integer and refreshes the panel, optionally appending one CSV row. Otherwise it sets all
        /// panels to zero.
        /// </summary>
        private void thMonitoring()
        {
            // Byte order is looked up once per thread start, so it reflects the device that was
            // selected when startMonitoring was called.
            Endianness eEndianness = _dbDeviceManager.getEndiannessByEcgId(getEcgId());

            while (_threadMonitoringIsRunning)
            {
                for (uint ui32WaitIdx = 0; (ui32WaitIdx < MONITORING_INTERVAL_IN_MS) && _threadMonitoringIsRunning; ui32WaitIdx++)
                {
                    Thread.Sleep(1);
                }
                // The run flag is checked again after the wait, so a stop during the 500 ms pause
                // skips the round.
                if (_threadMonitoringIsRunning && _monitoringActive && IsAnyDeviceConnected)
                {
                    string sToLog = string.Empty;

                    // Local copies keep the whole row consistent if logging is toggled from the UI
                    // while this round runs.
                    bool bLogMonitors = _logMonitors;
                    string sLogMonitorsFilename = _logMonitorsFilename;

                    if (bLogMonitors)
                    {
                        //fetch datetime first
                        sToLog = DateTime.Now.ToString(MONITORING_LOG_DATETIME_FORMAT);
                    }

                    // raiseNoIdleEvent is called for each monitor, which keeps feeding the no-idle
                    // watchdog, so the update thread's presence probing stays off while monitoring
                    // reads run.
                    foreach (StackPanelMonitor spm in _monitors)
                    {
                        raiseNoIdleEvent();
                        // Leaves the round as soon as stopMonitoring clears the flag; the
                        // remaining monitors keep their previous values.
                        if (!_threadMonitoringIsRunning) break;
                        int val = 0;
                        if (spm.isEnabled())
                        {
                            // An observer monitor copies another monitor's current value into
                            // ObservedValue before its own read.
                            StackPanelMonitor.ObserverMonitor observerMonitor = spm.getObserverMonitor();
                            if (observerMonitor != null)
                            {
                                // The observed monitor is matched on bank, length and offset
                                // together. If no monitor in the list matches, the observed value
                                // stays as it was.
                                StackPanelMonitor observedSpm = _monitors.Find(x => (x.MemoryBankNumber == observerMonitor.MemoryBankNumberToObserve) && (x.MemoryBankDataLength == observerMonitor.MemoryBankDataLengthToObserve) && (x.MemoryBankDataOffset == observerMonitor.MemoryBankDataOffsetToObserve));
                                if (observedSpm != null) observerMonitor.ObservedValue = observedSpm.getValue();
                            }

                            //read from memory
                            byte uiMemoryBankDataLenght = spm.MemoryBankDataLength;

                            // 0xff is passed as the address, as in the update thread's GTIN and
                            // firmware reads.
                            byte[] aui8Data = _exeliqo.readMemoryLocation(0xff, spm.MemoryBankNumber, spm.MemoryBankDataOffset, uiMemoryBankDataLenght);
                            // A null or short reply skips setValue, so the monitor keeps its
                            // previous value.
                            if ((aui8Data != null) && (aui8Data.Length == uiMemoryBankDataLenght))
                            {
                                List<byte> lui8Data = new List<byte>(aui8Data);
                                // Values are built most-significant byte first, so little-endian
                                // data is reversed before building. Example with length 2 and
                                // bytes {0x01, 0x02}: big endian gives 0x0102 = 258, while little
                                // endian reverses them to {0x02, 0x01} and gives 0x0201 = 513.
                                if (eEndianness == Endianness.LITTLE_ENDIAN) lui8Data.Reverse();
                                for (int i = 0; i < uiMemoryBankDataLenght; i++)
                                {
                                    // Each byte is shifted by 8 times its distance from the last
                                    // index. With length 4 the value fills the whole int, so a top
                                    // byte of 0x80 or more gives a negative number.
                                    val = val | (lui8Data[i] << 8 * (uiMemoryBankDataLenght - i - 1));
                                }
                                spm.setValue(val);
                            }
                        }
                        // update also runs for disabled monitors, so every panel is redrawn each
                        // round.
                        spm.update();

                        // Disabled monitors still add their display value, which keeps one column
                        // per monitor in line with the header written by startMonitorLogging.
                        if (bLogMonitors)
                        {
                            if (sToLog != string.Empty)
                            {
                                sToLog += ";" + spm.getDisplayValue();
                            }
                            else
                            {
                                sToLog = spm.getDisplayValue();
                            }
                        }
                        Thread.Sleep(1);
                    }

                    // A row is written only when logging was on at the start of the round and a
                    // filename is set. Write errors are ignored, so the thread keeps running.
                    if (bLogMonitors && sLogMonitorsFilename != string.Empty && sToLog != string.Empty)
                    {
                        sToLog += System.Environment.NewLine;
                        try
                        {
                            File.AppendAllText(sLogMonitorsFilename, sToLog);
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    // When monitoring is off or no device counts as connected, every panel shows
                    // zero.
                    foreach (StackPanelMonitor spm in _monitors)
                    {
                        spm.setValue(0);
                        spm.update();
                    }
                }

                Thread.Sleep(1);
                System.Diagnostics.Debug.WriteLine("[ecg controller] [monitoring] Thread " + Thread.CurrentThread.ManagedThreadId + " is alive!");
            }
        }

        /// <summary>
        /// Type id for the project's device and firmware. When no firmware is selected, 0 is passed
        /// as the firmware id.
        /// </summary>
        internal uint getEcgTypeId()
        {
            return (_dbDeviceManager.getEcgTypeId(getEcgId(), getFwVersionId()));
        }

        internal bool hasFeatureParameterProtection()
        {
            return (_dbEcgConfigurationManager.hasFeatureParameterProtection(getEcgId(), getFwVersionId()));
        }

        /// <summary>
        /// Body of the update thread. Each cycle waits in 10 ms steps, sending the project to
        /// observers and the connection snapshot to the handler on every step. It then records the
        /// unsaved-changes state in the registry and checks connection state. When a device is
        /// present and the bus is idle, it reads the GTIN and firmware version and switches the
        /// project to that device. Exceptions go to debug output and the loop continues.
        /// </summary>
        private void thUpdate()
        {
            while (_threadIsRunning)
            {
                try
                {
                    var proc = System.Diagnostics.Process.GetCurrentProcess();
                    var threads = proc.Threads;
                    System.Diagnostics.Debug.WriteLine("Active threads: " + threads.Count);

                    int iThreadUpdateIntervalInMs = THREAD_UPDATE_INTERVAL_IN_MS;
                    // For devices recognised by INCSManager while none is connected, the cycle
                    // shortens to 80 ms, so connection checks run far more often.
                    if (INCSManager.isINCS(_ecgProject.EcgName) && (!IsAnyDeviceConnected))
                    {
                        iThreadUpdateIntervalInMs = 80;
                    }

                    // Integer division: 3000 / 10 gives 300 steps, and 80 / 10 gives 8.
                    for (uint ui32WaitIdx = 0; (ui32WaitIdx < (iThreadUpdateIntervalInMs / 10)) && _threadIsRunning; ui32WaitIdx++)
                    {
                        Thread.Sleep(10);

                        foreach (var observer in _observers)
                        {
                            observer.OnNext(_ecgProject);
                        }

                        if (_connectionInfoHandler != null)
                        {
                            _connectionInfoHandler(_connectionInfo);
                        }
                    }
                    // Returns without touching any state once destruct has cleared the flag during
                    // the wait.
                    if (!_threadIsRunning) return;
                    if (projectCreated() && _ecgProject.HasUnsavedChanges)
                    {
                        // Mirrors the project's unsaved-changes flag into AppRegistry. A project
                        // that was never created records false.
                        AppRegistry.setValue("hasUnsavedChanges", true);
                    }
                    else
                    {
                        AppRegistry.setValue("hasUnsavedChanges", false);
                    }

                    // Reading Idle inside this check changes the watchdogs, so the
                    // IsAnyDeviceConnected and Idle reads below see the state this check leaves
                    // behind.
                    checkInterfaceConnection();

                    // Because of short-circuit evaluation, Idle is read here only when a device
                    // counts as connected; otherwise the else-if reads it once.
                    if (IsAnyDeviceConnected && Idle)
                    {
                        // readGtin goes through readMemoryLocation, so a successful read calls
                        // raiseNoIdleEvent and feeds the no-idle watchdog.
                        byte[] gtin = readGtin(0xff);
                        if (gtin != null)
                        {
                            _ecgProject.Gtin = new List<byte>(gtin);
                            Ecg_t oEcg_t = _dbDeviceManager.getEcgByGtin(gtin);
                            // With pUpdateView true, a change of device reloads the view and may
                            // show a message box. When the id already matches the project, only
                            // the id and name are stored again.
                            updateEcg(oEcg_t.ID, oEcg_t.Name, true);
                        }

                        byte[] fwVersion = readFirmwareVersion(0xff);
                        if (fwVersion != null && fwVersion.Length == 2)
                        {
                            // The two bytes become "major.minor"; for example, {2, 1} gives "2.1".
                            _fwVersionOfConnectedEcg = String.Format("{0}.{1}", fwVersion[0], fwVersion[1]);
                            // The lookup uses _ecgProject.EcgId, which the GTIN step above has
                            // just set to the connected device.
                            FwVersion oFwVersion = _dbDeviceManager.getFwVersionByString(_ecgProject.EcgId, _fwVersionOfConnectedEcg);
                            if (oFwVersion != null)
                            {
                                updateEcgFirmwareVersion(oFwVersion, true);
                            }
                        }
                        else //ecg must send firmware version! otherwhise it is not valid and not supported
                        {
                            _fwVersionOfConnectedEcg = string.Empty;
                        }
                    }
                    else if (Idle)
                    {
                        // When the bus is idle but no device counts as connected, the connected
                        // firmware version is dropped, so EcgSelected then depends only on the
                        // project.
                        _fwVersionOfConnectedEcg = string.Empty;
                    }

                    _connectionInfo.IsInterfaceConnected = IsInterfaceConnected;
                    _connectionInfo.IsAnyDeviceConnected = IsAnyDeviceConnected;
                    _connectionInfo.ProjectCreated = projectCreated();
                    _connectionInfo.EcgSelected = EcgSelected;
                    _connectionInfo.FirmwareSelected = FirmwareSelected;

                    // The property updates its cached value when read, so it is true once per
                    // change of the IsAnyDeviceConnected value stored just above.
                    if (EcgConnectedStateChangeEvent)
                    {
                        raiseUpdateNavigationEvent();
                    }

                    System.Diagnostics.Debug.WriteLine("[ecg controller] [update] Thread " + Thread.CurrentThread.ManagedThreadId + " is alive!");
                }
                catch (Exception ex) { System.Diagnostics.Debug.WriteLine(ex.Message); }
            }
        }

        public Exeliqo ExeliqoInstance { get { return (_exeliqo); } }

        /// <summary>
        /// Returns the localized text for the setting's option, or empty when the database gives no
        /// resource symbol. ResourceManager.GetString returns null for an unknown symbol.
        /// </summary>
        public string getEcgSettingOptionText(EcgSetting pSetting)
        {
            string s = string.Empty;
            string sEcgSettingOptionResourceSymbol = _dbEcgConfigurationManager.getEcgSettingOptionResourceSymbol(getEcgId(), getFwVersionId(), pSetting);
            if (sEcgSettingOptionResourceSymbol != string.Empty && sEcgSettingOptionResourceSymbol != null)
            {
                s = Properties.Resources.ResourceManager.GetString(sEcgSettingOptionResourceSymbol);
            }
            return (s);
        }

        /// <summary>
        /// Resolves the GTIN to a device id first, then reads that device's byte order. Unlike the
        /// overload below, it ignores the current project.
        /// </summary>
        public Endianness getEndianness(byte[] pGtin)
        {
            Endianness eEndianness = _dbDeviceManager.getEndiannessByEcgId(_dbDeviceManager.getDeviceIdByGtin(pGtin));
            return (eEndianness);
        }

        public Endianness getEndianness()
        {
            Endianness eEndianness = _dbDeviceManager.getEndiannessByEcgId(getEcgId());
            return (eEndianness);
        }

        /// <summary>
        /// A connection is recorded by feeding the interface watchdog, whose elapsed time
        /// IsInterfaceConnected compares with 3000 ms.
        /// </summary>
        private void raiseInterfaceConnectedEvent()
        {
            _watchdogIsInterfaceConnected.feed();
        }

        /// <summary>
        /// A device that answers implies a working interface, so both watchdogs are fed.
        /// </summary>
        private void raiseAnyDeviceConnectedEvent()
        {
            _watchdogIsAnyDeviceConnected.feed();
            raiseInterfaceConnectedEvent();
        }

        /// <summary>
        /// Called around bus traffic. It first lets a pending presence check run, then stops both
        /// connection watchdogs and feeds the no-idle watchdog, so Idle stays false until that
        /// watchdog again passes 5000 ms.
        /// </summary>
        public void raiseNoIdleEvent()
        {
            checkInterfaceConnection();
            _watchdogIsAnyDeviceConnected.stop();
            _watchdogIsInterfaceConnected.stop();
            _watchdogNoIdle.feed();
        }

        /// <summary>
        /// Opens a project given as the first startup argument. Does nothing when there is no
        /// running Application or no StartupEventArgs in AppRegistry.
        /// </summary>
        private void loadProject()
        {
            if (Application.Current != null)
            {
                StartupEventArgs eventArgs = AppRegistry.getValue("StartupEventArgs") as StartupEventArgs;
                if (eventArgs != null)
                {
                    if (eventArgs.Args.Length >= 1)
                    {
                        string filename = eventArgs.Args[0];
                        loadProject(filename);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a JSON project file and returns true on success. A file that does not exist or
        /// lacks the case-sensitive ".exeliqo" ending is ignored and returns false. A file that
        /// fails to parse or yields null replaces the current project with an empty one.
        /// </summary>
        public bool loadProject(string pFilename)
        {
            bool ok = false;
            if (File.Exists(pFilename) && pFilename.EndsWith(".exeliqo"))
            {
                try
                {
                    // PathSave is updated before reading, so even a failed load changes the
                    // default save directory.
                    AppRegistry.setValue("PathSave", Path.GetDirectoryName(pFilename) + "\\");
                    string json = File.ReadAllText(pFilename);

                    _ecgProject = Newtonsoft.Json.JsonConvert.DeserializeObject<EcgProject>(json);
                    _ecgProject.HasUnsavedChanges = false;
                    if (_ecgProject == null) throw new Exception();

                    raiseUpdateNavigationEvent();
                    ok = true;
                }
                catch (Exception)
                {
                    // Any failure, including a null result from deserializing, leaves an empty
                    // project rather than a partly loaded one.
                    createEmptyProject();
                }
            }
            return (ok);
        }

        /// <summary>
        /// Replaces the project with a fresh one that has a generated project code and no unsaved
        /// changes. The navigation refresh is only queued on the dispatcher.
        /// </summary>
        public void createEmptyProject()
        {
            _ecgProject = new EcgProject();
            raiseUpdateNavigationEvent();
            _ecgProject.ProjectCodeEntire = global::_velrobex.lib.utilities.Utilities.generateUniqueId();
            _ecgProject.HasUnsavedChanges = false;
        }

        /// <summary>
        /// Replaces all project settings with the database defaults for the current device and
        /// firmware. Without a firmware, the settings are left as they are.
        /// </summary>
        private void initEcgSettings()
        {
            if (_ecgProject.Firmware != null)
            {
                _ecgProject.clearSettings();
                List<EcgSetting> lDefaultEcgSettings = _dbEcgConfigurationManager.getEcgDefaultSettings(_ecgProject.EcgId, _ecgProject.Firmware.ID);
                foreach (EcgSetting s in lDefaultEcgSettings)
                {
                    _ecgProject.addSetting(s);
                }
            }
        }

        /// <summary>
        /// Needs a selected firmware, because Firmware.ID is read directly.
        /// getEcgDefaultSettingsByGroupId instead passes 0 through getFwVersionId.
        /// </summary>
        public List<EcgSetting> getEcgDefaultSettings()
        {
            return (_dbEcgConfigurationManager.getEcgDefaultSettings(_ecgProject.EcgId, _ecgProject.Firmware.ID));
        }

        public List<EcgSetting> getEcgDefaultSettingsByGroupId(uint pGroupId)
        {
            return (_dbEcgConfigurationManager.getEcgDefaultSettingsByGroupId(_ecgProject.EcgId, getFwVersionId(), pGroupId));
        }

        /// <summary>
        /// Dummy settings are filtered out. The returned list is new, but its elements are the
        /// project's own setting objects.
        /// </summary>
        public List<EcgSetting> getSettings()
        {
            return (_ecgProject.getSettings().FindAll(x => !x.isDummySetting()));
        }

        public void setSetting(EcgSetting pSetting)
        {
            _ecgProject.setSetting(pSetting);
        }

        public EcgSetting getSetting(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            return (_ecgProject.getSetting(pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength));
        }

        /// <summary>
        /// Returns the project's setting at the trigger's location, or null when the database
        /// defines no trigger for the given location.
        /// </summary>
        public EcgSetting getActivationTriggerSetting(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            EcgSetting ecgSetting = _dbEcgConfigurationManager.getActivationTriggerSetting(getEcgId(), getFwVersionId(), pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength);
            if (ecgSetting != null)
            {
                //we have to look for the current information about bits and mask
                ecgSetting = getSetting(ecgSetting.MemBnkNum, ecgSetting.DataOffset, ecgSetting.DataLen);
            }
            return (ecgSetting);
        }

        /// <summary>
        /// For each database target of the dummy setting, takes the project's setting at the same
        /// bank, offset and length, copies the target's Mask and BitPos onto it and stores it back.
        /// Null entries are skipped. Returns the updated project settings.
        /// </summary>
        public List<EcgSetting> getDummyTargetSettings(EcgSetting pDummySetting)
        {
            List<EcgSetting> res = new List<EcgSetting>();
            List<EcgSetting> dummyTargetSettings = _dbEcgConfigurationManager.getDummyTargetSettings(pDummySetting, getEcgId(), getFwVersionId());
            foreach (EcgSetting s in dummyTargetSettings)
            {
                if (s != null)
                {
                    EcgSetting targetSetting = getSetting(s.MemBnkNum, s.DataOffset, s.DataLen);
                    targetSetting.Mask = s.Mask;
                    targetSetting.BitPos = s.BitPos;
                    setSetting(targetSetting);
                    res.Add(targetSetting);
                }
            }
            return (res);
        }

        /// <summary>
        /// The key's low 24 bits are sent as three bytes, highest first: 0x123456 gives 0x12, 0x34,
        /// 0x56. Any bits above bit 23 are dropped.
        /// </summary>
        public void sendMemoryBankUnlockKey(uint pMemoryBankNumber)
        {
            uint unlockKey = _dbDeviceManager.getMemoryBankUnlockKey(pMemoryBankNumber, _ecgProject.EcgId, getFwVersionId());
            _exeliqo.sendMemoryBankUnlockKey((byte)((unlockKey >> 16) & 0xff), (byte)((unlockKey >> 8) & 0xff), (byte)(unlockKey & 0xff));
        }

        public void enableWriteMemory(byte pAddress)
        {
            _exeliqo.enableWriteMemory(pAddress);
        }

        public void writeDtr0(byte pValue)
        {
            _exeliqo.writeDtr0(pValue);
        }

        public byte queryDaliEdition(byte pAddress)
        {
            return (_exeliqo.queryVersionNumber(pAddress));
        }

        public void writeDtr1(byte pValue)
        {
            _exeliqo.writeDtr1(pValue);
        }

        /// <summary>
        /// Feeds the no-idle watchdog before writing, which keeps the update thread's presence
        /// probing off while writes go on.
        /// </summary>
        public bool writeMemoryLocation(byte pValue, DaliEdition pDaliEdition, bool pSingleEcg)
        {
            raiseNoIdleEvent();
            return (_exeliqo.writeMemoryLocation(pValue, pDaliEdition, pSingleEcg));
        }

        /// <summary>
        /// Only a successful read counts as bus activity; a null result leaves the idle timer
        /// running.
        /// </summary>
        public byte[] readMemoryLocation(byte pAddress, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            byte[] ret =  _exeliqo.readMemoryLocation(pAddress, pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength);
            if (ret != null)
            {
                raiseNoIdleEvent();
            }
            return (ret);
        }

        /// <summary>
        /// Returns null when no firmware is selected, so callers must handle that case.
        /// </summary>
        public List<EcgConfigurationGroup> getConfigurationGroups(int pParentGroupId)
        {
            List<EcgConfigurationGroup> configurationGroups = null;
            if(_ecgProject.Firmware != null)
            {
                uint ui32EcgId = _ecgProject.EcgId;
                uint ui32EcgFwVersionId = _ecgProject.Firmware.ID;
                configurationGroups = _dbEcgConfigurationManager.getConfigurationGroups(ui32EcgId, ui32EcgFwVersionId, pParentGroupId);
            }
            return (configurationGroups);
        }

        public bool ProjectHasUnsavedChanges { get { return (_ecgProject.HasUnsavedChanges); } }

        /// <summary>
        /// Stores only the file name in the project and passes its directory, with a trailing
        /// backslash, to EcgProject.save.
        /// </summary>
        public void saveProject(string pFilename)
        {
            _ecgProject.ProjectFilename = (Path.GetFileName(pFilename));
            _ecgProject.save(Path.GetDirectoryName(pFilename) + "\\");
        }

        /// <summary>
        /// Saves under the directory last stored as PathSave.
        /// </summary>
        public void saveProject()
        {
            _ecgProject.save((string)(AppRegistry.getValue("PathSave")));
        }

        /// <summary>
        /// Shows a Save As dialog preset to PathSave and the current file name. Nothing is saved if
        /// the dialog is cancelled.
        /// </summary>
        public void saveProjectDialog()
        {
            var saveFileDIalog = new Microsoft.Win32.SaveFileDialog();
            saveFileDIalog.Filter = "EXELIQO project (*.exeliqo)|*.exeliqo|All files (*.*)|*.*";
            saveFileDIalog.Title = "Save EXELIQO Project As...";
            saveFileDIalog.InitialDirectory = (string)(AppRegistry.getValue("PathSave"));
            saveFileDIalog.RestoreDirectory = true;
            saveFileDIalog.FileName = getProjectFilename();

            // Call the ShowDialog method to show the dialog box.
            bool? userClickedOK = saveFileDIalog.ShowDialog();

            // Process input if the user clicked OK.
            if (userClickedOK == true)
            {
                saveProject(saveFileDIalog.FileName);
            }
        }

        /// <summary>
        /// A project counts as created once its ProjectCode is non-empty. thUpdate and both
        /// unsaved-changes prompts depend on this.
        /// </summary>
        public bool projectCreated()
        {
            return (_ecgProject.ProjectCode != string.Empty);
        }

        /// <summary>
        /// Drops everything up to the last backslash, so C:\p\a.exeliqo gives a.exeliqo. With no
        /// backslash, LastIndexOf returns -1 and the whole string is kept.
        /// </summary>
        public string getProjectFilename()
        {
            string filename = _ecgProject.ProjectFilename;
            filename = filename.Substring(filename.LastIndexOf('\\') + 1);
            return (filename);
        }

        public bool isActivatableUiElement(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            return (_dbEcgConfigurationManager.isActivatableUiElement(getEcgId(), getFwVersionId(), pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength));
        }

        public void assignConnectionInfoHandler(ConnectionInfoCallback pCallbackFunction)
        {
            _connectionInfoHandler = pCallbackFunction;
        }

        /// <summary>
        /// Monitors are polled in the order they were added, which is also the column order of the
        /// log file.
        /// </summary>
        public void addMonitor(StackPanelMonitor pMonitor)
        {
            _monitors.Add(pMonitor);
        }

        /// <summary>
        /// Clicking an enabled or paused monitor disables it. Clicking a disabled one enables it
        /// while monitoring runs, or pauses it otherwise. The new on/off state is stored per user
        /// in the database.
        /// </summary>
        public void monitorClickEventHandler(StackPanel pStackPanel)
        {
            uint userId =  Controller._user.ID;
            StackPanelMonitor monitor = Monitors.Find(x => x.Monitor == pStackPanel);
            if (monitor.isPaused() || monitor.isEnabled())
            {
                monitor.disable();
                _dbEcgMonitorManager.updateMonitorState(monitor.ID, userId, false);
            }
            else
            {
                if (_monitoringActive)
                {
                    monitor.enable();
                }
                else
                {
                    monitor.pause();
                }
                _dbEcgMonitorManager.updateMonitorState(monitor.ID, userId, true);
            }
            monitor.update();
        }

        /// <summary>
        /// Turning monitoring on resumes every monitor. Turning it off pauses only the enabled
        /// ones, so disabled monitors stay disabled.
        /// </summary>
        public void toggleMonitoring()
        {
            _monitoringActive = !_monitoringActive;
            foreach (StackPanelMonitor monitor in _monitors)
            {
                if(_monitoringActive)
                {
                    monitor.proceed();
                }
                else if (monitor.isEnabled())
                {
                    monitor.pause();
                }
                monitor.update();
            }
        }

        public void toggleMonitorLogging()
        {
            if (_logMonitors)
            {
                stopMonitorLogging();
            }
            else
            {
                startMonitorLogging();
            }
        }

        /// <summary>
        /// Creates a timestamped CSV in PathMonitoring and writes the header row. The leading empty
        /// cell lines up with the timestamp column of the data rows; for monitors A [V] and B [mA],
        /// the header is ";A [V];B [mA]". Does nothing while logging is already on.
        /// </summary>
        private void startMonitorLogging()
        {
            if (!_logMonitors)
            {
                // File names have one-second resolution, so restarting logging within the same
                // second appends to the same file.
                string filename = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                _logMonitorsFilename = (string)AppRegistry.getValue("PathMonitoring") + "log_" + filename + ".csv";

                string toLog = string.Empty;

                foreach (EcgMonitor m in _monitors)
                {
                    toLog += ";" + m.Name + " [" + m.Unit + "]";
                }

                toLog += System.Environment.NewLine;
                File.AppendAllText(_logMonitorsFilename, toLog);

                _logMonitors = true;
            }
        }

        /// <summary>
        /// Clearing the filename also stops the monitoring thread from writing, since a row needs a
        /// non-empty filename.
        /// </summary>
        private void stopMonitorLogging()
        {
            _logMonitors = false;
            _logMonitorsFilename = string.Empty;
        }

        /// <summary>
        /// Only a header that implements IBreadcrumb receives the links. A null list, as from the
        /// firmware update view, is passed on unchanged.
        /// </summary>
        private void updateBreadcrumb(List<ButtonLink> pButtonLinks)
        {
            if ((_header != null) && (_header.Content is IBreadcrumb))
            {
                ((IBreadcrumb)_header.Content).updateBreadcrumb(pButtonLinks);
            }
        }

        /// <summary>
        /// Loads the monitor definitions for the project's device, the current user and the
        /// firmware, with firmware id 0 when none is selected.
        /// </summary>
        public List<EcgMonitor> getMonitors()
        {
            uint ui32UserId = Controller._user.ID;
            uint ui32EcgId = _ecgProject.EcgId;
            uint ui32FwVersion = getFwVersionId();

            var list = (_dbEcgMonitorManager.getMonitors(ui32EcgId, ui32UserId, ui32FwVersion));

            return list;
        }

        /// <summary>
        /// Also requires the interface to count as connected, so a lost interface means no device
        /// either.
        /// </summary>
        private bool IsAnyDeviceConnected
        {
            get { return IsInterfaceConnected && _watchdogIsAnyDeviceConnected.ElapsedMilliseconds < WATCHDOG_IS_ANY_DEVICE_CONNECTED_TIMEOUT_IN_MS; }
        }

        /// <summary>
        /// Reading this property has side effects. When it is true, it stops the no-idle watchdog
        /// and starts both connection watchdogs; when false, it stops them. Results therefore
        /// depend on the order of reads across the class.
        /// </summary>
        private bool Idle
        {
            get 
            { 
                bool b = (_watchdogNoIdle.ElapsedMilliseconds > WATCHDOG_NO_IDLE_TIMEOUT_IN_MS);
                if (b)
                {
                    _watchdogNoIdle.stop();
                    _watchdogIsAnyDeviceConnected.start();
                    _watchdogIsInterfaceConnected.start();
                }
                else
                {
                    _watchdogIsAnyDeviceConnected.stop();
                    _watchdogIsInterfaceConnected.stop();
                }
                return (b); 
            }
        }

        private bool IsInterfaceConnected
        {
            get { return (_watchdogIsInterfaceConnected.ElapsedMilliseconds < WATCHDOG_IS_INTERFACE_CONNECTED_TIMEOUT_IN_MS); }
        }

        /// <summary>
        /// Probes the bus for devices only when idle, when the interface is up and when no device
        /// currently counts as connected. A positive answer feeds both connection watchdogs.
        /// </summary>
        private void checkDeviceConnection()
        {
            if (Idle)
            {
                if (IsInterfaceConnected && !IsAnyDeviceConnected)
                {
                    System.Diagnostics.Debug.WriteLine("is device connected?");
                    if (_exeliqo.isAnyDeviceConnected())
                    {
                        System.Diagnostics.Debug.WriteLine("yes");
                        raiseAnyDeviceConnectedEvent();
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("no");
                    }
                }
            }
        }

        /// <summary>
        /// When idle, probes the interface only if it does not already count as connected, then
        /// goes on to the device check. If the interface is already up, it goes straight to the
        /// device check.
        /// </summary>
        private void checkInterfaceConnection()
        {
            if (Idle)
            {
                if (!IsInterfaceConnected)
                {
                    System.Diagnostics.Debug.WriteLine("is interface connected?");
                    if (_exeliqo.isInterfaceConnected())
                    {
                        raiseInterfaceConnectedEvent();
                        checkDeviceConnection();
                    }
                }
                else
                {
                    checkDeviceConnection();
                }
            }
        }

        /// <summary>
        /// The GTIN is read as 6 bytes from bank 0 at offset 3, through the path that feeds the
        /// no-idle watchdog.
        /// </summary>
        public byte[] readGtin(byte pAddress)
        {
            byte[] gtin = readMemoryLocation(pAddress, 0, 3, 6);
            return gtin;
        }

        /// <summary>
        /// 0 stands for "no firmware selected" and is passed to database queries unchanged.
        /// </summary>
        public uint getFwVersionId()
        {
            return (_ecgProject.Firmware != null) ? _ecgProject.Firmware.ID : 0;
        }

        public string getEcgNameByGtin(byte[] pGtin)
        {
            return (_dbDeviceManager.getDeviceNameByGtin(pGtin));
        }

        public uint getEcgId()
        {
            return (_ecgProject.EcgId);
        }

        /// <summary>
        /// The firmware version is 2 bytes from bank 0 at offset 9; thUpdate formats them as
        /// major.minor.
        /// </summary>
        public byte[] readFirmwareVersion(byte pAddress)
        {
            byte[] firmwareVersion = readMemoryLocation(pAddress, 0, 9, 2);
            return (firmwareVersion);
        }

        /// <summary>
        /// For a created project with unsaved changes, asks the user what to do. Yes saves to
        /// PathSave and continues, and No discards the changes. Cancel, or closing the box, returns
        /// false and keeps the project. On continue, the project is replaced with an empty one.
        /// </summary>
        public bool newProject()
        {
            bool ok = false;
            if (projectCreated() && _ecgProject.HasUnsavedChanges)
            {
                String sMessageBoxText = Properties.Resources.messageBox_unsaved_changes_question;
                String sCaption = Properties.Resources.messageBox_unsaved_changes_title;

                MessageBoxButton button = MessageBoxButton.YesNoCancel;
                MessageBoxImage icon = MessageBoxImage.Warning;

                MessageBoxResult result = MessageBox.Show(sMessageBoxText, sCaption, button, icon);

                if (result == MessageBoxResult.Yes)
                {
                    ok = true;
                    _ecgProject.save((string)AppRegistry.getValue("PathSave"));
                }
                else if (result == MessageBoxResult.No)
                {
                    ok = true;
                }
            }
            else
            {
                ok = true;
            }

            if (ok)
            {
                createEmptyProject();
            }

            return ok;
        }

        public void updateFirmware(byte[] pGtin, byte pProtocolId, string pPathToUpdateFile)
        {
            _exeliqo.updateFirmware(pGtin, pProtocolId, pPathToUpdateFile);
        }

        public void addressDevices()
        {
            _exeliqo.addressDevices((byte)(0x00));
        }

        public void scanDevices()
        {
            _exeliqo.scan();
        }

        public List<Ecg_t> getDevices()
        {
            return (_dbDeviceManager.getDevices());
        }

        public List<FwVersion> getFwVersions()
        {
            return (_dbDeviceManager.getEcgFwVersions(_ecgProject.EcgId));
        }

        public List<StackPanelMonitor> Monitors { get { return (_monitors); } }

        public void updateProjectCode(string pProjectCode)
        {
            _ecgProject.ProjectCodeEntire = pProjectCode;
        }

        public void updateProjectName(string pProjectName)
        {
            _ecgProject.Name = pProjectName;
        }

        /// <summary>
        /// An empty string clears the firmware selection; an unknown version string also yields
        /// null and clears it.
        /// </summary>
        public void updateEcgFirmwareVersion(string pFirmwareVersion)
        {
            FwVersion fw = null;
            if (pFirmwareVersion != string.Empty)
            {
                fw = _dbDeviceManager.getFwVersionByString(_ecgProject.EcgId, pFirmwareVersion);
            }
            updateEcgFirmwareVersion(fw);
        }

        /// <summary>
        /// A non-null version with a new id replaces the firmware and reloads the default settings,
        /// while null clears an existing firmware. Navigation is refreshed on either change, or
        /// when EcgSelected has flipped. With pUpdateView, the view is reloaded after a change.
        /// </summary>
        public void updateEcgFirmwareVersion(FwVersion pFirmwareVersion, bool pUpdateView = false)
        {
            bool changed = (pFirmwareVersion != null) && (pFirmwareVersion.ID != getFwVersionId());
            bool reset = false;
            if (changed)
            {
                // Only replacing an existing firmware, not a first selection, makes reloadView
                // show a message box.
                bool wrongFwVersion = _ecgProject.Firmware != null;
                _ecgProject.Firmware = pFirmwareVersion;
                initEcgSettings();
                
                if (pUpdateView)
                {
                    reloadView(wrongFwVersion);
                }
            }
            else if(pFirmwareVersion == null && _ecgProject.Firmware != null)
            {
                _ecgProject.Firmware = null;
                reset = true;
            }
            // EcgSelectedStateChangeEvent is evaluated first, so its cached value is updated on
            // every call, even when changed or reset is already true.
            if (EcgSelectedStateChangeEvent || reset || changed)
            {
                raiseUpdateNavigationEvent();
            }
        }

        /// <summary>
        /// True once the project holds any firmware version string, whatever the connected device
        /// reports.
        /// </summary>
        public bool FirmwareSelected
        {
            get
            {
                return (_ecgProject.FirmwareVersion != string.Empty);
            }
        }

        /// <summary>
        /// Example: a project version of "2.1" with a connected "2.1", or with nothing read, gives
        /// true; a connected "2.3" gives false.
        /// </summary>
        public bool EcgSelected
        {
            get
            {
                return (_ecgProject.FirmwareVersion != string.Empty) && ((_fwVersionOfConnectedEcg == string.Empty) || (_fwVersionOfConnectedEcg == _ecgProject.FirmwareVersion));
            }
        }

        /// <summary>
        /// True once per change of EcgSelected, because reading it overwrites the cached value; a
        /// second read in the same state returns false.
        /// </summary>
        private bool EcgSelectedStateChangeEvent
        {
            get
            {
                bool returnValue = _ecgSelectedState != EcgSelected;
                _ecgSelectedState = EcgSelected;
                return returnValue;
            }
        }

        /// <summary>
        /// Compares with the snapshot's IsAnyDeviceConnected, so it sees a change only after
        /// thUpdate has refreshed _connectionInfo.
        /// </summary>
        private bool EcgConnectedStateChangeEvent
        {
            get
            {
                bool returnValue = _ecgConnectedState != _connectionInfo.IsAnyDeviceConnected;
                _ecgConnectedState = _connectionInfo.IsAnyDeviceConnected;
                return returnValue;
            }
        }

        /// <summary>
        /// Rebuilds the navigation only while an EcgNavi is shown, so the programming,
        /// configuration and monitoring navigations are kept.
        /// </summary>
        private void updateNavigation()
        {
            if (_navi != null)
            {
                if ((_navi.Content != null) && (_navi.Content is EcgNavi))
                {
                    _connectionInfo.EcgSelected = EcgSelected;
                    _navi.Content = new EcgNavi(this, _connectionInfo);
                }
            }
        }

        /// <summary>
        /// Queued on the navigation control's dispatcher because callers include the update thread,
        /// and WPF controls may only be touched on their own thread.
        /// </summary>
        private void raiseUpdateNavigationEvent()
        {
            if (_navi!= null)
            {
                _navi.Dispatcher.BeginInvoke(new dispatcherCallback(() => updateNavigation()));
            }
        }

        public FwVersion getProjectFwVersion()
        {
            return _ecgProject.Firmware;
        }

        public void updateMaterialNumber(string pMaterialNumber)
        {
            _ecgProject.MaterialNumber = pMaterialNumber;
        }

        public void updateProjectComment(string pComment)
        {
            _ecgProject.Comment = pComment;
        }

        /// <summary>
        /// Switching to a different device id copies that device's GTIN and order number, clears
        /// the firmware and, with pUpdateView, reloads the view. The id and name are stored
        /// afterwards in every case.
        /// </summary>
        public void updateEcg(uint pEcgId, string pEcgName, bool pUpdateView = false)
        {
            bool wrongEcg = (pEcgId != _ecgProject.EcgId);
            if (wrongEcg)
            {
                Ecg_t oEcg_t = _dbDeviceManager.getEcgById(pEcgId);
                // A zero order number never triggers the message box, so the first device chosen
                // reloads without asking.
                bool wrongOrderNumber = (_ecgProject.OrderNumber != 0) && (_ecgProject.OrderNumber != oEcg_t.OrderNumber);
                _ecgProject.Gtin = new List<byte>(oEcg_t.Gtin);
                _ecgProject.OrderNumber = oEcg_t.OrderNumber;
                // Clears the firmware through the null branch of updateEcgFirmwareVersion, which
                // may also queue a navigation refresh.
                updateEcgFirmwareVersion(string.Empty);
                if (pUpdateView)
                {
                    reloadView(wrongOrderNumber);
                }
            }
            _ecgProject.EcgId = pEcgId;
            _ecgProject.EcgName = pEcgName;
            if (wrongEcg && (_ecgProject.Firmware != null))
            {
                initEcgSettings();
            }
        }

        /// <summary>
        /// Stops logging and then blocks until the monitoring thread has ended, with no time limit.
        /// The thread notices the cleared flag within one wait step or before its next monitor.
        /// </summary>
        public void stopMonitoring()
        {
            _monitoringActive = false;
            stopMonitorLogging();
            _threadMonitoringIsRunning = false;
            while ((_threadMonitoring != null) && (_threadMonitoring.IsAlive))
            {
                Thread.Sleep(1);
            }
            _threadMonitoring = null;
        }

        public EcgProject getEcgProject()
        {
            return (_ecgProject);
        }

        /// <summary>
        /// Spins until the new thread is running. The monitoring loop then waits 500 ms before its
        /// first read.
        /// </summary>
        public void startMonitoring()
        {
            _threadMonitoring = new Thread(() => thMonitoring());
            _threadMonitoringIsRunning = true;
            _threadMonitoring.IsBackground = true;
            _threadMonitoring.Start();
            while (!(_threadMonitoring.IsAlive))
            {
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Resets only a Uc_Ecg_Navi navigation; other navigation types are left alone.
        /// </summary>
        private void resetNavigation()
        {
            if (_navi != null)
            {
                if ((_navi.Content != null) && (_navi.Content is Uc_Ecg_Navi))
                {
                    ((Uc_Ecg_Navi)_navi.Content).reset();
                }
            }
        }

        public Ecg_t getEcgByOrderNumber(uint pOrderNumber)
        {
            return (_dbDeviceManager.getEcgByOrderNumber(pOrderNumber));
        }

        public FwVersion getFwVersionByString(uint pEcgId, string pFwVersion)
        {
            return (_dbDeviceManager.getFwVersionByString(pEcgId, pFwVersion));
        }

        internal List<EcgSettingOption> getEcgSettingOptions(EcgSetting pSetting)
        {
            return (_dbEcgConfigurationManager.getEcgSettingOptions(getEcgId(), getFwVersionId(), pSetting));
        }

        /// <summary>
        /// Called from the update thread, so message boxes and the save dialog run synchronously
        /// through the application dispatcher, while the view load is only queued. When
        /// pShowMessageBox is set, production mode informs the user and replaces the project with
        /// an empty one, and other modes offer to save first. Then the programming view
        /// (production) or the last loaded view is queued on _main's dispatcher.
        /// </summary>
        private void reloadView(bool pShowMessageBox)
        {
            UserLevel eUserLevel = RegistryManager.getUserLevel();
            if (pShowMessageBox)
            {
                if(eUserLevel == UserLevel.PRODUCTION)
                {
                    String messageBoxText = Resources.messageBox_wrong_ecg_type_production_mode;
                    String caption = Resources.messageBox_reloadViewTitle;

                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage icon = MessageBoxImage.Information;

                    // Dispatcher.Invoke blocks this thread until the box is closed.
                    MessageBoxResult result = Application.Current.Dispatcher.Invoke<MessageBoxResult>(
                        new Func<MessageBoxResult>(() => MessageBox.Show(messageBoxText, caption, button, icon)));
                    createEmptyProject();
                }
                else
                {
                    String messageBoxText = Resources.messageBox_reloadViewMessage;
                    String caption = Resources.messageBox_reloadViewTitle;

                    MessageBoxButton button = MessageBoxButton.YesNo;
                    MessageBoxImage icon = MessageBoxImage.Information;

                    MessageBoxResult result = Application.Current.Dispatcher.Invoke<MessageBoxResult>(
                        new Func<MessageBoxResult>(() => MessageBox.Show(messageBoxText, caption, button, icon)));

                    if (result == MessageBoxResult.Yes)
                    {
                        // A project that was never saved goes through the Save As dialog;
                        // otherwise it is saved to PathSave.
                        if (!(getEcgProject().SavedOnce))
                        {
                            // The save dialog, like the message box, is shown on the UI thread.
                            Application.Current.Dispatcher.Invoke(new Action(saveProjectDialog));
                        }
                        else
                        {
                            saveProject();
                        }
                    }
                }
            }
            if (_main != null)
            {
                if(eUserLevel == UserLevel.PRODUCTION)
                {
                    // BeginInvoke only queues the reload, so it runs after this method and any
                    // save have returned.
                    _main.Dispatcher.BeginInvoke(new dispatcherCallback(() => loadView(View.VIEW_ECG_PROGRAMMING)));
                }
                else
                {
                _main.Dispatcher.BeginInvoke(new dispatcherCallback(() => loadView(_viewLoaded)));
                }
            }
        }

        /// <summary>
        /// Builds the content and navigation for the requested view, destructs the old main
        /// content, initializes the new one, updates the breadcrumb and swaps the controls. Returns
        /// false only when a new project was refused at the unsaved-changes prompt. An unknown view
        /// yields an empty UserControl and the default EcgNavi.
        /// </summary>
        public override bool loadView(View pSymbol, List<Parameter> pParameter = null)
        {
            UserControl content = new UserControl();
            UserControl navi = new EcgNavi(this, _connectionInfo);
            List<ButtonLink> buttonLinks = new List<ButtonLink>();
            bool gotoTop = false;
            // Recorded before branching, so reloadView can load this view again later.
            _viewLoaded = pSymbol;

            if (View.VIEW_ECG_ENTRYPAGE == pSymbol)
            {
                resetNavigation();
                if (!projectCreated())
                {
                    createEmptyProject();
                }
                content = new Uc_Ecg_New(this);
            }
            else if (View.VIEW_ECG_NEW_PROJECT == pSymbol)
            {
                // Cancel at the prompt returns before any control changes.
                bool ok = newProject();
                if (!ok) return false;
                // Stored as the entry page, so a later reload does not ask for a new project
                // again.
                _viewLoaded = View.VIEW_ECG_ENTRYPAGE;
                content = new Uc_Ecg_New(this);
            }
            else if (View.VIEW_ECG_PROGRAMMING_SINGLE == pSymbol)
            {
                navi = new Uc_Ecg_Navi_Programming(this);
                content = new Uc_Ecg_ProgrammingSingle(this);
                buttonLinks.Add(new ButtonLink(new ButtonProgramming()));
            }
            else if (View.VIEW_ECG_PROGRAMMING_FACTORY == pSymbol)
            {
                navi = new Uc_Ecg_Navi_Programming(this);
                content = new Uc_Ecg_ProgrammingFactory(this);
                buttonLinks.Add(new ButtonLink(new ButtonProgramming()));
            }
            else if (View.VIEW_ECG_PROGRAMMING_INSTALLATION == pSymbol)
            {
                navi = new Uc_Ecg_Navi_Programming(this);
                content = new Uc_Ecg_ProgrammingInstallation(this);
                buttonLinks.Add(new ButtonLink(new ButtonProgramming()));
            }
            else if (View.VIEW_ECG_PROGRAMMING == pSymbol)
            {
                navi = new Uc_Ecg_Navi_Programming(this);
                // Without a selected device id, the content stays an empty UserControl.
                if (_ecgProject.EcgId != 0)
                {
                    content = new ProjectOverview(this);
                    if (content is ProjectOverview)
                    {
                        ((ProjectOverview)content).print();
                    }
                }
                buttonLinks.Add(new ButtonLink(new ButtonProgramming()));
            }
            else if (View.VIEW_ECG_CFG == pSymbol)
            {
                // Uses group 0 when no cfgGroupId parameter was given.
                uint cfgGroupId = 0;
                var result = ParameterManager.getParameterValue(pParameter, "cfgGroupId");
                if (result != null)
                {
                    cfgGroupId = (uint)result;
                }

                // A group with children gets its own navigation and forces a navigation swap
                // through gotoTop; a leaf group shows its parent's navigation.
                if (_dbEcgConfigurationManager.groupHasChildren(cfgGroupId))
                {
                    navi = new Uc_Ecg_Navi_Configuration(this, cfgGroupId);
                    gotoTop = true;
                }
                else
                {
                    uint parentId = _dbEcgConfigurationManager.getParentId(cfgGroupId);
                    navi = new Uc_Ecg_Navi_Configuration(this, parentId);

                }

                content = new GrpCfgView(this, cfgGroupId);

                EcgConfigurationGroup tmp = _dbEcgConfigurationManager.getConfigurationGroupById(cfgGroupId, getEcgId(), getFwVersionId());
                List<ButtonLink> tmpButtonLinks = new List<ButtonLink>();
                // Walks up from the group, adding a button for each group that has children, and
                // stops at a group with ParentId 0 and no children, or at no group. Example: leaf
                // 7 under 3 (which has children) under 1 (ParentId 0, no children) adds one
                // button, for 3.
                while (tmp != null && (tmp.ParentId != 0 || _dbEcgConfigurationManager.groupHasChildren(tmp.ID)))
                {
                    if (_dbEcgConfigurationManager.groupHasChildren(tmp.ID))
                    {
                        ExeliqoButtonFactory bFactory = new ExeliqoButtonFactory();
                        tmpButtonLinks.Add(new ButtonLink(bFactory.produceButton(tmp.ResourceSymbol)));
                    }
                    tmp = _dbEcgConfigurationManager.getConfigurationGroupById(tmp.ParentId, getEcgId(), getFwVersionId());
                }
                // The parameterization button is added last and ends up first after Reverse, so
                // the example above reads parameterization, 3.
                tmpButtonLinks.Add(new ButtonLink(new ButtonParameterization(), pSymbol));
                tmpButtonLinks.Reverse();
                buttonLinks = new List<ButtonLink>(tmpButtonLinks);
            }
            else if (View.VIEW_ECG_MONITORING == pSymbol)
            {
                content = new Uc_Ecg_Monitoring(this);
                navi = new Uc_Ecg_Navi_Monitoring(this);
                buttonLinks.Add(new ButtonLink(new ButtonMonitoring()));
            }
            else if (View.VIEW_ECG_FW_UPDATE == pSymbol)
            {
                content = new Uc_Ecg_FirmwareUpdate(this);
                buttonLinks = null;
            }

            _connectionInfo.CurrentView = pSymbol;

            // The old content is destructed before the new one is initialized and shown.
            if ((_main != null) && (_main.Content is IDestructable))
            {
                ((IDestructable)_main.Content).destruct();
            }

            if (content is IInitializable)
            {
                ((IInitializable)(content)).initialize();
            }
            updateBreadcrumb(buttonLinks);

            if (_main != null)
            {
                _main.Content = content;
            }

            if (_navi != null)
            {
                // Navigation is replaced only when its type changes or gotoTop is set, and only if
                // some navigation is already shown. Moving within the same area keeps the existing
                // navigation control and its state.
                if ((_navi.Content != null) && (navi != null) && ((navi.GetType() != _navi.Content.GetType()) || gotoTop))
                {
                    _navi.Content = navi;
                }
            }
            return (true);
        }

        public void clearNavi()
        {
            if (_navi != null)
            {
                if (_navi.Content != null)
                {
                    _navi.Content = new UserControl();
                }
            }
        }

        /// <summary>
        /// Offers to save unsaved changes, then shows an Open dialog. A ".exeliqo" file is loaded,
        /// the entry page is shown outside production mode, and the method returns true. Any other
        /// file is handed to the shell, and its errors are ignored. Cancel at either step returns
        /// false.
        /// </summary>
        public bool openEventHandler()
        {
            bool returnValue = false;
            bool ok = false;
            if (projectCreated() && getEcgProject().HasUnsavedChanges)
            {
                String sMessageBoxText = Resources.messageBox_unsaved_changes_question;
                String sCaption = Resources.messageBox_unsaved_changes_title;

                MessageBoxButton button = MessageBoxButton.YesNoCancel;
                MessageBoxImage icon = MessageBoxImage.Warning;

                MessageBoxResult result = MessageBox.Show(sMessageBoxText, sCaption, button, icon);

                if (result == MessageBoxResult.Yes)
                {
                    ok = true;
                    getEcgProject().save((string)(AppRegistry.getValue("PathSave")));
                }
                else if (result == MessageBoxResult.No)
                {
                    ok = true;
                }
            }
            else
            {
                ok = true;
            }

            if (ok)
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "EXELIQO project (*.exeliqo)|*.exeliqo|All files (*.*)|*.*";
                openFileDialog.InitialDirectory = (string)(AppRegistry.getValue("PathSave"));
                openFileDialog.RestoreDirectory = true;
                bool? userClickedOK = openFileDialog.ShowDialog();
                if (userClickedOK == true)
                {
                    // The check is case-sensitive, so other endings, including ".EXELIQO", go to
                    // the shell.
                    if (openFileDialog.FileName.EndsWith(".exeliqo"))
                    {
                        loadProject(openFileDialog.FileName);
                        returnValue = true;
                        UserLevel eUserLevel = RegistryManager.getUserLevel();
                        if(eUserLevel == UserLevel.PRODUCTION)
                        {
                            //do nothing
                        }
                        else
                        {
                        loadView(View.VIEW_ECG_ENTRYPAGE);
                        }
                    }
                    else
                    {
                        try
                        {
                            System.Diagnostics.Process p = new System.Diagnostics.Process();
                            p.StartInfo.FileName = openFileDialog.FileName;
                            p.StartInfo.UseShellExecute = true;
                            p.Start();
                            p.WaitForInputIdle();
                        }
                        catch (Exception) { }
                    }
                    // Runs in both branches, so opening any file changes the default save
                    // directory.
                    AppRegistry.setValue("PathSave", Path.GetDirectoryName(openFileDialog.FileName) + "\\");
                }
            }
            return (returnValue);
        }

        /// <summary>
        /// Only content that implements IDestructable is destructed.
        /// </summary>
        private void destructView(ContentControl pView)
        {
            if ((pView.Content != null) && (pView.Content is IDestructable))
            {
                ((IDestructable)pView.Content).destruct();
            }
        }


        /// <summary>
        /// Stops the update loop and stops monitoring, waiting for that thread with no limit. Waits
        /// for the update thread are bounded at about 1250 ms in total. The communicator is then
        /// detached and every region's content is destructed.
        /// </summary>
        public void destruct()
        {
            _threadIsRunning = false;

            stopMonitoring();

            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            // Polls for up to 1000 ms before the final Join.
            while ((sw.ElapsedMilliseconds < 1000) && (_threadUpdate != null) && (_threadUpdate.IsAlive))
            {
                Thread.Sleep(1);
            }
            sw.Stop();

            if ((_threadUpdate != null) && (_threadUpdate.IsAlive))
            {
                _threadUpdate.Join(250);
            }

            //uninitalize
            _exeliqo.setCommunicator(CommunicatorType.NONE, null);

            //destruct content if additional layer is implemented
            destructView(_header);
            destructView(_footer);
            destructView(_main);
            destructView(_navi);
            destructView(_info);
        }
    }
}
