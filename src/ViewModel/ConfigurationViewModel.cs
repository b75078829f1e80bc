/*
 * Backs a WPF window that edits license-server settings and the ordered list of license servers
 * with their buckets. The constructor loads the stored settings through SLMRegistry into a
 * Configuration model, which most bound properties read and write. The WindowLoaded command starts
 * an idle-priority timer whose one tick runs a BackgroundWorker to build the server list, and its
 * completion enables the commands. AddServer validates, deduplicates and expands an entered server
 * on a second worker. ApplyChanges copies every setting into the static
 * SLMRegistry.SLMRegistryInformation and writes it out, and ExportSettings merges two regedit
 * exports into one file.
 */
using SLMConfiguration.Model;
using SLMConfiguration.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Security;
using System.Globalization;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using Cursors = System.Windows.Input.Cursors;
using Forms = System.Windows.Forms;

namespace SLMConfiguration.ViewModel
{
    /// <summary>
    /// View model behind the settings window. RaisePropertyChanged comes from ObservableObject and
    /// tells bindings which property to re-read. The Enable… and IsPreloadingComplete properties
    /// and the _enableApplyChanges and _enableFinish fields stay false or unset until the first
    /// server load finishes, so the commands that depend on them stay disabled until then.
    /// </summary>
    public class ConfigurationViewModel : ObservableObject
    {
        /// <summary>
        /// Raised by FinishExecute once the help window has been closed, with this view model as
        /// the sender.
        /// </summary>
        public event EventHandler CloseRequest;
        /// <summary>
        /// The constructor wires this worker's handlers. AddServerExecute checks IsBusy, so a
        /// second click while an add is still running is ignored.
        /// </summary>
        public BackgroundWorker AddServerbw;
        /// <summary>
        /// Same pattern as AddServerbw: ApplyChangesExecute starts this worker only when it is not
        /// already busy.
        /// </summary>
        public BackgroundWorker ApplyChangesbw;

        /// <summary>
        /// Created in the constructor before any property is touched. Most properties below read
        /// and write through it, including the bound Servers collection.
        /// </summary>
        private Configuration _configuration;  

        private string _txtAddServer;
        private string _applyChangesMessage;
        private bool _enableApplyChanges;
        private bool _enableFinish;
        private bool _isPreloadingComplete;
        private ServerViewModel _selectedServer;

        /// <summary>
        /// Loads the registry settings in the constructor and writes them in ApplyChangesbw_DoWork.
        /// Its InitLicensesbw worker and InitRunAtLeastOnce flag decide whether licenses are
        /// initialized after a successful apply.
        /// </summary>
        private SLMRegistry slmReg;
        /// <summary>
        /// Created by WindowLoadedExecute and stopped on its first tick, so each window load starts
        /// the server load only once.
        /// </summary>
        private DispatcherTimer dTimer;
        /// <summary>
        /// Worker for the initial server load. Its handlers are attached in dispatcherTimer_Tick,
        /// not in the constructor.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Filled by bw_DoWork on the worker thread. bw_RunWorkerCompleted moves the entries into
        /// the bound Servers collection, so the bound collection changes only on the UI thread.
        /// </summary>
        private List<ServerViewModel> l_servers;

        public InitLicense initLicenseWindow;
        public bool bDirty = false;

        /// <summary>
        /// Holds a Visibility name as text, "Collapsed" or "Visible", for the up and down arrow
        /// buttons. It becomes "Visible" once the list has two or more servers.
        /// </summary>
        private string _areArrowsVis = "Collapsed";
        /// <summary>
        /// Defaults to true. The constructor overwrites it with the stored value. It picks which of
        /// three naming schemes AddServerbw_DoWork uses for a new entry.
        /// </summary>
        public bool _resolveServerNames = true;

        /// <summary>
        /// COM error dialog created on the first checkout failure in AddServerbw_DoWork and reused
        /// for every later failure.
        /// </summary>
        private Interop.SLMErrorDialogLib.SLMCommonErrorDialogObject _slmCommonErrorDlg;

        /// <summary>
        /// Explicit numbers 0 to 3 for the output status of license initialization.
        /// </summary>
        public enum InitLicensesOutputStatus : int
        {
            Ready = 0,
            Starting = 1,
            Finished = 2,
            FinishedWithError = 3
        }

        //Detail windows defaults
        private string _initLicenseDetailsWindowVis = "Hidden";
        /// <summary>
        /// Output lines of license initialization. ForceUpdateIniList raises its change
        /// notification without replacing the collection.
        /// </summary>
        public ObservableCollection<string> _colInitOutPutValue = new ObservableCollection<string>();
        public string _initLicensesOutputStatusMsg = "Ready...";
        /// <summary>
        /// A colour name taken from resources. Normal messages use the blue resource, and failures
        /// switch to the error resource until an edit or a new operation sets blue again.
        /// </summary>
        public string _statusErrorColor = Properties.Resources.StatusMessageColorBlue;
        /// <summary>
        /// Created on the first read of CmdShowInitLicenseDetailsWindow and then returned every
        /// time.
        /// </summary>
        private RelayCommand _cmdShowInitLicenseDetailsWindow;

        /// <summary>
        /// Set once from CanWriteKey. It gates RemoveServer and whether the preload shows the
        /// reorder arrows.
        /// </summary>
        private bool _isAbleToWriteToRegistry;
        
        private HtmlHelp slmHtmlHelp = new HtmlHelp();

        #region Constructor

        /// <summary>
        /// The order of steps matters. _configuration must exist before the first property setter
        /// runs, because every setter dereferences it. The registry must be loaded before the
        /// properties copy from it. IsDirtyFlag is cleared last, because several setters mark it as
        /// they are filled.
        /// </summary>
        public ConfigurationViewModel()
        {
            // CanWriteKey is checked first so that IsAbleToWriteToRegistry is known before any
            // command is queried.
            IsAbleToWriteToRegistry = CanWriteKey();
            _configuration = new Configuration();
            // 60 is the fallback. It stays in place when the stored value fails to parse or is
            // negative, as traced below.
            _configuration.ExpiryReminder = 60;
            SecServerInfo secServerInfo = new SecServerInfo();
            this._enableApplyChanges = false;
            // Stays visible until bw_RunWorkerCompleted clears it after the first server load.
            ApplyChangesMessage = "Retrieving servers, please wait";

            Servers = new ObservableCollection<ServerViewModel>();

            slmReg = new SLMRegistry();
            // Fills the static SLMRegistry.SLMRegistryInformation that the rest of this class
            // reads and that ApplyChangesbw_DoWork writes back.
            slmReg.LoadSLMRegistryInformation();
            
            //config
            ChkIniStandalone = SLMRegistry.SLMRegistryInformation.bInitStandaloneLicenses;
            string expireRemindDays = SLMRegistry.SLMRegistryInformation.strExpirationRemindDays;

            // "never" in any letter case maps to 0. When applied, 0 is written back as "0", and
            // that also reads back as 0.
            if (expireRemindDays.ToLower() == "never")
                ExpiryReminder = 0;
            else
            {
                // A number such as "30" gives 30. Text like "abc" or a value beyond int range
                // throws, and the catch keeps 60. "-5" parses, but the ExpiryReminder setter
                // ignores negatives, so 60 from above also stays.
                try
                {
                    ExpiryReminder = Convert.ToInt32(expireRemindDays);
                }
                catch (Exception)
                {
                    ExpiryReminder = 60;
                }
            }

            // Stored inverted: dwBroadcastServer 0 gives a checked box and any nonzero value an
            // unchecked one. ApplyChangesbw_DoWork inverts it again when writing.
            ChkBroadcastInterval = !Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwBroadcastServer);
            // The stored value is unsigned. A value above int.MaxValue wraps to a negative int in
            // this unchecked cast, and the setter ignores negatives, leaving the model's interval
            // unchanged.
            BroadcastInterval = (int)SLMRegistry.SLMRegistryInformation.dwBroadcastInterval;

            // Inverted the same way as the broadcast flag: a stored 0 shows as enabled. The IP
            // logging flag two lines down follows the same rule.
            LogTimezoneInfo = !Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwLogTimeZoneInformation);
            IgnoreLocalKeys = Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwIgnoreLocalKey);
            SearchAtRuntime = Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwSearchALLBuckets);
            LogIPAddrs = !Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwLogIPAddresses);
            ProjectTracking = Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwProjectTracking);
            ProjectName = SLMRegistry.SLMRegistryInformation.strJobName;
            DepartmentName = SLMRegistry.SLMRegistryInformation.strDepartmentName;
            LocationName = SLMRegistry.SLMRegistryInformation.strLocationName;
            // Read before any server is added, because AddServerbw_DoWork branches on it.
            ResolveServerNames = SLMRegistry.SLMRegistryInformation.resolveServerName;

            secServerInfo.Release();
            secServerInfo = null;
            // Create the backgound workers

            this.AddServerbw = new BackgroundWorker();
            // Handlers are attached once here. Both workers keep them for the lifetime of this
            // view model.
            this.AddServerbw.DoWork += new DoWorkEventHandler(AddServerbw_DoWork);
            this.AddServerbw.ProgressChanged += new ProgressChangedEventHandler(AddServerbw_ProgressChanged);
            this.AddServerbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AddServerbw_RunWorkerCompleted);

            this.ApplyChangesbw = new BackgroundWorker();
            this.ApplyChangesbw.DoWork += new DoWorkEventHandler(ApplyChangesbw_DoWork);
            this.ApplyChangesbw.ProgressChanged += new ProgressChangedEventHandler(ApplyChangesbw_ProgressChanged);
            this.ApplyChangesbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ApplyChangesbw_RunWorkerCompleted);

            // LogTimezoneInfo, IgnoreLocalKeys, SearchAtRuntime, LogIPAddrs and ProjectTracking
            // set IsDirtyFlag when their value changes during the loading above. Clearing it here
            // means a freshly opened window starts clean.
            this.IsDirtyFlag = false;
        }

        /// <summary>
        /// Runs when the garbage collector finalizes this object, so the help window is closed even
        /// if Finish was never used.
        /// </summary>
        ~ConfigurationViewModel() //destructor
        {
            PerformCloseHelp();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Probes for write access by opening HKLM\SOFTWARE writable. Only a SecurityException
        /// gives false. A null key still gives true, because only the throw is tested.
        /// </summary>
        public bool CanWriteKey()
        {
            bool bCanWrite = false;
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                
                if(key != null)
                    key.Close();

                bCanWrite = true;

            }catch(SecurityException)
            {
                bCanWrite = false;
            }

            return bCanWrite;

        }
        /// <summary>
        /// Runs on the UI thread after the add worker ends in any way, and always clears the wait
        /// cursor set by AddServerExecute. Cancelled is set only by the alias step in
        /// AddServerbw_DoWork, which returns without clearing its progress message and loading bar,
        /// so those are cleared here.
        /// </summary>
        public void AddServerbw_RunWorkerCompleted(
    object sender, RunWorkerCompletedEventArgs e)
        {
            Mouse.OverrideCursor = null;

            if (e.Cancelled)
            {
                this.ApplyChangesMessage = string.Empty;
                this.LoadingBarVisibility = "Collapsed";
            }
            else if (e.Error != null)
            {
                // There was an error during the operation.
            }
            else
            {
            }


        }

        public void AddServerbw_ProgressChanged(
            object sender, ProgressChangedEventArgs e)
        {

        }

        //Ideally these functions were in a data class. Moved them here cause properties are on the ViewModel
        private void AddServerbw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. It turns "localhost" into the machine name, resolves the
            // entry by DNS, queries the server version, and rejects duplicates. It then asks the
            // server for its redundancy group, may switch to the leader, reads the buckets, builds
            // the entry's multi-line name, and adds it on the UI thread. Every refusal or declined
            // prompt resets the status and loading bar, then returns.
            bool bFound = false;
            string msg = string.Empty;

            try
            {
                this.InitLicenseDetailsWindowVis = "Collapsed";
                this.ApplyChangesMessage = "";
                this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;

                if (this.Servers != null)
                {
                    if (String.IsNullOrEmpty(_txtAddServer) == false)
                    {
                        SecServerInfo secServerInfo = new SecServerInfo();

                        bool lbfollower = false;
                        string leaderServer = "";
                        List<string> redundServers = new List<string>();
                        string tmp = "";
                        string local = System.Environment.MachineName;
                        // Keeps the text as typed, trimmed, before the localhost and DNS
                        // rewriting. It is the name given to the version query and, without name
                        // resolution, to the alias lookup.
                        string enteredServer = _txtAddServer.Trim();
                        // "LOCALHOST" matches as well. When the machine name is empty, the text
                        // stays as typed.
                        if (string.Compare(_txtAddServer.Trim(), "localhost", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (!String.IsNullOrEmpty(local))
                            {
                                _txtAddServer = local;
                            }
                        }
                        // Holds the name after the localhost swap but before DNS rewriting. It
                        // becomes the entry's name when names are not resolved and the server is
                        // not a follower. It is replaced by the leader if the user accepts the
                        // leader.
                        string cachedServerIP = _txtAddServer.Trim();

                        string ipAddress = string.Empty;
                        string hostName = string.Empty;

                        ipAddress = DnsHelper.GetIPAddress(_txtAddServer.Trim());
                        hostName = DnsHelper.GetHostName(_txtAddServer.Trim());
                        // The prompt appears only when the IP lookup came back empty, because of
                        // the short-circuit. Any answer but Yes ends the add.
                        if (String.IsNullOrEmpty(ipAddress) && System.Windows.Forms.MessageBox.Show("Unable to validate the server: " + _txtAddServer + " Please enter a valid server. \n\r" +
                                                                                                    "\n\r" + "Do you still want to continue adding the server?",
                                                                                                    "SLM Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != Forms.DialogResult.Yes)
                        {
                            this.ApplyChangesMessage = "";
                            this.LoadingBarVisibility = "Collapsed";
                            return;

                        }

                        // From here on, _txtAddServer holds the IP if one was found, otherwise the
                        // resolved host, otherwise the text itself. All duplicate checks below
                        // compare against this form.
                        if (!String.IsNullOrEmpty(ipAddress))
                        {
                            _txtAddServer = ipAddress;
                        }
                        else if (!String.IsNullOrEmpty(hostName))
                        {
                            _txtAddServer = hostName;
                        }


                        //Check the license server version
                        ulong dwFlags = 0;
                        // The version stays 0.0 and iRet stays -1 unless the query succeeds. A
                        // query that throws is swallowed, and the add goes on.
                        Version serverVersion = new Version(0, 0);
                        int iRet = -1;
                        // Process bitness picks the 64-bit or 32-bit entry points. structSz is set
                        // to the marshalled size before the call, and VLSerrorHandle64 is called
                        // with 0 before the query and with 1 in finally, so the second call runs
                        // even when the query throws.
                        if (Environment.Is64BitProcess)
                        {
                            try
                            {
                                VLSservInfo pStServInfo = new VLSservInfo();
                                pStServInfo.structSz = System.Runtime.InteropServices.Marshal.SizeOf(pStServInfo);
                                SLM.VLSerrorHandle64(0);
                                iRet = SLM.VLSgetServInfo64(enteredServer, ref pStServInfo, "", dwFlags);
                                if (iRet == 0)
                                {
                                    // The version is built from the two numbers and compared as a
                                    // version, whatever the locale. Major 9, minor 6 gives 9.6, and
                                    // minor 10 gives 9.10, above 9.6. A negative number throws, and
                                    // the value stays 0.0.
                                    serverVersion = new Version(pStServInfo.major_no, pStServInfo.minor_no);
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                            finally
                            {
                                SLM.VLSerrorHandle64(1);
                            }

                        }
                        else
                        {
                            // Same sequence as the 64-bit branch, using the 32-bit entry points.
                            try
                            {
                                VLSservInfo pStServInfo = new VLSservInfo();
                                pStServInfo.structSz = System.Runtime.InteropServices.Marshal.SizeOf(pStServInfo);
                                SLM.VLSerrorHandle(0);
                                iRet = SLM.VLSgetServInfo(enteredServer, ref pStServInfo, "", dwFlags);
                                if (iRet == 0)
                                {
                                    serverVersion = new Version(pStServInfo.major_no, pStServInfo.minor_no);
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                            finally
                            {
                                SLM.VLSerrorHandle(1);
                            }

                        }

                        // The version warning appears only when the query succeeded. When the
                        // server could not be queried (iRet != 0), serverVersion is still 0.0,
                        // but no prompt is shown and the flow continues.
                        if (serverVersion < new Version(9, 6) && iRet == 0)
                        {
                            if (MessageBox.Show("Your license server must be ixreRio V12 or later.\n\r" +
                                                "\n\r" + "Do you still wish to add the server?",
                                                "SLM Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != Forms.DialogResult.Yes)
                            {
                                this.ApplyChangesMessage = "";
                                this.LoadingBarVisibility = "Collapsed";
                                return;
                            }
                        }


                        //Check whether the server is already in the list

                        foreach (ServerViewModel svm in this.Servers)
                        {
                            string listedServerIP = svm.ServerIP.Replace("\r\n\r\n", "");
                            // Compares the whole listed name, so only single-name entries can
                            // match here. Aliases inside multi-line names are checked after the
                            // redundancy group is known.
                            if (String.Compare(svm.ServerName, _txtAddServer, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bFound = true;
                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                TxtAddServer = "";
                                ApplyChangesMessage = "Server is already in the list, please enter a different server!";
                                return;
                            }

                            if (String.Compare(listedServerIP, _txtAddServer, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bFound = true;
                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                TxtAddServer = "";
                                ApplyChangesMessage = "Server is already in the list, please enter a different server!";
                                return;
                            }
                            if (!String.IsNullOrEmpty(ipAddress) && String.Compare(listedServerIP, ipAddress, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bFound = true;
                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                TxtAddServer = "";
                                ApplyChangesMessage = "Server is already in the list, please enter a different server!";
                                return;
                            }

                            // An entry stored as "localhost" blocks adding the machine's own name,
                            // and the next check blocks the reverse, each with its own message.
                            if (String.Compare(local, _txtAddServer, StringComparison.OrdinalIgnoreCase) == 0 &&
                                String.Compare(svm.ServerName, "localhost", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bFound = true;
                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                TxtAddServer = "";
                                ApplyChangesMessage = "Server: " + local + " is already in the list as 'Localhost', please enter a different server!";
                                return;
                            }
                            if (String.Compare("localhost", _txtAddServer, StringComparison.OrdinalIgnoreCase) == 0 &&
                                String.Compare(svm.ServerName, local, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bFound = true;
                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                TxtAddServer = "";
                                ApplyChangesMessage = "localhost is already in the list as: '" + local + "', please enter a different server!";
                                return;
                            }


                        }

                        //If the server is not found then do this stuff.
                        if (bFound == false)
                        {
                            // Every duplicate match above returns, so this block is reached
                            // whenever the loop ends.
                            this.LoadingBarVisibility = "Visible";
                            this.ApplyChangesMessage = "Adding server, please wait";

                            try
                            {
                                // Fills the follower flag, the leader name, the other members of
                                // the group, and msg. The branches below choose the leader. On a
                                // failure the user may add the entered server as its own leader. A
                                // follower's named leader is offered in its place.
                                secServerInfo.GetRedundantServerList(_txtAddServer, ref lbfollower, ref leaderServer, ref redundServers, ref msg);

                                // Any non-null msg left by the call, empty included, takes this
                                // branch. An empty one gets the generic text, and Yes makes the
                                // entered server its own leader.
                                if (msg != null)
                                {
                                    if (String.IsNullOrEmpty(msg))
                                        msg = "Unable to access licenses on the selected server. ";

                                    if (MessageBox.Show(msg + "\n\rNote: Your license server must be ixreRio V12 or later.\n\r" +
                                                        "\n\r" + "Do you still wish to add the server?",
                                                        "SLM Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == Forms.DialogResult.Yes)
                                    {
                                        leaderServer = _txtAddServer;
                                    }
                                    else
                                    {
                                        this.ApplyChangesMessage = "";
                                        this.LoadingBarVisibility = "Collapsed";
                                        return;
                                    }
                                }
                                else if (leaderServer == null & lbfollower == true)
                                {
                                    if (MessageBox.Show("Unable to access licenses on the selected server." + "\n\r" + "Note: Your license server must be ixreRio V12 or later.\n\r" +
                                                        "\n\r" + "Do you still wish to add the server?",
                                                        "SLM Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == Forms.DialogResult.Yes)
                                    {
                                        leaderServer = _txtAddServer;
                                    }
                                    else
                                    {
                                        this.ApplyChangesMessage = "";
                                        this.LoadingBarVisibility = "Collapsed";
                                        return;
                                    }
                                }
                                else if (lbfollower == false)
                                {
                                    // An empty result counts as a successful checkout. Any other
                                    // text is shown in the COM error dialog, and then the user
                                    // decides whether to add the server anyway.
                                    tmp = secServerInfo.VerifyLicenseCheckoutOnServer(_txtAddServer);
                                    if (String.IsNullOrEmpty(tmp))
                                    {
                                        leaderServer = _txtAddServer;
                                    }
                                    else
                                    {
                                        // Created once from its class ID and kept in the field,
                                        // with InformationFlag set only at creation.
                                        if (_slmCommonErrorDlg == null)
                                        {
                                            Type commonDialogType = Type.GetTypeFromCLSID(new Guid("65D9AFBE-931B-4C25-826D-21777D5D29E5"));
                                            _slmCommonErrorDlg = (Interop.SLMErrorDialogLib.SLMCommonErrorDialogObject)Activator.CreateInstance(commonDialogType);
                                            _slmCommonErrorDlg.InformationFlag = 1;
                                        }
                                        _slmCommonErrorDlg.Display("SLM_LicenseProfile", tmp);

                                        if (MessageBox.Show("CheckoutLicense Error. " + "\n\r" + "Note: Your license server must be ixreRio V12 or later.\n\r" +
                                                            "\n\r" + "Do you still wish to add the server?",
                                                            "SLM Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == Forms.DialogResult.Yes)
                                        {
                                            leaderServer = _txtAddServer;
                                        }
                                        else
                                        {
                                            this.ApplyChangesMessage = "";
                                            this.LoadingBarVisibility = "Collapsed";
                                            return;
                                        }
                                    }
                                }
                                else if (_txtAddServer != leaderServer && String.Compare(DnsHelper.GetIPAddress(_txtAddServer), DnsHelper.GetIPAddress(leaderServer), StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    string leadServer = string.Empty;
                                    // For the prompt, an IP leader is turned into its host name,
                                    // and a named leader is resolved and then reverse-resolved.
                                    // The host is used only when it differs from the entered
                                    // server.
                                    if (DnsHelper.IsValidIPAddress(leaderServer))
                                    {
                                        leadServer = leaderServer;
                                    }
                                    else
                                    {
                                        leadServer = DnsHelper.GetIPAddress(leaderServer);
                                    }

                                    if (!String.IsNullOrEmpty(leadServer))
                                    {
                                        string host = string.Empty;
                                        host = DnsHelper.GetHostName(leadServer);
                                        if (!String.IsNullOrEmpty(host) && String.Compare(_txtAddServer, host, StringComparison.OrdinalIgnoreCase) != 0)
                                        {
                                            leaderServer = host;
                                        }
                                    }
                                    
                                    if (MessageBox.Show("This server is a follower server, Do you want to add the leader server " + leaderServer, 
                                                        "SLM Configuration",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == Forms.DialogResult.No)
                                    {
                                        this.ApplyChangesMessage = "";
                                        this.LoadingBarVisibility = "Collapsed";
                                        return;
                                    }
                                    else
                                    {
                                        // Accepting makes both the cached and the entered names
                                        // point at the leader, so the naming below and the alias
                                        // lookup describe the leader, not the server that was
                                        // typed.
                                        cachedServerIP = leaderServer;
                                        enteredServer = leaderServer;
                                    }
                                }

                                List<string> buckets = new List<string>();
                                msg = ""; //reusing this variable
                                // Buckets are read from leaderServer, which by now is either the
                                // entered server or the accepted leader.
                                secServerInfo.GetBucketList(leaderServer, ref buckets, ref msg);
                                // A non-follower is named by reverse lookup of its first-resolved
                                // IP, and a follower by reverse lookup of its leader. When the
                                // lookup finds nothing, the current leader name stays.
                                if (!lbfollower)
                                {
                                    if (!String.IsNullOrEmpty(ipAddress))
                                    {
                                        string host = string.Empty;
                                        host = DnsHelper.GetHostName(ipAddress);
                                        if (!String.IsNullOrEmpty(host))
                                        {
                                            leaderServer = host;
                                        }
                                    }
                                }
                                else
                                {
                                    string host = string.Empty;
                                    host = DnsHelper.GetHostName(leaderServer);
                                    if (!String.IsNullOrEmpty(host))
                                    {
                                        leaderServer = host;
                                    }
                                }

                                List<string> lstFollowerAliases = new List<string>();
                                ServerViewModel newServer;
                                // Three naming schemes. With name resolution, the leader's host
                                // name and IP are used. Without it, a follower's name comes from
                                // aliases the user picks, and any other server keeps the cached
                                // text while its IP comes from the leader.
                                if (ResolveServerNames)
                                {
                                    newServer = new ServerViewModel(this) { Server = new Server { ServerName = leaderServer, ServerIP = DnsHelper.GetIPAddress(leaderServer) } };
                                }
                                else if (!ResolveServerNames & lbfollower)
                                {
                                    string leadServerAlias = string.Empty;
                                    // If DNS reports any aliases, the entered text is offered as
                                    // the leader's alias. A lookup that throws goes to the outer
                                    // catch.
                                    IList<string> leadAliases = Dns.Resolve(enteredServer).Aliases;

                                    if (leadAliases.Any())
                                    {
                                        leadServerAlias = enteredServer;
                                    }
                                    SLMConfiguration.Interfaces.IInteraction currentInteraction = new InteractionStd();
                                    bool isAliasValid = false;
                                    // The alias dialog is UI, so it runs on the dispatcher. Invoke
                                    // blocks until it returns, so isAliasValid is set before it is
                                    // read below.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        isAliasValid = currentInteraction.GetRedundantServerAliases(redundServers, ref lstFollowerAliases, leaderServer, ref leadServerAlias); 
                                    });
                                    if (!isAliasValid)
                                    {
                                        // Rejecting the aliases cancels the worker. The completion
                                        // handler then sees Cancelled and clears the progress
                                        // message and loading bar.
                                        e.Cancel = true;
                                        return;
                                    }

                                    newServer = new ServerViewModel(this) { Server = new Server { ServerName = leadServerAlias, ServerIP = DnsHelper.GetIPAddress(cachedServerIP) } };
                                }
                                else
                                {
                                    newServer = new ServerViewModel(this) { Server = new Server { ServerName = cachedServerIP, ServerIP = DnsHelper.GetIPAddress(leaderServer) } };
                                }

                                // Empty names are skipped. Every bucket starts selected, so a new
                                // server uses all of its buckets until the user clears some.
                                foreach (string bucketName in buckets)
                                {
                                    if (bucketName != "")
                                    {
                                        newServer.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = true } });
                                    }
                                }

                                //Check if follower server alias matches with an existing server.
                                string aliases = newServer.ServerName;
                                string ipAddresses = newServer.ServerIP;
                                IList<string> addLeader;
                                // The aliases the user picked replace the server's own member list
                                // only for a follower without name resolution.
                                if (!ResolveServerNames &&  lbfollower)
                                {
                                   addLeader = lstFollowerAliases;
                                }
                                else
                                {
                                   addLeader = redundServers;
                                }

                                foreach (string addServer in addLeader)
                                {
                                    foreach (ServerViewModel svm in Servers)
                                    {
                                        if (!String.Equals("10.0.0.1", addServer, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Each line of a multi-line name or IP is compared
                                            // whole, so an alias already listed under another
                                            // server matches, and "srv" does not match "srv1".
                                            if (String.Compare(svm.ServerName, addServer, StringComparison.OrdinalIgnoreCase) == 0 || svm.ServerName.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Any(name => String.Equals(name.Trim(), addServer, StringComparison.OrdinalIgnoreCase)))
                                            {
                                                bFound = true;
                                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                                TxtAddServer = "";
                                                ApplyChangesMessage = "Server is already in the list, please enter a different server!";
                                                LoadingBarVisibility = "Collapsed";
                                                return;
                                            }

                                            if (String.Compare(svm.ServerIP, addServer, StringComparison.OrdinalIgnoreCase) == 0 || svm.ServerIP.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Any(ip => String.Equals(ip.Trim(), addServer, StringComparison.OrdinalIgnoreCase)))
                                            {
                                                bFound = true;
                                                StatusErrorColor = Properties.Resources.StatusMessageColorError;
                                                TxtAddServer = "";
                                                ApplyChangesMessage = "Server is already in the list, please enter a different server!";
                                                LoadingBarVisibility = "Collapsed";
                                                return;
                                            }
                                        }
                                    }

                                    // A member equal to the new entry's own name or IP is not
                                    // appended again.
                                    if (!String.Equals(addServer, newServer.ServerName, StringComparison.OrdinalIgnoreCase) &&
                                        !String.Equals(addServer, newServer.ServerIP, StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (DnsHelper.IsValidIPAddress(addServer))//Is this an ip address?
                                        {
                                            string host = string.Empty;
                                            if (!String.Equals("10.0.0.1", addServer, StringComparison.OrdinalIgnoreCase))
                                            {
                                                host = DnsHelper.GetHostName(addServer);
                                                if (!String.IsNullOrEmpty(host))
                                                {
                                                    if (!String.Equals(host, newServer.ServerName, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        aliases = aliases + Environment.NewLine + "    " + host;
                                                        ipAddresses = ipAddresses + Environment.NewLine ;
                                                    }
                                                }
                                                else
                                                {
                                                    aliases = aliases + Environment.NewLine + "    " + addServer;
                                                    ipAddresses = ipAddresses + Environment.NewLine;
                                                }
                                            }
                                            else
                                            {
                                                aliases = aliases + Environment.NewLine + "    " + addServer;
                                                ipAddresses = ipAddresses + Environment.NewLine;
                                            }


                                        }
                                        else
                                        {
                                            // A named member whose IP equals the new entry's IP
                                            // adds nothing. Otherwise its reverse-looked-up host
                                            // is shown only when names are resolved and the server
                                            // is not a follower, and the raw name is shown in
                                            // every other case, including when it does not
                                            // resolve.
                                            string aliasHost = string.Empty;
                                            string aliasIP = string.Empty;
                                            aliasIP = DnsHelper.GetIPAddress(addServer);
                                            if (!String.IsNullOrEmpty(aliasIP))
                                            {
                                                if (!String.Equals(aliasIP, newServer.ServerIP, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    aliasHost = DnsHelper.GetHostName(aliasIP);
                                                    if (!String.IsNullOrEmpty(aliasHost) && (ResolveServerNames & !lbfollower))
                                                    {
                                                        aliases = aliases + Environment.NewLine + "    " + aliasHost;
                                                        ipAddresses = ipAddresses + Environment.NewLine;
                                                    }
                                                    else
                                                    {
                                                        aliases = aliases + Environment.NewLine + "    " + addServer;
                                                        ipAddresses = ipAddresses + Environment.NewLine;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                aliases = aliases + Environment.NewLine + "    " + addServer;
                                                ipAddresses = ipAddresses + Environment.NewLine;
                                            }
                                        }
                                    }
                                }

                                // The combined multi-line strings replace the single name and IP
                                // built above. ApplyChangesbw_DoWork later splits them back into
                                // separate names.
                                newServer.ServerName = aliases;
                                newServer.ServerIP = ipAddresses;

                                // Servers is bound to the view, so it is changed on the
                                // dispatcher. Invoke waits until the entry is in the list.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.Servers.Add(newServer);
                                });

                                // AnyServersAdded makes the next apply force a license update.
                                // IsDirtyFlag marks unsaved changes.
                                AnyServersAdded = true;
                                IsDirtyFlag = true;
                                this.ApplyChangesMessage = "";

                                if (this.Servers != null)
                                {
                                    // Arrows appear once there are two servers. Unlike the initial
                                    // load, this does not also require registry write access.
                                    if (this.Servers.Count > 1)
                                        this.AreArrowsVis = "Visible";
                                }
                                this.LoadingBarVisibility = "Collapsed";
                            }
                            finally
                            {
                                // The finally runs on every exit from the try, including the
                                // returns for duplicates, declined prompts and cancelled aliases,
                                // so the COM object is always released.
                                secServerInfo.Release();
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    secServerInfo = null;
                                });
                            }
                        }
                        // Clearing the input goes through the TxtAddServer setter, which also
                        // enables Apply and sets the dirty flag when the text changes.
                        this.TxtAddServer = "";
                        this.ApplyChangesMessage = "";
                        this.LoadingBarVisibility = "Collapsed";
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes into the status line in the
                // error colour.
                this.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                this.ApplyChangesMessage = ex.ToString();

            }
        }

        /// <summary>
        /// Every outcome ends the same way. Apply is disabled until the next edit, the dirty flag
        /// is cleared, and the loading bar is hidden, even when DoWork caught an exception and left
        /// an error message.
        /// </summary>
        public void ApplyChangesbw_RunWorkerCompleted(
        object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else if (e.Error != null)
            {
            }
            else
            {
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                this._enableApplyChanges = false;
                IsDirtyFlag = false;
                this.LoadingBarVisibility = "Collapsed";
            });

            
        }

        public void ApplyChangesbw_ProgressChanged(
            object sender, ProgressChangedEventArgs e)
        {

        }

        //Ideally these functions were in a data class. Moved them here cause properties are on the ViewModel
        private void ApplyChangesbw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Copies each setting into the static registry info and flattens the server list and
            // its selected buckets, then writes everything. The three inverted flags are turned
            // back. For example, a checked broadcast box writes dwBroadcastServer 0.
            try
            {
                this.InitLicenseDetailsWindowVis = "Collapsed";
                this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;
                this.ApplyChangesMessage = "Applying changes please wait";

                // ExpiryReminder 0 is written as "0". The constructor reads both "0" and "never"
                // back as 0.
                SLMRegistry.SLMRegistryInformation.strExpirationRemindDays = ExpiryReminder.ToString();
                SLMRegistry.SLMRegistryInformation.dwBroadcastServer = Convert.ToUInt32(!ChkBroadcastInterval);
                SLMRegistry.SLMRegistryInformation.dwBroadcastInterval = Convert.ToUInt32(BroadcastInterval);
                SLMRegistry.SLMRegistryInformation.dwLogTimeZoneInformation = Convert.ToUInt32(!LogTimezoneInfo);
                SLMRegistry.SLMRegistryInformation.dwIgnoreLocalKey = Convert.ToUInt32(IgnoreLocalKeys);
                SLMRegistry.SLMRegistryInformation.dwSearchALLBuckets = Convert.ToUInt32(SearchAtRuntime);
                SLMRegistry.SLMRegistryInformation.dwLogIPAddresses = Convert.ToUInt32(!LogIPAddrs);
                SLMRegistry.SLMRegistryInformation.dwProjectTracking = Convert.ToUInt32(ProjectTracking);
                SLMRegistry.SLMRegistryInformation.strJobName = ProjectName;
                SLMRegistry.SLMRegistryInformation.strDepartmentName = DepartmentName;
                SLMRegistry.SLMRegistryInformation.strLocationName = LocationName;
                SLMRegistry.SLMRegistryInformation.resolveServerName = ResolveServerNames;

                List<string> servers = new List<string>();
                Dictionary<string, List<string>> serverBuckets = new Dictionary<string, List<string>>();

                foreach (ServerViewModel sVm in this.Servers)
                {
                    // A multi-line entry becomes one comma list. "srv01\r\n    srv02" turns into
                    // "srv01,    srv02" and then "srv01,srv02", so each saved entry names the
                    // server and its aliases.
                    string serverName = sVm.ServerName.Replace(Environment.NewLine, ",");
                    serverName = serverName.Replace("    ", "");
                    servers.Add(serverName);
                    List<string> buckets = new List<string>();
                    foreach (BucketViewModel bVm in sVm.Buckets)
                    {
                        if (bVm.Selected == true)
                        {
                            buckets.Add(bVm.BucketName);
                        }
                    }
                    string[] cachedServerName = serverName.Split(',');
                    if (cachedServerName.Length > 1)
                    {
                        foreach (string name in cachedServerName)
                        {
                            if (!String.Equals("10.0.0.1", name, StringComparison.OrdinalIgnoreCase))
                            {
                                // Dictionary.Add throws when a name appears under two entries. The
                                // catch below then shows the exception, and nothing is written,
                                // because the write comes after this loop.
                                serverBuckets.Add(name.Trim(), buckets);
                            }
                        }
                    }
                    else
                    {
                        serverBuckets.Add(sVm.ServerName, buckets);
                    }                 
                }

                SLMRegistry.SLMRegistryInformation.Servers = servers;
                SLMRegistry.SLMRegistryInformation.ServerBuckets = serverBuckets;

                // This reduces to AnyServersAdded || ChkBroadcastInterval.
                bool needForceUpdateLicenses = (!AnyServersAdded && Configuration.ChkBroadcastInterval) || AnyServersAdded;
                // A true result reports success. If license initialization has never run and its
                // worker is idle, standalone initialization is switched on and started. A false
                // result leaves the "Applying changes" message in place.
                if (slmReg.WriteSLMRegistryInformation(needForceUpdateLicenses))
                {
                    this.ApplyChangesMessage = "Settings changed successfully!";
                    var available = slmReg.InitRunAtLeastOnce;
                    if (!available && !slmReg.InitLicensesbw.IsBusy)
                    {
                        SLMRegistry.SLMRegistryInformation.bInitStandaloneLicenses = true;
                        slmReg.InitLicensesbw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                this.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                this.ApplyChangesMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Runs on the UI thread after the load worker ends. It moves the loaded entries into
        /// Servers and enables Add, Finish and Apply. Export is enabled only when the registry key
        /// exists. ProjectTracking is restored from the registry because the timer tick forced it
        /// off. IsDirtyFlag is cleared because that restore sets it.
        /// </summary>
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            foreach (ServerViewModel svm in l_servers)
            {
                Servers.Add(svm);
            }

            this.LoadingBarVisibility = "Collapsed";
            this.ApplyChangesMessage = "";

            if (this.Servers != null)
            {
                if (this.Servers.Count > 1 && IsAbleToWriteToRegistry)
                    this.AreArrowsVis = "Visible";
            }

            EnableAddServer = true;
            _enableFinish = true;
            _enableApplyChanges = true;
            EnableExport = slmReg.DoesRegKeyExist();
            ProjectTracking = Convert.ToBoolean(SLMRegistry.SLMRegistryInformation.dwProjectTracking);
            IsPreloadingComplete = true;
            IsDirtyFlag = false;
        }
   
        /// <summary>
        /// Builds one entry per stored server. An IP key is named by reverse lookup, and a name key
        /// gets its IP by forward lookup, each falling back to the key itself. When the bucket list
        /// can be read, or saved buckets stand in for it, and the registry holds buckets for the
        /// key, the buckets are added. Stored aliases are then appended as in AddServerbw_DoWork.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                l_servers = new List<ServerViewModel>();
                SecServerInfo secServerInfo = new SecServerInfo();

                foreach (KeyValuePair<string, List<string>> kvp in SLMRegistry.SLMRegistryInformation.RedunServers)
                {
                    bool foundBucket = false;
                    ServerViewModel svm;

                    if (DnsHelper.IsValidIPAddress(kvp.Key))
                    {
                        string hostName = string.Empty;
                        hostName = DnsHelper.GetHostName(kvp.Key);
                        if (String.IsNullOrEmpty(hostName))
                        {
                            hostName = kvp.Key;
                        }
                        svm = new ServerViewModel(this) { Server = new Server { ServerName = hostName, ServerIP = kvp.Key } };
                    }
                    else
                    {
                        string ipAddresses = DnsHelper.GetIPAddress(kvp.Key);
                        if (String.IsNullOrEmpty(ipAddresses))
                        {
                            ipAddresses = kvp.Key;
                        }
                        svm = new ServerViewModel(this) { Server = new Server { ServerName = kvp.Key, ServerIP = ipAddresses } };
                    }

                    List<string> buckets = new List<string>();
                    string tmp = "";
                    secServerInfo.GetBucketList(kvp.Key, ref buckets, ref tmp);
                    OfferSavedBucketsIfUnread(kvp.Key, ref buckets, ref tmp);

                    // Buckets appear only when the list could be read or was stood in for above
                    // (empty tmp) and the registry has saved buckets for this key. Saved buckets
                    // that the server still offers come first, selected, in registry order. The
                    // rest of the server's buckets follow, unselected. Matching ignores case.
                    if (String.IsNullOrEmpty(tmp))
                    {
                        if (SLMRegistry.SLMRegistryInformation.ServerBuckets.ContainsKey(kvp.Key))
                            foundBucket = true;

                        if (foundBucket == true)
                        {
                            List<string> serverBuckets = new List<string>(buckets);
                            List<string> registryBuckets = new List<string>(SLMRegistry.SLMRegistryInformation.ServerBuckets[kvp.Key]);

                            foreach (string registryBucket in registryBuckets)
                            {
                                if (!String.IsNullOrWhiteSpace(registryBucket) && serverBuckets.Any(serverBucket => registryBucket.Equals(serverBucket, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    // Names are lowered and then title-cased in the current
                                    // culture, so "MAIN POOL" shows as "Main Pool", and Apply
                                    // saves that form.
                                    string bucketName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(registryBucket.ToLower());
                                    svm.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = true } });
                                }
                            }

                            foreach (string serverBucket in serverBuckets.Where(sb => !String.IsNullOrWhiteSpace(sb) && registryBuckets.All(rb => !rb.Equals(sb, StringComparison.InvariantCultureIgnoreCase))))
                            {
                                string bucketName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(serverBucket.ToLower());
                                svm.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = false } });
                            }
                        }
                    }

                    // Only keys with more than one stored name get extra lines. A name equal to
                    // the shown name or IP, compared case-sensitively, is skipped.
                    if (kvp.Value.Count > 1)
                    {
                        string aliases = svm.ServerName;
                        string ipAdd = svm.ServerIP;
                        foreach (string alias in kvp.Value)
                        {
                            if (alias != svm.ServerName && alias != svm.ServerIP)
                            {
                                aliases = aliases + Environment.NewLine + "    " + alias;
                                ipAdd = ipAdd + Environment.NewLine;
                            }
                        }
                        svm.ServerName = aliases;
                        svm.ServerIP = ipAdd;
                    }
                    l_servers.Add(svm);
                }
                secServerInfo.Release();
                secServerInfo = null;
            }
            catch (Exception ex)
            {
                // The error shows in the status line. The completion handler still runs and lists
                // whatever entries were built before the exception.
                this.StatusErrorColor = Properties.Resources.StatusMessageColorError;
                this.ApplyChangesMessage = ex.ToString();
            }
        }

        /// <summary>
        /// A server whose bucket list can't be read (a non-empty error) offers its saved buckets
        /// instead and clears the error, so they stay selected and the next Apply keeps them.
        /// </summary>
        private static void OfferSavedBucketsIfUnread(string server, ref List<string> buckets, ref string error)
        {
            if (!String.IsNullOrEmpty(error) && SLMRegistry.SLMRegistryInformation.ServerBuckets.ContainsKey(server))
            {
                buckets = SLMRegistry.SLMRegistryInformation.ServerBuckets[server];
                error = "";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// _configuration is created in the constructor, so Equals always has a target. Assigning
        /// an equal model raises no notification.
        /// </summary>
        public Configuration Configuration
        {
            get { return _configuration; }
            set
            {
                if (!_configuration.Equals(value))
                {
                    _configuration = value;
                    RaisePropertyChanged("Configuration");
                }
            }
        }

        /// <summary>
        /// The list lives on the model. Its setter raises the change without comparing the old and
        /// new values.
        /// </summary>
        public ObservableCollection<ServerViewModel> Servers
        {
            get { return this.Configuration.Servers; }
            set
            {
                this.Configuration.Servers = value;
                RaisePropertyChanged("Servers");
            }
        }

        /// <summary>
        /// Compares with ordinal equality. Any change, including the clear after an add, enables
        /// Apply, clears the status, and sets the dirty flag.
        /// </summary>
        public string TxtAddServer
        {
            get { return _txtAddServer; }
            set
            {
                if (!String.Equals(_txtAddServer, value))
                {
                    _txtAddServer = value;
                    _enableApplyChanges = true;
                    this.ApplyChangesMessage = "";
                    RaisePropertyChanged("TxtAddServer");
                    IsDirtyFlag = true;
                }
            }
        }

        public string ApplyChangesMessage
        {
            get { return _applyChangesMessage; }
            set
            {
                if (_applyChangesMessage != value)
                {
                    _applyChangesMessage = value;
                    RaisePropertyChanged("ApplyChangesMessage");
                }
            }
        }
        
        public bool ChkIniStandalone
        {
            get { return this.Configuration.ChkIniStandalone; }
            set
            {
                if (this.Configuration.ChkIniStandalone != value)
                {
                    this.Configuration.ChkIniStandalone = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("ChkIniStandalone");
                }
            }
        }

        /// <summary>
        /// Negative values are dropped without a message, which keeps the lower bound at 0 for
        /// typed input as well as for the down button. A real change resets the status colour and
        /// enables Apply.
        /// </summary>
        public int ExpiryReminder
        {
            get { return this.Configuration.ExpiryReminder; }
            set
            {
                if (value < 0) return;

                if (this.Configuration.ExpiryReminder != value)
                {
                    this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;
                    this.Configuration.ExpiryReminder = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("ExpiryReminder");
                }
            }
        }

        public bool IsAbleToWriteToRegistry
        {
            get { return _isAbleToWriteToRegistry; }
            set
            {
                if (_isAbleToWriteToRegistry != value)
                {
                    _isAbleToWriteToRegistry = value;
                    RaisePropertyChanged("IsAbleToWriteToRegistry");
                }
            }
        }

        /// <summary>
        /// Enables Apply when the value changes but, unlike the logging flags below, leaves
        /// IsDirtyFlag untouched. ChkIniStandalone, ExpiryReminder, BroadcastInterval and the three
        /// name properties behave the same way.
        /// </summary>
        public bool ChkBroadcastInterval
        {
            get { return this.Configuration.ChkBroadcastInterval; }
            set
            {                
                if (this.Configuration.ChkBroadcastInterval != value)
                {
                    this.Configuration.ChkBroadcastInterval = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("ChkBroadcastInterval");
                }
            }
        }

        /// <summary>
        /// Negative values are dropped here as well, so the down button stops at 0, and a stored
        /// value that wrapped negative is ignored at load.
        /// </summary>
        public int BroadcastInterval
        {
            get { return this.Configuration.BroadcastInterval; }
            set
            {
                if (value < 0) return;
                {
                    if (this.Configuration.BroadcastInterval != value)
                    {
                        this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;
                        this.Configuration.BroadcastInterval = value;
                        _enableApplyChanges = true;
                        RaisePropertyChanged("BroadcastInterval");
                    }
                }
            }
        }

        /// <summary>
        /// This setter and the next four enable Apply and also set IsDirtyFlag when the value
        /// actually changes.
        /// </summary>
        public bool LogTimezoneInfo
        {
            get { return this.Configuration.LogTimezoneInfo; }
            set
            {
                
                if (this.Configuration.LogTimezoneInfo != value)
                {
                    this.Configuration.LogTimezoneInfo = value;
                    _enableApplyChanges = true;
                    IsDirtyFlag = true;
                    RaisePropertyChanged("LogTimezoneInfo");
                }
            }
        }

        public bool IgnoreLocalKeys
        {
            get { return this.Configuration.IgnoreLocalKeys; }
            set
            {
                if (this.Configuration.IgnoreLocalKeys != value)
                {
                    this.Configuration.IgnoreLocalKeys = value;
                    _enableApplyChanges = true;
                    IsDirtyFlag = true;
                    RaisePropertyChanged("IgnoreLocalKeys");
                }
            }
        }

        public bool SearchAtRuntime
        {
            get { return this.Configuration.SearchAtRuntime; }
            set
            {
                
                if (this.Configuration.SearchAtRuntime != value)
                {
                    this.Configuration.SearchAtRuntime = value;
                    _enableApplyChanges = true;
                    IsDirtyFlag = true;
                    RaisePropertyChanged("SearchAtRuntime");
                }
            }
        }

        public bool LogIPAddrs
        {
            get { return this.Configuration.LogIPAddrs; }
            set
            {
                
                if (this.Configuration.LogIPAddrs != value)
                {
                    this.Configuration.LogIPAddrs = value;
                    _enableApplyChanges = true;
                    IsDirtyFlag = true;
                    RaisePropertyChanged("LogIPAddrs");
                }
            }
        }

        public bool ProjectTracking
        {
            get { return this.Configuration.ProjectTracking; }
            set
            {
                if (this.Configuration.ProjectTracking != value)
                {
                    this.Configuration.ProjectTracking = value;
                    _enableApplyChanges = true;
                    IsDirtyFlag = true;
                    RaisePropertyChanged("ProjectTracking");
                }
            }
        }

        public bool EnableAddServer
        {
            get { return this.Configuration.EnableAddServer; }
            set
            {
                if (this.Configuration.EnableAddServer != value)
                {
                    this.Configuration.EnableAddServer = value;
                    RaisePropertyChanged("EnableAddServer");
                }
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF ask the commands again, so ExportSettings is
        /// enabled or disabled as soon as this changes.
        /// </summary>
        public bool EnableExport
        {
            get { return this.Configuration.EnableExport; }
            set
            {
                if (this.Configuration.EnableExport != value)
                {
                    this.Configuration.EnableExport = value;
                    RaisePropertyChanged("EnableExport");
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public bool IsPreloadingComplete
        {
            get { return _isPreloadingComplete; }
            set
            {
                if (_isPreloadingComplete != value)
                {
                    _isPreloadingComplete = value;
                    RaisePropertyChanged("IsPreloadingComplete");
                }
            }
        }

        /// <summary>
        /// Reads and writes the static registry info directly, not the Configuration model. An edit
        /// is therefore held there before Apply, which copies the same value back.
        /// </summary>
        public string ProjectName
        {
            get { return SLMRegistry.SLMRegistryInformation.strJobName; }

            set
            {
                if (SLMRegistry.SLMRegistryInformation.strJobName != value)
                {
                    SLMRegistry.SLMRegistryInformation.strJobName = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("ProjectName");
                }
            }
        }

        public string DepartmentName
        {
            get { return SLMRegistry.SLMRegistryInformation.strDepartmentName; }

            set
            {
                if (SLMRegistry.SLMRegistryInformation.strDepartmentName != value)
                {
                    SLMRegistry.SLMRegistryInformation.strDepartmentName = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("DepartmentName");
                }
            }
        }

        public string LocationName
        {
            get { return SLMRegistry.SLMRegistryInformation.strLocationName; }

            set
            {
                if (SLMRegistry.SLMRegistryInformation.strLocationName != value)
                {
                    SLMRegistry.SLMRegistryInformation.strLocationName = value;
                    _enableApplyChanges = true;
                    RaisePropertyChanged("LocationName");
                }
            }
        }

        /// <summary>
        /// Holds a Visibility name as text, "Visible" or "Collapsed", and is stored on the model.
        /// </summary>
        public string LoadingBarVisibility
        {
            get { return this.Configuration.LoadingBarVisibility; }
            set
            {
                if (this.Configuration.LoadingBarVisibility != value)
                {
                    this.Configuration.LoadingBarVisibility = value;
                    RaisePropertyChanged("LoadingBarVisibility");
                }
            }
        }

        public ServerViewModel SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                if (_selectedServer != value)
                {
                    _selectedServer = value;
                    RaisePropertyChanged("SelectedServer");
                }
            }
        }

        public string AreArrowsVis
        {
            get { return _areArrowsVis; }
            set
            {
                if (_areArrowsVis != value)
                {
                    _areArrowsVis = value;
                    RaisePropertyChanged("AreArrowsVis");
                }
            }
        }

        /// <summary>
        /// Replacing the collection also asks WPF to re-query the commands.
        /// </summary>
        public ObservableCollection<string> ColInitOutPutValue
        {
            get { return _colInitOutPutValue;  }
            set 
            {
                if (_colInitOutPutValue != value)
                {
                    _colInitOutPutValue = value;
                    RaisePropertyChanged("ColInitOutPutValue");
                    CommandManager.InvalidateRequerySuggested();
                }
                
            }
         }

        public string InitLicensesOutputStatusMsg
        {
            get { return _initLicensesOutputStatusMsg; }
            set
            {
                if (_initLicensesOutputStatusMsg != value)
                {
                    _initLicensesOutputStatusMsg = value;
                    RaisePropertyChanged("InitLicensesOutputStatusMsg");
                }
            }
        }

        public string InitLicenseDetailsWindowVis
        {
            get { return _initLicenseDetailsWindowVis; }
            set 
            {
                if (_initLicenseDetailsWindowVis != value)
                {
                    _initLicenseDetailsWindowVis = value;
                    RaisePropertyChanged("InitLicenseDetailsWindowVis");
                }
            }
        }

        public string StatusErrorColor
        {
            get { return _statusErrorColor; }
            set 
            {
                if(_statusErrorColor != value)
                {
                    _statusErrorColor = value;
                    RaisePropertyChanged("StatusErrorColor");
                }
            }
        }
        /// <summary>
        /// A plain auto-property that raises no change notification. Setters and commands set it
        /// true, and the constructor, load completion and apply completion clear it.
        /// </summary>
        public bool IsDirtyFlag { get; set; }
        /// <summary>
        /// Only set to true in this class, after a successful add. It makes every later apply in
        /// this session force a license update.
        /// </summary>
        public bool AnyServersAdded { get; set; }
        public bool ResolveServerNames
        {
            get { return _resolveServerNames; }
            set
            {
                if (_resolveServerNames != value)
                {
                    _resolveServerNames = value;
                    RaisePropertyChanged("ResolveServerNames");
                }
            }
        }

        #region UI Wiring

        /// <summary>
        /// This DispatcherTimer constructor starts the timer at once. With a zero interval and
        /// ApplicationIdle priority, the tick runs only after the dispatcher has finished its
        /// pending work, such as rendering the window.
        /// </summary>
        private void WindowLoadedExecute()
        {
            dTimer = new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
        }

        private bool CanWindowLoadedExecute()
        {
            return true;
        }

        /// <summary>
        /// Each read returns a new RelayCommand. This is the same for every command property below
        /// except CmdShowInitLicenseDetailsWindow.
        /// </summary>
        public ICommand WindowLoaded
        {
            get
            {
                return new RelayCommand(WindowLoadedExecute, CanWindowLoadedExecute);
            }
        }

        /// <summary>
        /// The wait cursor stays until AddServerbw_RunWorkerCompleted resets it. No cursor is set
        /// when the worker is already busy.
        /// </summary>
        private void AddServerExecute()
        {
            if (!AddServerbw.IsBusy)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                AddServerbw.RunWorkerAsync();
            }
        }

        private bool CanAddServerExecute()
        {
            // False until the first server load finishes, and again while the timer tick restarts
            // loading.
            return EnableAddServer;
        }

        public ICommand AddServer
        {
            get
            {
                return new RelayCommand(AddServerExecute, CanAddServerExecute);
            }
        }

        /// <summary>
        /// Removing a server that is not in the list changes nothing in the list, but it still
        /// enables Apply and sets the dirty flag.
        /// </summary>
        private void RemoveServerExecute(ServerViewModel server)
        {
            if (this.Servers == null) return;
            this.Servers.Remove(server);
            IsDirtyFlag = true;
            _enableApplyChanges = true;
        }

        private bool CanRemoveServerExecute()
        {
            return IsAbleToWriteToRegistry;
        }

        public ICommand RemoveServer
        {
            get
            {
                return new RelayCommand<ServerViewModel>(RemoveServerExecute, CanRemoveServerExecute);
            }
        }

        private void ExpireNumClickUpExecute()
        {
                // No upper bound is applied. The setter only refuses negative values.
                ExpiryReminder = ExpiryReminder + 1;
                IsDirtyFlag = true;

        }

        private bool CanExpireNumClickUpExecute()
        {
            return true;
        }

        public ICommand ExpireNumClickUp
        {
            get
            {
                return new RelayCommand(ExpireNumClickUpExecute, CanExpireNumClickUpExecute);
            }
        }

        private void ExpireNumClickDownExecute()
        {
            ExpiryReminder = ExpiryReminder - 1;
            IsDirtyFlag = true;
        }

        /// <summary>
        /// Disabled at 0, so the setter's refusal of negatives is not normally reached from this
        /// button.
        /// </summary>
        private bool CanExpireNumClickDownExecute()
        {
            if (ExpiryReminder > 0)
                return true;
            return false;
        }

        public ICommand ExpireNumClickDown
        {
            get
            {
                return new RelayCommand(ExpireNumClickDownExecute, CanExpireNumClickDownExecute);
            }
        }

        private void BroadcastNumClickUpExecute()
        {
            // Same rules as the expiry buttons: no upper bound going up, and no step below 0 going
            // down.
            BroadcastInterval = BroadcastInterval + 1;
            IsDirtyFlag = true;
            
        }

        private bool CanBroadcastNumClickUpExecute()
        {
            return true;
        }

        public ICommand BroadcastNumClickUp
        {
            get
            {
                return new RelayCommand(BroadcastNumClickUpExecute, CanBroadcastNumClickUpExecute);
            }
        }

        private void BroadcastNumClickDownExecute()
        {
            BroadcastInterval = BroadcastInterval - 1;
            IsDirtyFlag = true;
            
        }

        private bool CanBroadcastNumClickDownExecute()
        {
            if (BroadcastInterval > 0)
                return true;
            return false;
        }

        public ICommand BroadcastNumClickDown
        {
            get
            {
                return new RelayCommand(BroadcastNumClickDownExecute, CanBroadcastNumClickDownExecute);
            }
        }

        private void ApplyChangesExecute()
        {
            if (!ApplyChangesbw.IsBusy)
            {
                ApplyChangesbw.RunWorkerAsync();
            }
        }

        private bool CanApplyChangesExecute()
        {
            // The flag is a plain field. It is set by edits and load completion and cleared by
            // apply completion and the timer tick.
            if (_enableApplyChanges == true)
                return true;
            return false;
        }

        public ICommand ApplyChanges
        {
            get
            {
                return new RelayCommand(ApplyChangesExecute, CanApplyChangesExecute);
            }
        }

        private void FinishExecute()
        {
           
            // The help window is closed before CloseRequest is raised, so a subscriber that closes
            // the window does not leave help open.
            PerformCloseHelp();

            if (this.CloseRequest != null)
            {

                this.CloseRequest(this, new EventArgs());
            }
        }

        private bool CanFinishExecute()
        {
            if (_enableFinish == true)
                return true;
            return false;
        }

        public ICommand Finish
        {
            get
            {
                return new RelayCommand(FinishExecute, CanFinishExecute);
            }
        }

        private void ExportSettingsExecute()
        {
            this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;
            this.ApplyChangesMessage = "Exporting registry settings please wait...";
            string fileName = "SLM_Configuration";
            // Export runs regedit twice into temp files whose names include the current ticks:
            // first the Wow6432Node key, then the native key. The two are merged into the chosen
            // file, and then deleted.
            string tempPath = Environment.GetEnvironmentVariable("TEMP");
            // This first temp name is taken before the prompts, so its tick value is older than
            // the one chosen after the save dialog closes.
            string slmRegistryFile1 = tempPath + "\\" + fileName + DateTime.Now.Ticks.ToString() + ".reg";
            if (System.Windows.Forms.MessageBox.Show("This will export Registry settings, continue?", "SLM Configuration",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == Forms.DialogResult.Yes)
            {
                // The native key is written to slmRegistryFile1 and the Wow6432Node key to
                // tempPath64. The Wow6432Node export goes first in the merged file.
                string fileFor32BitSlmRegistry = "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\BelneLia\\SLM\\Configuration\"";
                string fileFor64BitSlmRegistry = "\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\BelneLia\\SLM\\Configuration\"";
                SaveFileDialog sf = new System.Windows.Forms.SaveFileDialog();
                sf.FileName = fileName;
                sf.DefaultExt = ".reg";
                sf.Filter = "Registry files|*.reg";
                if (sf.ShowDialog() == Forms.DialogResult.OK)
                {
                    string tempPath64 = tempPath + "\\" + fileName + DateTime.Now.Ticks.ToString() + ".reg";
                    // If a file with that name already exists, a new tick value is taken for it.
                    if (System.IO.File.Exists(tempPath64))
                    {
                        tempPath64 = tempPath + "\\" + fileName + DateTime.Now.Ticks.ToString() + ".reg";
                    }
                    ExportRegistryPathData(fileFor64BitSlmRegistry, tempPath64);
                    // If the earlier name is taken, a one-second wait makes the next tick value
                    // differ before the name is chosen again.
                    if (System.IO.File.Exists(slmRegistryFile1))
                    {
                        System.Threading.Thread.Sleep(1000);
                        slmRegistryFile1 = tempPath + "\\" + fileName + DateTime.Now.Ticks.ToString() + ".reg";
                    }
                    ExportRegistryPathData(fileFor32BitSlmRegistry, slmRegistryFile1);

                    string[] linesTextsForSLMBitReg = null;
                    string[] linesTextsForSLMReg = null;

                    // An export that produced no file, because regedit failed or the key is
                    // missing, is skipped in the merge.
                    if(System.IO.File.Exists(tempPath64))
                    {
                        linesTextsForSLMBitReg = System.IO.File.ReadAllLines(tempPath64);
                    }
                    if(System.IO.File.Exists(slmRegistryFile1)){
                        linesTextsForSLMReg = System.IO.File.ReadAllLines(slmRegistryFile1);
                    }

                    // CreateText replaces any existing file at the chosen path.
                    using (System.IO.StreamWriter file = System.IO.File.CreateText(sf.FileName))
                    {
                        if(linesTextsForSLMBitReg != null)
                        {
                            foreach (var itemForSlmBit in linesTextsForSLMBitReg)
                            {
                                file.WriteLine(itemForSlmBit);
                            }
                        }
                        if(linesTextsForSLMReg != null)
                        {
                            // Starts at the second line, because a regedit export begins with a
                            // header line. The merged file then keeps only the first export's
                            // header.
                            for (int item = 1; item < linesTextsForSLMReg.Length; item++)
                            {
                                file.WriteLine(linesTextsForSLMReg[item]);
                            }
                        }
                    }
                    // File.Delete does not throw for a file that does not exist, so a skipped
                    // export does not stop this cleanup.
                    System.IO.File.Delete(tempPath64);
                    System.IO.File.Delete(slmRegistryFile1);
                    this.StatusErrorColor = Properties.Resources.StatusMessageColorBlue;
                    this.ApplyChangesMessage = "Registry export completed successfully...";
                }
                else
                {
                    // The save dialog answers OK or Cancel, so this is a cancel: the export ends
                    // with no message, as when the first question is answered No.
                    this.ApplyChangesMessage = "";
                }
            }       
            else
                this.ApplyChangesMessage = "";
        }

        private void ExportRegistryPathData(string regKeyPath, string filePath)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            try
            {
                proc.StartInfo.FileName = "regedit.exe";
                proc.StartInfo.UseShellExecute = false;
                proc = System.Diagnostics.Process.Start("regedit.exe", "/e \"" + filePath + "\" " + regKeyPath);
                if (proc != null)
                    proc.WaitForExit();
            }
            finally
            {
                if (proc != null)
                    proc.Dispose();
            }

        }

        private bool CanExportSettingsExecute()
        {
            return EnableExport;
        }

        public ICommand ExportSettings
        {
            get
            {
                return new RelayCommand(ExportSettingsExecute, CanExportSettingsExecute);
            }
        }


        /// <summary>
        /// The selection is removed and inserted one place earlier, so an entry at index 2 moves to
        /// index 1. temp keeps the reference, and the selection is set again so the moved entry
        /// stays selected.
        /// </summary>
        private void MoveServerUpExecute()
        {
            int index = Servers.IndexOf(SelectedServer);
            ServerViewModel temp = SelectedServer;
            Servers.Remove(SelectedServer);
            Servers.Insert(index - 1, temp);
            _enableApplyChanges = true;
            IsDirtyFlag = true;
            SelectedServer = temp;
        }

        /// <summary>
        /// Disabled with no selection or when the selection is first. A selection that is not in
        /// the list gives index -1 and passes this check.
        /// </summary>
        private bool CanMoveServerUpExecute()
        {
            if (Servers == null)
                return false;

            if (Servers.Count < 1 || _selectedServer == null || Servers.IndexOf(_selectedServer) == 0)
                return false;
            return true;

        }

        public ICommand MoveServerUp
        {
            get
            {
                return new RelayCommand(MoveServerUpExecute, CanMoveServerUpExecute);
            }
        }


        private void MoveServerDownExecute()
        {
            // Mirror of MoveServerUpExecute: an entry at index 1 moves to index 2.
            int index = Servers.IndexOf(SelectedServer);
            ServerViewModel temp = SelectedServer;
            Servers.Remove(SelectedServer);
            Servers.Insert(index + 1, temp);
            _enableApplyChanges = true;
            IsDirtyFlag = true;
            SelectedServer = temp;
        }

        private bool CanMoveServerDownExecute()
        {
            if (Servers == null)
                return false;

            // Disabled when the selection is last. Count less than 1 with a non-null selection is
            // covered by the earlier checks.
            if (Servers.Count < 1 || _selectedServer == null || Servers.IndexOf(_selectedServer) == Servers.Count - 1)
                return false;
            return true;

        }

        public ICommand MoveServerDown
        {
            get
            {
                return new RelayCommand(MoveServerDownExecute, CanMoveServerDownExecute);
            }
        }

        #region Help Events

        /// <summary>
        /// A help topic that fails to open and a thrown exception both end in a stop-icon message
        /// box, and neither ends the application.
        /// </summary>
        public void PerformShowHelp()
        {
            try
            {
                if (!slmHtmlHelp.OpenHelpTopic())
                {
                    System.Windows.Forms.MessageBox.Show( slmHtmlHelp.GetHelpError(), "SLM Configuration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex)
            {
                 System.Windows.Forms.MessageBox.Show( ex.Message, "SLM Configuration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Called when help window needs to be closed.
        /// </summary>
        public void PerformCloseHelp()
        {
            try
            {
                slmHtmlHelp.CloseHelpWindow();
            }
            catch (Exception ex)
            {
                // Also runs from the finalizer, where a failure to close help shows this box too.
                System.Windows.Forms.MessageBox.Show(ex.Message, "SLM Configuration", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        public bool CanPerformShowHelp()
        {
            return true;
        }



        public System.Windows.Input.ICommand ShowHelpCommand
        {
            get { return new RelayCommand(PerformShowHelp, CanPerformShowHelp); }
        }

        #endregion

        #region Button Commands

        /// <summary>
        /// Unlike the other commands, this one is built once and cached in the field.
        /// </summary>
        public ICommand CmdShowInitLicenseDetailsWindow
        {
            get
            {
                if (_cmdShowInitLicenseDetailsWindow == null)
                {
                    _cmdShowInitLicenseDetailsWindow = new RelayCommand(ShowInitLicenseDetailsWindow, IsShowInitLicenseDetailsWindowEnabled);
                }
                return _cmdShowInitLicenseDetailsWindow;
            }
        }

        private bool IsShowInitLicenseDetailsWindowEnabled()
        {
            return true;
        }

        /// <summary>
        /// Each call opens a new, non-modal window owned by the main window. The field keeps only
        /// the latest one.
        /// </summary>
        private void ShowInitLicenseDetailsWindow()
        {
            initLicenseWindow = new InitLicense();
            initLicenseWindow.Owner = Application.Current.MainWindow;
            initLicenseWindow.Show();
        }

        #endregion


        #endregion

        #endregion
        #region Misc

        /// <summary>
        /// Lets callers outside the WindowLoaded binding start the same delayed load.
        /// </summary>
        public void ForceWindowLoaded()
        {
            WindowLoadedExecute();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the load start only once per timer.
            dTimer.Stop();

            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            // RunWorkerCompleted is posted back to this UI thread, so it cannot run before the
            // lines below have disabled the commands. The completion handler then turns them back
            // on.
            bw.RunWorkerAsync();

            EnableAddServer = false;
            EnableExport = false;
            // Setting ProjectTracking off also sets the dirty flag. bw_RunWorkerCompleted restores
            // the stored value and clears the flag.
            ProjectTracking = false;
            IsPreloadingComplete = false;
            _enableApplyChanges = false;
        }

        public void EnableApplyChanges()
        {
            _enableApplyChanges = true;
        }

        /// <summary>
        /// Synchronous version of the server load that adds to Servers on the calling thread. It
        /// keeps the server's bucket order, and a bucket is selected when the registry's saved list
        /// contains it, with exact case. It also records each bucket in AllBuckets. Unlike
        /// bw_DoWork, a failed name or IP lookup is used as it comes back, with no fallback to the
        /// key.
        /// </summary>
        public void PopulateServers()
        {
            SecServerInfo secServerInfo = new SecServerInfo();
            string aliases, ipAddresses, tmp;

            bool foundBucket = false;
            ServerViewModel svm;
            foreach (KeyValuePair<string, List<string>> kvp in SLMRegistry.SLMRegistryInformation.RedunServers)
            {
                foundBucket = false;

                if (DnsHelper.IsValidIPAddress(kvp.Key))
                {
                    svm = new ServerViewModel(this) { Server = new Server { ServerName = DnsHelper.GetHostName(kvp.Key), ServerIP = kvp.Key } };
                }
                else
                {
                    svm = new ServerViewModel(this) { Server = new Server { ServerName = kvp.Key, ServerIP = DnsHelper.GetIPAddress(kvp.Key) } };
                }
                List<string> buckets = new List<string>();
                tmp = "";
                secServerInfo.GetBucketList(kvp.Key, ref buckets, ref tmp);
                OfferSavedBucketsIfUnread(kvp.Key, ref buckets, ref tmp);

                if (String.IsNullOrEmpty(tmp))
                {
                    if (SLMRegistry.SLMRegistryInformation.ServerBuckets.ContainsKey(kvp.Key))
                        foundBucket = true;

                    foreach (string bucketName in buckets)
                    {
                        if (foundBucket == true && bucketName != "")
                        {
                            if (SLMRegistry.SLMRegistryInformation.ServerBuckets[kvp.Key].Contains(bucketName))
                            {
                                svm.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = true } });
                            }
                            else
                            {
                                svm.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = false } });
                            }
                        }
                        else if (bucketName != "")
                        {
                            svm.Buckets.Add(new BucketViewModel(this) { Bucket = new Bucket { BucketName = bucketName, Selected = false } });
                        }

                        if (bucketName != "" && !SLMRegistry.SLMRegistryInformation.AllBuckets.Contains(bucketName))
                        {
                            SLMRegistry.SLMRegistryInformation.AllBuckets.Add(bucketName);
                        }
                    }
                }

                // Stored aliases are appended as in bw_DoWork: four spaces on each name line and a
                // matching blank line in the IP.
                if (kvp.Value.Count > 1)
                {
                    aliases = svm.ServerName;
                    ipAddresses = svm.ServerIP;
                    foreach (string alias in kvp.Value)
                    {
                        if (alias != svm.ServerName && alias != svm.ServerIP)
                        {
                            aliases = aliases + Environment.NewLine + "    " + alias;
                            ipAddresses = ipAddresses + Environment.NewLine;
                        }

                    }
                    svm.ServerName = aliases;
                    svm.ServerIP = ipAddresses;
                }

                this.Servers.Add(svm);
            }
            secServerInfo.Release();
            secServerInfo = null;
        }

        public void ForceUpdateIniList()
        {
            // Raises the change without replacing the collection, so bindings read
            // ColInitOutPutValue again.
            RaisePropertyChanged("ColInitOutPutValue");
        }
        #endregion
    }
}
