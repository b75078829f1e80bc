/*
 * Reads and writes the SLM configuration under HKLM through the static SLMRegistryInformation, and
 * runs license initialization. LoadSLMRegistryInformation resets the shared info with
 * ClearAllSettings, then fills it from the configuration values, the numbered server list with its
 * comma-separated groups, and the per-server bucket lists. ClearAllSettings creates the
 * collections when they are null, so it must have run, directly or through the load, before code
 * clears, fills or enumerates them. WriteSLMRegistryInformation writes the same state into both
 * the 32-bit and 64-bit registry views and can then start the background worker. The worker runs
 * the SLMLicenseInit tool and reports its output and result through the App view model, using the
 * UI dispatcher. LaunchLicenseInitEx and WasLicenseInited keep an XML record of license and bucket
 * pairs, so pairs already marked Success are not initialized again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using BelneLia.SLM.SLMCommute.Log;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

namespace SLMConfiguration.Model
{
    /// <summary>
    /// The configuration values live in the static SLMRegistryInformation, which every instance
    /// shares. Each instance holds only its own InitRunAtLeastOnce flag and its own background
    /// worker.
    /// </summary>
    public class SLMRegistry
    {
        // Public Data

        // SLM registry information
        public static SLMRegistryInfo SLMRegistryInformation;
        /// <summary>
        /// Set only after SLMLicenseInit exits with code 1. Once it is true, later worker runs no
        /// longer pass the no-net arguments to the tool.
        /// </summary>
        public bool InitRunAtLeastOnce { get; set; }
        /// <summary>
        /// Its handlers are attached in the constructor. WriteSLMRegistryInformation starts it only
        /// when skipInit is true and it is not already busy.
        /// </summary>
        public BackgroundWorker InitLicensesbw = new BackgroundWorker();

        // Registry keys
        private const string SLMHYPCONFIGURATIONPATH = "SOFTWARE\\BELNELIA\\SLM\\Configuration";
        /// <summary>
        /// Each value under this subkey has a number as its name, starting at 1, and holds a
        /// comma-separated server group whose first entry is the server key.
        /// </summary>
        private const string SLMHYPCONFIGURATIONSERVERSPATH = "SOFTWARE\\\\Belnelia\\\\SLM\\\\Configuration\\\\Servers";
        /// <summary>
        /// Each value name here is a server key, and its data is that server's buckets as one
        /// comma-separated string.
        /// </summary>
        private const string SLMHYPCONFIGURATIONBUCKETSPATH = "SOFTWARE\\\\Belnelia\\\\SLM\\\\Configuration\\\\Buckets";
        /// <summary>
        /// Stored as the inverse of dwConnectedToNetwork: 0 in the registry means connected, and
        /// any other number means not connected.
        /// </summary>
        private const string REGKEY_NONET = "no-net"; // says whether network or not
        private const string REGKEY_LICENSEMODE = "LicenseMode"; 
        private const string REGKEY_UNIFIEDEMULATION = "UnifiedEmulation";
        private const string REGKEY_UNIFIEDCOMPATIBILITY = "UnifiedCompatibility";
        private const string REGKEY_LOCKTYPE = "LockType";
        private const string REGKEY_LOCKMASK = "Lockmask";
        private const string REGKEY_SALT = "Salt";
        private const string REGKEY_ENABLEPROJECTTRACKING = "EnableProjectTracking";
        private const string REGKEY_JOBNAME = "JobName";
        private const string REGKEY_DEPARTMENTNAME = "DepartmentName";
        private const string REGKEY_LOCATIONNAME = "LocationName";
        private const string REGKEY_SUPPRESSBROADCASTS = "SuppressBroadcasts";
        private const string REGKEY_BROADCASTINTERVAL = "BroadcastInterval";
        private const string REGKEY_SUPRESSTIMEZONE = "SuppressTimeZone";
        private const string REGKEY_SUPRESSIP = "SuppressIP";
        private const string REGKEY_RANDOMSERVER = "RandomServer";
        private const string REGKEY_IGNORELOCAL = "IgnoreLocal";
        private const string REGKEY_ALLOWREMOTESESSION = "AllowRemoteSession";
        private const string REGKEY_USE_AEA_LICENSES = "USE_AEA_LICENSES";
        private const string REGKEY_USE_AET_LICENSES = "USE_AET_LICENSES";
        private const string REGKEY_USE_SLM_LICENSES = "USE_SLM_LICENSES";
        private const string REGKEY_SEARCH_ALL_BUCKETS = "SearchAllBuckets";
        private const string REGKEY_USAGELOGINTERVAL = "UsageLogInterval";
        /// <summary>
        /// Written as a string value, unlike the DWord flags around it.
        /// </summary>
        private const string REGKEY_EXPIRATION_REMIND_DAYS = "SLMREMINDERDAYS";
        /// <summary>
        /// ClearAllSettings applies this default, and it stays in place when the registry has no
        /// reminder value.
        /// </summary>
        private const string g_defaultreminderdays = "60";

        private const string SLMEVENTLOGAPPPATH = "SYSTEM\\\\CurrentControlSet\\\\Services\\\\EventLog\\\\Application\\\\SLM";
        private const string REGKEY_EventMessageFile = "EventMessageFile";
        private const string REGKEY_TypesSupported = "TypesSupported";

        /// <summary>
        /// Read as text and compared with "1". When the value is missing, the load treats it as
        /// true.
        /// </summary>
        private const string REGKEY_RESOLVESERVERNAME = "ResolveServerName";
        /// <summary>
        /// Wires the three worker handlers once per instance. A second instance gets its own worker
        /// but still shares the static registry data.
        /// </summary>
        public SLMRegistry()
        {
            InitLicensesbw.DoWork += (InitLicensesbw_DoWork);
            InitLicensesbw.ProgressChanged += (InitLicensesbw_ProgressChanged);
            InitLicensesbw.RunWorkerCompleted += (InitLicensesbw_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs after every worker run, whether it succeeded or failed. It clears AnyServersAdded,
        /// so a later run only avoids the no-net arguments if InitRunAtLeastOnce was set or new
        /// servers are added again.
        /// </summary>
        public void InitLicensesbw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Invoke blocks until the UI thread runs the action, so the cursor and the flag are
            // reset before this handler returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (Application.Current as App).VM.AnyServersAdded = false;
                // Undoes the wait cursor that DoWork set on the UI thread.
                Mouse.OverrideCursor = null;
            }));
        }

        public void InitLicensesbw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs on a worker thread. It builds the tool path, deletes the old data file, shows the
        /// busy state, runs SLMLicenseInit without a window, streams its output to OutputHandler
        /// and waits for it to exit. Exit code 1 counts as success and any other code as failure.
        /// Any exception blanks both status messages and shows the exception in a message box.
        /// </summary>
        private void InitLicensesbw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string initToolPath = System.IO.Path.Combine(GetSLMInitDir(), "SLMLicenseInit.exe");
                string cmdargs = "";

                // Example: on the first run with no servers added, the arguments are "/s no-net".
                // After a successful run, or while AnyServersAdded is true, the tool runs with no
                // arguments.
                if (!InitRunAtLeastOnce && !(Application.Current as App).VM.AnyServersAdded)
                {
                    cmdargs = "/s no-net";
                }

                // Deleting the data file first means any licenses.xml present after the run was
                // not left over from an earlier run.
                string filepath = GetSLMDataFile();

                if (System.IO.File.Exists(filepath))
                {
                    System.IO.File.Delete(filepath);
                }

                // Set the cursor to the hourglass and show loading bar
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    (Application.Current as App).VM.LoadingBarVisibility = "Visible";
                }));

                Process myProcess = new Process();
                myProcess.StartInfo.FileName = initToolPath;
                myProcess.StartInfo.Arguments = cmdargs;
                // Redirecting standard output and error needs UseShellExecute to be false.
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;

                // Both streams feed the same handler, so error lines mix with output lines in one
                // collected list, in arrival order.
                myProcess.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
                myProcess.ErrorDataReceived += new DataReceivedEventHandler(OutputHandler);

                (Application.Current as App).VM.InitLicensesOutputStatusMsg = "Initializing licenses please wait...";
                (Application.Current as App).VM.ApplyChangesMessage = "Initializing licenses please wait";

                myProcess.Start();
                // The asynchronous reads can only begin after Start. WaitForExit with no timeout
                // also waits for the redirected streams to finish, so every output line has
                // reached OutputHandler when it returns.
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();
                myProcess.WaitForExit();

                // Did the process complete?
                if (myProcess.ExitCode == 1)
                {
                    (Application.Current as App).VM.InitLicensesOutputStatusMsg = "Licenses initialization completed.";
                    (Application.Current as App).VM.ApplyChangesMessage = "Licenses initialization completed.";
                    
                    (Application.Current as App).VM.LoadingBarVisibility = "Collapsed";
                    (Application.Current as App).VM.InitLicenseDetailsWindowVis = "Visible";

                    // Set only on success, so after a failed run the next run still decides the
                    // no-net arguments from AnyServersAdded.
                    InitRunAtLeastOnce = true;
                }
                else
                {
                    (Application.Current as App).VM.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                    (Application.Current as App).VM.InitLicensesOutputStatusMsg = "Failed to initialize licenses.";
                    (Application.Current as App).VM.ApplyChangesMessage = "Failed to initialize licenses. Click 'Show Details' for more details.";
                    (Application.Current as App).VM.LoadingBarVisibility = "Collapsed";
                    (Application.Current as App).VM.InitLicenseDetailsWindowVis = "Visible";
                }
                // Reached only when no exception was thrown. In both branches the details window
                // is made visible, so the collected output can be viewed.
                myProcess.Dispose();

            }
            catch (Exception exc)
            {
                (Application.Current as App).VM.InitLicensesOutputStatusMsg = "";
                (Application.Current as App).VM.ApplyChangesMessage = "";
                // The user sees the full exception text, stack trace included.
                System.Windows.Forms.MessageBox.Show(exc.ToString(), "SLM Configuration", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Resets the shared info to defaults: connected to the network, SLM licenses on, reminder
        /// days from g_defaultreminderdays, and other flags zero or empty. Lists and dictionaries
        /// are cleared in place, so references held elsewhere stay valid; they are created only
        /// when null. dwUsageLogInterval and resolveServerName are not touched here, so they keep
        /// their earlier values until the load sets them.
        /// </summary>
        public void ClearAllSettings()
        {
            SLMRegistryInformation.dwConnectedToNetwork = 1;
            if (SLMRegistryInformation.Servers != null)
            {
                SLMRegistryInformation.Servers.Clear();
            }
            else
            {
                SLMRegistryInformation.Servers = new List<string>();
            }

            if (SLMRegistryInformation.ServerBuckets != null)
            {
                SLMRegistryInformation.ServerBuckets.Clear();
            }
            else
            {
                SLMRegistryInformation.ServerBuckets = new Dictionary<string, List<string>>();
            }

            SLMRegistryInformation.ltLicenseType = LICENSING_TYPE.LT_UNDEFINED;
            SLMRegistryInformation.dwUnifiedEmulation = 0;
            SLMRegistryInformation.dwUnifiedCompatibility = 0;
            SLMRegistryInformation.strLockType = "";
            SLMRegistryInformation.dwLockMask = 0;
            SLMRegistryInformation.dwLockCriteria = 0;

            SLMRegistryInformation.dwProjectTracking = 0;
            SLMRegistryInformation.strJobName = "";
            SLMRegistryInformation.strDepartmentName = "";
            SLMRegistryInformation.strLocationName = "";

            SLMRegistryInformation.dwBroadcastServer = 0;
            SLMRegistryInformation.dwBroadcastInterval = 0;

            SLMRegistryInformation.dwLogTimeZoneInformation = 0;
            SLMRegistryInformation.dwLogIPAddresses = 0;

            SLMRegistryInformation.dwRandomServer = 0;
            SLMRegistryInformation.dwIgnoreLocalKey = 0;
            SLMRegistryInformation.dwAllowRemoteSession = 0;

            SLMRegistryInformation.bConfigureAdvanceSettings = false;
            SLMRegistryInformation.bUseLicensingTypeSettingsPresent = false;
            SLMRegistryInformation.dwUseAEALicense = 0;
            SLMRegistryInformation.dwUseAETLicense = 0;
            // Of the three license-type flags, only the SLM one defaults to 1.
            SLMRegistryInformation.dwUseSLMLicense = 1;
            SLMRegistryInformation.dwSearchALLBuckets = 0;


            if (SLMRegistryInformation.RedunServers != null)
            {
                SLMRegistryInformation.RedunServers.Clear();
            }
            else
            {
                SLMRegistryInformation.RedunServers = new Dictionary<string, List<string>>();
            }

            if (SLMRegistryInformation.ServerStatus != null)
            {
                SLMRegistryInformation.ServerStatus.Clear();
            }
            else
            {
                SLMRegistryInformation.ServerStatus = new Dictionary<string, SERVERSTATUS>();
            }

            // The load replaces this only when the registry holds a reminder value.
            SLMRegistryInformation.strExpirationRemindDays = g_defaultreminderdays;
            SLMRegistryInformation.bInitStandaloneLicenses = false;

            if (SLMRegistryInformation.AllBuckets != null)
            {
                SLMRegistryInformation.AllBuckets.Clear();
            }
            else
            {
                SLMRegistryInformation.AllBuckets = new List<string>();
            }
        }

        /// <summary>
        /// Resets to defaults first, so any value missing from the registry keeps its default.
        /// Reads through Registry.LocalMachine, whose 32-bit or 64-bit view follows the bitness of
        /// the process. The write, by contrast, names both views. Any exception ends the load at
        /// that point and is only traced, so fields not yet read keep their defaults.
        /// </summary>
        public void LoadSLMRegistryInformation()
        {
            ClearAllSettings();

            try
            {
                using (RegistryKey rkLocalMachine = Registry.LocalMachine)
                {
                    RegistryKey rkTemp = rkLocalMachine.OpenSubKey(SLMHYPCONFIGURATIONPATH, false);

                    if (rkTemp != null)
                    {
                        Object RegVal = rkTemp.GetValue(REGKEY_NONET);
                        if (RegVal != null)
                        {
                            // uint.Parse throws on text that is not a non-negative number. The
                            // catch at the end then stops the whole load, including servers and
                            // buckets.
                            uint uintvalue = uint.Parse(RegVal.ToString());
                            if (uintvalue == 0)
                            {
                                // Example: no-net = 0 gives dwConnectedToNetwork = 1, while no-net
                                // = 1 or any other non-zero number gives 0.
                                SLMRegistryInformation.dwConnectedToNetwork = 1;
                            }
                            else
                            {
                                SLMRegistryInformation.dwConnectedToNetwork = 0;
                            }
                        }

                        RegVal = rkTemp.GetValue(REGKEY_SUPPRESSBROADCASTS, null);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwBroadcastServer = uint.Parse(RegVal.ToString());
                        }
                        else
                        {
                            SLMRegistryInformation.dwBroadcastServer = 0;
                        }

                        // suppress report time zone information
                        RegVal = rkTemp.GetValue(REGKEY_SUPRESSTIMEZONE);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwLogTimeZoneInformation = uint.Parse(RegVal.ToString());
                        }

                        // suppress report ip
                        RegVal = rkTemp.GetValue(REGKEY_SUPRESSIP);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwLogIPAddresses = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_USE_AET_LICENSES);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwUseAETLicense = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_USE_AEA_LICENSES);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwUseAEALicense = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_USE_SLM_LICENSES);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwUseSLMLicense = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_SEARCH_ALL_BUCKETS);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwSearchALLBuckets = uint.Parse(RegVal.ToString());
                        }

                        // ignore local keys
                        RegVal = rkTemp.GetValue(REGKEY_IGNORELOCAL);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwIgnoreLocalKey = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_ALLOWREMOTESESSION);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwAllowRemoteSession = uint.Parse(RegVal.ToString());
                        }

                        RegVal = rkTemp.GetValue(REGKEY_ENABLEPROJECTTRACKING);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwProjectTracking = uint.Parse(RegVal.ToString());
                        }


                        RegVal = rkTemp.GetValue(REGKEY_BROADCASTINTERVAL);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwBroadcastInterval = uint.Parse(RegVal.ToString());
                        }

                        // usage log interval
                        RegVal = rkTemp.GetValue(REGKEY_USAGELOGINTERVAL);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.dwUsageLogInterval = uint.Parse(RegVal.ToString());
                        }
                        // DepartmentName
                        RegVal = rkTemp.GetValue(REGKEY_DEPARTMENTNAME);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.strDepartmentName = RegVal.ToString();
                        }

                        // JobName
                        RegVal = rkTemp.GetValue(REGKEY_JOBNAME);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.strJobName = RegVal.ToString();
                        }

                        // LocationName
                        RegVal = rkTemp.GetValue(REGKEY_LOCATIONNAME);
                        if (RegVal != null)
                        {
                            SLMRegistryInformation.strLocationName = RegVal.ToString();
                        }

                        // expiration remind days
                        RegVal = rkTemp.GetValue(REGKEY_EXPIRATION_REMIND_DAYS);
                        if (RegVal != null)
                        {
                            // Kept as text with no numeric check, and written back later as a
                            // string.
                            SLMRegistryInformation.strExpirationRemindDays = RegVal.ToString();
                        }

                        // REGKEY_RESOLVESERVERNAME
                        RegVal = rkTemp.GetValue(REGKEY_RESOLVESERVERNAME);
                        if (RegVal != null)
                        {
                            // Only the exact text "1" gives true. A DWord 0, or any other text,
                            // gives false.
                            if (RegVal.ToString() == "1")
                            {
                                SLMRegistryInformation.resolveServerName = true;
                            }
                            else
                            {
                                SLMRegistryInformation.resolveServerName = false;
                            }
                        }
                        else
                        {
                            // A missing value turns name resolution on, unlike the other flags,
                            // which stay at 0.
                            SLMRegistryInformation.resolveServerName = true;
                        }

                        rkTemp.Close();
                    }

                    SLMRegistryInformation.Servers.Clear();
                    SLMRegistryInformation.RedunServers.Clear();

                    // Opened even when the configuration key above was missing, so servers can
                    // load without it.
                    rkTemp = rkLocalMachine.OpenSubKey(SLMHYPCONFIGURATIONSERVERSPATH, false);

                    if (rkTemp != null)
                    {
                        string[] Keys = rkTemp.GetValueNames();
                        // Servers follows the number order of the value names.
                        Keys = InNumberOrder(Keys);

                        foreach (string myKey in Keys)
                        {
                            // Skips the unnamed default value of the key.
                            if (myKey.Length > 0)
                            {
                                //  This is a redundant server, so parse and add each item to the
                                //  redun server dictionary.
                                List<string> li = rkTemp.GetValue(myKey).ToString().Split(',').ToList();

                                //  Take the first server in the list as the server key.  This one
                                //  will be unique since otherwise, it would overwrite the previous server.
                                string theserver = li.FirstOrDefault();
                                // Example: value "1" = "srvA,srvB" gives Servers [srvA] and
                                // RedunServers[srvA] = [srvA, srvB]. An empty value gives one
                                // empty-string server.
                                SLMRegistryInformation.Servers.Add(theserver);

                                // Add the servers to the redundancy list
                                List<String> serverList = new List<string>();
                                foreach (string server in li)
                                {
                                    serverList.Add(server);
                                }
                                // Dictionary.Add throws when two values start with the same
                                // server. The outer catch then ends the load before the buckets
                                // are read.
                                SLMRegistryInformation.RedunServers.Add(theserver, serverList);
                            }
                        }
                        rkTemp.Close();
                    }


                    // Buckets are read last, through the same LocalMachine key, so an exception
                    // earlier in the load skips them.
                    LoadServerBucketsFromRegistry(rkLocalMachine);
                }
            }
            catch (Exception exc)
            {
                // For now, just tell me what happened.
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + exc.Message, "ERROR");
            }
        }

        /// <summary>
        /// The Servers key's value names are numbers, so shorter names sort first: "1", "2" and
        /// "10" come in that order.
        /// </summary>
        internal static string[] InNumberOrder(string[] valueNames)
        {
            // Names of equal length are ordered by invariant culture, so digit names of one length
            // run in numeric order. Example: "12", "9", "100" become "9", "12", "100".
            return valueNames.OrderBy(k => k.Length).ThenBy(k => k, StringComparer.InvariantCulture).ToArray();
        }

        /// <summary>
        /// Rebuilds ServerBuckets from the Buckets subkey and adds one entry per named value. Split
        /// always returns at least one item, so an empty value gives a list holding one empty
        /// string. Nothing is added when the subkey is missing.
        /// </summary>
        public void LoadServerBucketsFromRegistry(RegistryKey key)
        {
            SLMRegistryInformation.ServerBuckets.Clear();

            RegistryKey rkTemp = key.OpenSubKey(SLMHYPCONFIGURATIONBUCKETSPATH, false);
            if (rkTemp != null)
            {
                foreach (string Key in rkTemp.GetValueNames())
                {
                    if (Key.Length > 0)
                    {
                        List<string> li = rkTemp.GetValue(Key).ToString().Split(',').ToList();
                        if (li.Any())
                        {
                            // Value names in one registry key are unique, so Add does not meet a
                            // duplicate name here.
                            SLMRegistryInformation.ServerBuckets.Add(Key, li);
                        }
                    }
                }
                rkTemp.Close();
            }
        }

        /// <summary>
        /// Returns the shared dictionary itself. Changes the caller makes are what
        /// WriteSLMRegistryInCrossAccess later writes to the Buckets subkey.
        /// </summary>
        public Dictionary<string, List<string>> ServerBucketsFromRegistry()
        {
            return SLMRegistryInformation.ServerBuckets;
        }


        /// <summary>
        /// Writes the 32-bit view first, then the 64-bit view, and returns false at the first
        /// failure. If only the 64-bit write fails, the 32-bit view has already been updated. When
        /// skipInit is true and the worker is idle, starts license initialization after both
        /// writes. A call while the worker is busy starts nothing.
        /// </summary>
        public bool WriteSLMRegistryInformation(bool skipInit=false)
        {
            try
            {
                bool returnValue = true;
                // hard-code to change the behavior of accessing
                // Registry64Bit and Registry32Bit 
                if (!WriteSLMRegistryInCrossAccess(RegistryView.Registry32))
                {
                    return false;
                }
                if (!WriteSLMRegistryInCrossAccess(RegistryView.Registry64))
                {
                    return false;
                }
                if (skipInit)
                {
                    // Write to the registry first before initializing licenses in the background
                    if (!InitLicensesbw.IsBusy)
                    {
                        // Returns at once. The result arrives later through the view model and the
                        // completion handler.
                        InitLicensesbw.RunWorkerAsync();
                    }
                }
                return returnValue;
            }
            catch (Exception exc)
            {
                // For now, just tell me what happened.
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + exc.Message, "ERROR");
                (Application.Current as App).VM.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                (Application.Current as App).VM.ApplyChangesMessage = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Opens HKLM in the given view and creates the configuration key when it is missing. It
        /// writes every setting, then deletes and recreates the Servers and Buckets subkeys, so
        /// entries dropped from the lists are gone from the registry too. An exception is traced,
        /// shown through the view model, and reported as false.
        /// </summary>
        public bool WriteSLMRegistryInCrossAccess(RegistryView regview)
        {
            try
            {
                bool returnValue = true;
                RegistryKey rkRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regview);
                RegistryKey rkKey = null;

                rkKey = rkRegistry.OpenSubKey(SLMHYPCONFIGURATIONPATH, true);
                if (rkKey == null)
                {
                    rkKey = rkRegistry.CreateSubKey(SLMHYPCONFIGURATIONPATH);
                }
                // Turning the network off clears dwIgnoreLocalKey in the shared info as well as in
                // the written value, so callers see 0 after the call.
                if (SLMRegistryInformation.dwConnectedToNetwork == 0)
                {
                    SLMRegistryInformation.dwIgnoreLocalKey = 0;
                }
                // no-net holds the inverse of dwConnectedToNetwork, as the load reads it.
                rkKey.SetValue(REGKEY_NONET, SLMRegistryInformation.dwConnectedToNetwork == 0 ? 1 : 0, RegistryValueKind.DWord);
              
                rkKey.SetValue(REGKEY_ENABLEPROJECTTRACKING, SLMRegistryInformation.dwProjectTracking, RegistryValueKind.DWord);

                rkKey.SetValue(REGKEY_SUPPRESSBROADCASTS, SLMRegistryInformation.dwBroadcastServer, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_BROADCASTINTERVAL, SLMRegistryInformation.dwBroadcastInterval, RegistryValueKind.DWord);

                rkKey.SetValue(REGKEY_SUPRESSTIMEZONE, SLMRegistryInformation.dwLogTimeZoneInformation, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_SUPRESSIP, SLMRegistryInformation.dwLogIPAddresses, RegistryValueKind.DWord);


                rkKey.SetValue(REGKEY_RANDOMSERVER, SLMRegistryInformation.dwRandomServer, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_IGNORELOCAL, SLMRegistryInformation.dwIgnoreLocalKey, RegistryValueKind.DWord);
                // Each licence-type flag is written whatever its value, so a flag turned off
                // replaces an earlier value of 1.
                rkKey.SetValue(REGKEY_USE_AEA_LICENSES, SLMRegistryInformation.dwUseAEALicense, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_USE_AET_LICENSES, SLMRegistryInformation.dwUseAETLicense, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_USE_SLM_LICENSES, SLMRegistryInformation.dwUseSLMLicense, RegistryValueKind.DWord);
                rkKey.SetValue(REGKEY_SEARCH_ALL_BUCKETS, SLMRegistryInformation.dwSearchALLBuckets, RegistryValueKind.DWord);
                // A zero interval writes nothing, so a value already in the registry stays as it
                // is.
                if (SLMRegistryInformation.dwUsageLogInterval > 0)
                {
                    rkKey.SetValue(REGKEY_USAGELOGINTERVAL, SLMRegistryInformation.dwUsageLogInterval, RegistryValueKind.DWord);

                }
                rkKey.SetValue(REGKEY_EXPIRATION_REMIND_DAYS, SLMRegistryInformation.strExpirationRemindDays, RegistryValueKind.String);
                // SetValue without a kind stores a string argument as a String value.
                rkKey.SetValue(REGKEY_JOBNAME, SLMRegistryInformation.strJobName);
                rkKey.SetValue(REGKEY_DEPARTMENTNAME, SLMRegistryInformation.strDepartmentName);
                rkKey.SetValue(REGKEY_LOCATIONNAME, SLMRegistryInformation.strLocationName);
                rkKey.SetValue(REGKEY_RESOLVESERVERNAME, SLMRegistryInformation.resolveServerName, RegistryValueKind.DWord);



                rkKey.Close();
                // Passing false makes the delete do nothing when the subkey is absent. The delete
                // throws when the subkey has subkeys of its own, and the catch then returns false.
                rkRegistry.DeleteSubKey(SLMHYPCONFIGURATIONSERVERSPATH, false);
                rkKey = rkRegistry.CreateSubKey(SLMHYPCONFIGURATIONSERVERSPATH);
                // Names start at 1 and follow list order, which InNumberOrder restores on load.
                // Example: [srvA, srvB] is written as "1" = srvA and "2" = srvB. Each value holds
                // only the Servers entry, not its RedunServers group.
                int iServerNumber = 1;

                foreach (string server in SLMRegistryInformation.Servers)
                {
                    rkKey.SetValue(iServerNumber.ToString(), server, RegistryValueKind.String);
                    iServerNumber++;
                }

                rkKey.Close();
                rkRegistry.DeleteSubKey(SLMHYPCONFIGURATIONBUCKETSPATH, false);
                rkKey = rkRegistry.CreateSubKey(SLMHYPCONFIGURATIONBUCKETSPATH);
                string bucketlist;
                // Store the buckets in a comma-delimited string for the registry.
                foreach (KeyValuePair<string, List<string>> lc in SLMRegistryInformation.ServerBuckets)
                {
                    bucketlist = "";
                    foreach (string bucket in lc.Value)
                    {
                        bucketlist = bucketlist + bucket + ",";
                    }
                    // Example: [b1, b2] builds "b1,b2," and the trim leaves "b1,b2". An empty list
                    // writes an empty string, which the load reads back as one empty bucket.
                    if (bucketlist.Length > 0) bucketlist = bucketlist.Substring(0, bucketlist.Length - 1);
                    rkKey.SetValue(lc.Key, bucketlist);
                }
                rkKey.Close();
                rkRegistry.Close();

                return returnValue;
            }
            catch (Exception exc)
            {
                // For now, just tell me what happened.
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + exc.Message, "ERROR");
                (Application.Current as App).VM.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                (Application.Current as App).VM.ApplyChangesMessage = "Failed to apply changes error: " + exc.Message;
                return false;
            }
        }


        /// <summary>
        /// Builds the BelneLia\SLM folder under the common application data folder and creates it
        /// when it is missing.
        /// </summary>
        static public string GetSLMCommonAppDataFolder()
        {
            // Returns an empty string if the SLM folder under common application data
            // can't be found or created.
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Plain concatenation, so the result has no trailing separator and GetSLMDataFile adds
            // its own.
            appDataFolder = 
                            appDataFolder + 
                            "\\BelneLia" +
                            "\\SLM";
            if (!System.IO.Directory.Exists(appDataFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(appDataFolder);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            return appDataFolder;

        }

        /// <summary>
        /// DoWork deletes this file before each SLMLicenseInit run.
        /// </summary>
        static public string GetSLMDataFile()
        {
            string datafile = GetSLMCommonAppDataFolder();
            datafile = datafile + "\\licenses.xml";

            return datafile;
        }

        /// <summary>
        /// Uses the 32-bit common program files folder whatever the process bitness. DoWork adds
        /// SLMLicenseInit.exe to this path.
        /// </summary>
        public string GetSLMInitDir()
        {
            // the base path of SLM-Configuration
            string returnValue;

            string commonFilesX86Folder =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
                                        returnValue = System.IO.Path.Combine(commonFilesX86Folder, "BelneLia Shared");

            return returnValue;
        }


        /// <summary>
        /// Called on a thread-pool thread for each line from either stream. A null Data marks the
        /// end of that stream and adds nothing. BeginInvoke queues the add on the UI thread without
        /// blocking the reader, and items queued at equal priority run in queue order, so lines
        /// keep their order.
        /// </summary>
        public void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Collect the command output.
            if (outLine.Data != null)
            {
                // Add the text to the collected output.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                   {
                       (Application.Current as App).VM.ColInitOutPutValue.Add(outLine.Data);
                       (Application.Current as App).VM.ForceUpdateIniList();
                   }));
            }
        }

        /// <summary>
        /// Finds the first record with the same name (case-sensitive) and bucket
        /// (case-insensitive). A record whose status is Success returns true and is kept. A
        /// matching record with any other status is removed from initedLics and gives false, so the
        /// caller adds a fresh record. No match returns false and leaves the list unchanged.
        /// </summary>
        public bool WasLicenseInited(string licName, string licVer, List<InitLicenseInfo> initedLics)
        {
            bool Inited = false;
            // Stays this placeholder unless a non-Success match replaces it; the removal below
            // keys off its LicName.
            InitLicenseInfo toRemove = new InitLicenseInfo();

            // remove if existing so we can add a new one
            foreach (InitLicenseInfo il in initedLics)
            {
                if ((licName == il.LicName) &&
                    (licVer.Equals(il.Bucket, StringComparison.InvariantCultureIgnoreCase)) &&
                    (il.Status.Equals("Success", StringComparison.InvariantCultureIgnoreCase)))
                {
                    Inited = true;
                    break;
                }
                else if ((licName == il.LicName) &&
                         (licVer.Equals(il.Bucket, StringComparison.InvariantCultureIgnoreCase)) &&
                         (!il.Status.Equals("Success", StringComparison.InvariantCultureIgnoreCase)))
                {
                    Inited = false;
                    toRemove = il;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(toRemove.LicName))
            {
                // Removed after the loop, so the list is not changed while foreach is still
                // enumerating it.
                initedLics.Remove(toRemove);
            }

            return Inited;

        }

        /// <summary>
        /// Appends three fixed license names to the caller's list, with no duplicate check.
        /// LaunchLicenseInitEx calls this before merging in the local licenses.
        /// </summary>
        public void AddControlLicenses(List<License> licenses)
        {
            License newLic = new License();

            newLic.LicenseName = "SLM_Suite";
            licenses.Add(newLic);

            newLic = new License();
            newLic.LicenseName = "SLM_Pool";
            licenses.Add(newLic);

            newLic = new License();
            newLic.LicenseName = "SLM_LicenseProfile";
            licenses.Add(newLic);
        }

        /// <summary>
        /// Asks each entry of Servers for its commuter licenses and ignores each returned status.
        /// An exception is traced, and the licenses gathered before it are still returned.
        /// </summary>
        public List<License> GetInitLicsFromServers ()
        {
            List<License> licenses = new List<License>();
            try
            {

                SecServerInfo secServerInfo = new SecServerInfo();

                foreach (var server in SLMRegistryInformation.Servers)
                {
                    string status = "";
                    List<License> serverLicenses = secServerInfo.GetCommuterLicenses(server, ref status);
                    // Union keeps the first of any licenses MyLicenseComparer treats as equal, so
                    // an earlier server's entry wins over a later one.
                    licenses = licenses.Union(serverLicenses, new MyLicenseComparer()).ToList();
                }
                secServerInfo.Release();
                secServerInfo = null;

            }
            catch (Exception exc)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + exc.Message, "ERROR");
            }
            return licenses;
        }


        /// <summary>
        /// Loads the saved init records and the license XML, then adds the control licenses and the
        /// local commuter licenses. It initializes every license in every bucket of AllBuckets
        /// unless WasLicenseInited finds a Success record for that pair. Each attempt is recorded,
        /// and the whole list is saved back to XML. An exception is traced, and nothing is saved.
        /// </summary>
        public void LaunchLicenseInitEx()
        {
            try
            {
                List<InitLicenseInfo> initedLics = XmlHelper.DeserializeInitLicFromXML();
                List<License> licenses = XmlHelper.LoadLicenseXML();

                //  add control licenses
                AddControlLicenses(licenses);

                SecServerInfo secServerInfo = new SecServerInfo();
                string status = "";
                // The no-net value name is passed where GetInitLicsFromServers passes a server
                // name.
                List<License> localLicenses = secServerInfo.GetCommuterLicenses(REGKEY_NONET, ref status);
                licenses = licenses.Union(localLicenses, new MyLicenseComparer()).ToList();


                // Work grows as buckets times licenses: 3 buckets and 10 licenses give up to 30
                // InitStandaloneSystem calls.
                foreach (var bucket in SLMRegistryInformation.AllBuckets)
                {
                    foreach (var lic in licenses)
                    {
                        InitLicenseInfo ini = new InitLicenseInfo();
                        string strStatus = "";
                        if (WasLicenseInited(lic.LicenseName, bucket, initedLics) == false)
                        {

                            string ini_lic_bucket = "";
                            // Example: bucket "Default" passes an empty bucket, while "eng" passes
                            // "eng". The record keeps the bucket name as given in either case.
                            if (!bucket.Equals("default", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // init license only when non default
                                ini_lic_bucket = bucket;
                            }
                            secServerInfo.InitStandaloneSystem(lic.LicenseName, ini_lic_bucket, ref strStatus);
                            ini.LicName = lic.LicenseName;
                            ini.Bucket = bucket;

                            // An empty status counts as success. Any text is saved as the status,
                            // so the next run finds no Success record and retries that pair.
                            if (!string.IsNullOrEmpty(strStatus))
                            {
                                ini.Status = strStatus;
                            }
                            else
                            {
                                ini.Status = "Success";
                            }
                            initedLics.Add(ini);
                        }

                    }
                }
                secServerInfo.Release();
                secServerInfo = null;
                // Saved once, after every bucket and license has been handled.
                XmlHelper.SerializeInitLicsToXML(initedLics);

            }
            catch (Exception exc)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + exc.Message, "ERROR");
            }
        }

        /// <summary>
        /// Checks the configuration key in the registry view of the running process. The opened key
        /// serves only the null test.
        /// </summary>
        public bool DoesRegKeyExist()
        {

            using (RegistryKey rkLocalMachine = Registry.LocalMachine)
            {
                RegistryKey rkTemp = rkLocalMachine.OpenSubKey(SLMHYPCONFIGURATIONPATH, false);

                if (rkTemp == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            

        }


    }

}
