/*
 * Wraps a licensing COM server object so the configuration tool can check out and validate a
 * license, list commuter licenses, buckets and redundant servers, and read the configured and
 * broadcast server lists. The server object is created lazily inside a registry bracket: the
 * current values under the configuration key are saved, broadcasts are suppressed, searching all
 * buckets and ignoring local servers are switched on, and the server list may be replaced by one
 * forced server. The object is then constructed and the saved values are written back in a finally
 * block. Methods that take a server name store it in m_ForceServer, which only affects the next
 * construction. Cached objects are dropped through Release, the finalizer, or inside
 * VerifyLicenseCheckoutOnServer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using BelneLia.SLM.SLMCommute.Log;
using Microsoft.Win32;

namespace SLMConfiguration.Model
{
    public class SecServerInfo
    {
        private const string m_SlmConfigKey = @"SOFTWARE\BELNELIA\SLM\Configuration";
        private const string m_SuppressBroadcasts = "SuppressBroadcasts";
        private const string m_SearchAllBuckets = "SearchAllBuckets";
        private const string m_IgnoreLocal = "IgnoreLocal";
        /// <summary>
        /// Cached server object, created by the MySecServer getter and set back to null whenever it
        /// is released, so the next access builds a new one under the registry bracket.
        /// </summary>
        volatile private Interop.SECSERVEROBJECTLib.SecServer _mySecServer;
        private const string UNIFIED_POOL_LICENSE_NAME = "SLM_Pool";
        /// <summary>
        /// Server name written as the only entry of the Servers subkey while the object is created;
        /// an empty value leaves the server list as it is. Setting it has no effect on an object
        /// that is already cached.
        /// </summary>
        private string m_ForceServer = "";

        protected Interop.SECSERVEROBJECTLib.SecServer MySecServer
        {
            get
            {
                // The whole bracket runs only on the first access, or after the cached object has
                // been released.
                if (_mySecServer == null)
                {
                    bool disabledBroadcasts = false;
                    bool enabledSearchAllBuckets = false;
                    int originalSearchAllBucketsValue = 0;
                    int originalSuppressBroadcasts = 0;
                    int originalIgnoreLocalValue = 0;
                    List<string> originalServers = new List<string>();
                    try
                    {
                        // If reading the server list throws, the finally block still runs with the
                        // empty list, so the Servers subkey is recreated with no entries.
                        originalServers = GetOriginalServers();
                        originalSuppressBroadcasts = GetOriginalDWORDKeyValue(m_SuppressBroadcasts);
                        originalSearchAllBucketsValue = GetOriginalDWORDKeyValue(m_SearchAllBuckets);
                        originalIgnoreLocalValue = GetOriginalDWORDKeyValue(m_IgnoreLocal);
                        // A value already equal to 1 is left alone and not rolled back. A missing
                        // value reads as -1, so it gets set to 1 here and is then deleted again by
                        // the rollback.
                        if (originalSuppressBroadcasts != 1)
                        {
                            disabledBroadcasts = DisableServerBroadcasts();
                        }
                        if (originalSearchAllBucketsValue != 1)
                        {
                            enabledSearchAllBuckets = EnableSearchAllBuckets();
                        }

                        if (!string.IsNullOrEmpty(m_ForceServer))
                        {
                            SetForceServer(m_ForceServer);
                        }

                        EnableIgnoreLocalKey();

                        // If construction throws, the exception reaches the caller after the
                        // finally block, the field stays null, and the next access retries the
                        // whole bracket.
                        _mySecServer = new Interop.SECSERVEROBJECTLib.SecServer();
                    }
                    finally
                    {
                        // Broadcasts and search-all are restored only when this call changed them.
                        // IgnoreLocal and the server list are always rewritten, because they are
                        // changed on every pass.
                        if (disabledBroadcasts)
                        {
                            RollbackOriginalDWORDKeyValue(m_SuppressBroadcasts, originalSuppressBroadcasts);
                        }
                        if (enabledSearchAllBuckets)
                        {
                            RollbackOriginalDWORDKeyValue(m_SearchAllBuckets, originalSearchAllBucketsValue);
                        }
                        RollbackOriginalDWORDKeyValue(m_IgnoreLocal, originalIgnoreLocalValue);
                        RollbackOriginalServers(originalServers);
                    }
                }
                return _mySecServer;
            }

        }

        public SecServerInfo()
        {

        }

        ~SecServerInfo()
        {
            if (_mySecServer != null)
            {
                Marshal.ReleaseComObject(_mySecServer);
                _mySecServer = null;
            }

            if (_iCommute != null)
            {
                Marshal.ReleaseComObject(_iCommute);
                _iCommute = null;
            }
        }

        public void Release()
        {
            if (_mySecServer != null)
            {
                Marshal.ReleaseComObject(_mySecServer);
                _mySecServer = null;
            }

            if (_iCommute != null)
            {
                Marshal.ReleaseComObject(_iCommute);
                _iCommute = null;
            }
        }

        /// <summary>
        /// Interface view of the same COM object as _mySecServer, obtained by a cast rather than by
        /// a separate creation.
        /// </summary>
        private Interop.SECSERVEROBJECTLib.ICSSCommute _iCommute = null;
        protected Interop.SECSERVEROBJECTLib.ICSSCommute ICommute
        {
            get
            {
                if (_iCommute == null)
                {
                    // The cast goes through MySecServer, so the first access to ICommute can
                    // trigger the registry bracket and the object construction.
                    _iCommute = (Interop.SECSERVEROBJECTLib.ICSSCommute)MySecServer;
                }

                return _iCommute;
            }
        }

        /// <summary>
        /// errstr is filled by the server object; this wrapper adds no checking of its own.
        /// </summary>
        public void InitStandaloneSystem(string licName, string licVer, ref string errstr)
        {
            this.MySecServer.InitStandaloneSystem(licName, licVer, ref errstr);
        }

        /// <summary>
        /// Uses a fresh server object of its own instead of the cached one, so no registry values
        /// are changed here. Any exception, including a malformed entry, empties the result and
        /// puts the exception message in error.
        /// </summary>
        public List<License> GetCommuterLicenses(string server, ref string error)
        {
            List<License> list = new List<License>();

            try
            {
                Interop.SECSERVEROBJECTLib.SecServer mysecserver = new Interop.SECSERVEROBJECTLib.SecServer();
                Interop.SECSERVEROBJECTLib.ICSSCommute comm = (Interop.SECSERVEROBJECTLib.ICSSCommute)mysecserver;
                string licenses = "";
                // The "no-net" name is matched case-insensitively and returns a plain comma list
                // of names; each name is given the bucket "Default".
                if (server.Equals("no-net", StringComparison.OrdinalIgnoreCase))
                {
                    licenses = comm.GetServerLicenseList("no-net");
                    if (!string.IsNullOrEmpty(licenses))
                    {
                        foreach (string license in licenses.Split(','))
                        {
                            License license1 = new License();
                            license1.LicenseName = license;
                            license1.IssuingBucket = "Default";
                            list.Add(license1);
                        }
                    }
                }
                else
                {
                    // error gets whatever status string the server returns, even when licenses are
                    // also returned.
                    error = comm.GetCommuterLicensesOnServer(server, out licenses);
                    if (!string.IsNullOrEmpty(licenses))
                    {
                        foreach (string license in licenses.Split(','))
                        {
                            // Entries are pipe-separated and fields 1 and 2 are used: "x|FeatA|3"
                            // becomes name FeatA, bucket 3. An entry with fewer than three fields
                            // throws IndexOutOfRangeException, which the catch turns into an empty
                            // list.
                            string[] data = license.Split('|');
                            License license1 = new License();
                            license1.LicenseName = data[1];
                            license1.IssuingBucket = data[2];
                            list.Add(license1);
                        }
                    }
                }

                if (mysecserver != null)
                {
                    Marshal.ReleaseComObject(mysecserver);
                    mysecserver = null;
                }

                if (comm != null)
                {
                    Marshal.ReleaseComObject(comm);
                    comm = null;
                }

                return list;
            }
            catch (Exception e)
            {
                error = e.Message;
                return new List<License>();
            }
        }

        /// <summary>
        /// Returns an empty string when checkout succeeds; otherwise it returns the checkout error
        /// text or an exception message.
        /// </summary>
        public string VerifyLicenseCheckoutOnServer(string strServer)
        {
            Interop.SECSERVEROBJECTLib.SecServer mysecserver = new Interop.SECSERVEROBJECTLib.SecServer();
            // Set before any object is rebuilt, so the MySecServer access further down constructs
            // its object with only strServer in the Servers subkey.
            m_ForceServer = strServer;
            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");
            string errstr;
            Interop.SECSERVEROBJECTLib.LicenseImportance_enum importance = Interop.SECSERVEROBJECTLib.LicenseImportance_enum.liNotCritical;
            string licenseProfile = "SLM_LicenseProfile";
            string user = string.Empty;
            //Ensure the server object created is using the selected -new- configured server
            //(e.g. Change server or after security)
            int duration = 0;//default duration - see SecServer.cpp - CheckoutLicense
            try
            {
                // The state of the ICommute and MySecServer objects are not guaranteed when securing due to unknown variance
                // in the lifetime of these COM objects. By releasing the COM objects, we ensure that a new COM object will be 
                // created when the refreshed server list is loaded and the server are attempted to be contacted.
                if (_mySecServer != null)
                {
                    Marshal.ReleaseComObject(_mySecServer);
                    _mySecServer = null;
                }

                if (_iCommute != null)
                {
                    Marshal.ReleaseComObject(_iCommute);
                    _iCommute = null;
                }
                int pulKey;
                //CheckoutLicense will ensure the appropriate SecServer.cpp singleton is created..

                errstr = mysecserver.CheckoutLicense(licenseProfile, user, out pulKey, null, importance);
                // Any non-empty string counts as a failure; the license is then neither validated
                // nor released, and errstr is returned as is.
                if (errstr != string.Empty)
                {
                    Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "CheckoutLicense ERROR:" + errstr, "ERROR");
                }
                else
                {
                    // MySecServer is null at this point, so this access rebuilds the object under
                    // the forced-server bracket before validating.
                    Interop.SECSERVEROBJECTLib.LicenseValidation_enum myvalidation = MySecServer.ValidateLicense(pulKey, duration);
                    // Any result other than the enum's default value is logged as validated; the
                    // outcome is only traced and does not change the return value.
                    if (myvalidation != default(Interop.SECSERVEROBJECTLib.LicenseValidation_enum))
                    {
                        Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceInfo, "License Validated ", "INFO");
                    }
                    // The license key is released through both the rebuilt object and the local
                    // one.
                    MySecServer.ReleaseLicense(pulKey);
                    mysecserver.ReleaseLicense(pulKey);

                    // The rebuilt object is discarded so later calls create a new one under the
                    // current registry settings. _iCommute is only cleared, because it was already
                    // released before checkout.
                    Marshal.ReleaseComObject(_mySecServer);
                    _mySecServer = null;
                    _iCommute = null;
                }

            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + e.Message, "ERROR");
                errstr = e.Message;
            }

            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "EXIT", "VERBOSE");

            return errstr;

        }

        /// <summary>
        /// On success, buckets is replaced by "Default" followed by the server's numeric buckets
        /// sorted as numbers. When the server returns nothing, the caller's list keeps its contents
        /// with "Default" added at the front.
        /// </summary>
        public void GetBucketList(string server, ref List<string> buckets, ref string error)
        {

            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");

            // Only affects ICommute if the object is created by this call; an object that is
            // already cached keeps the server list it was built with.
            m_ForceServer = server;
            string default_bucket = "Default";
            List<int> ibuckets = new List<int>();
            int j = 0;

            try
            {
                string strbuckets = "";
                error = this.ICommute.GetBucketListOnServer(server, out strbuckets);
                if (!string.IsNullOrEmpty(strbuckets))
                {
                    buckets = strbuckets.Split(',').ToList();
                    foreach (string bucket in buckets)
                    {
                        if (!string.IsNullOrEmpty(bucket))
                        {
                            // Each entry must parse as a 16-bit integer (-32768 to 32767). Text
                            // that is not a number, or a value out of that range, throws and lands
                            // in the catch with buckets possibly half rebuilt.
                            ibuckets.Insert(j, Convert.ToInt16(bucket));
                            j++;
                        }
                    }
                    // Sorting as integers gives a numeric order: "10,2,1" becomes 1,2,10 rather
                    // than the string order "1","10","2".
                    ibuckets.Sort();
                    buckets.Clear();
                    j = 0;
                    foreach (int bucket in ibuckets)
                    {
                        string sBucket = bucket.ToString();
                        if (!string.IsNullOrEmpty(sBucket))
                        {
                            buckets.Insert(j, sBucket);
                            j++;
                        }
                    }
                }
                // With the example above the final list is Default, 1, 2, 10.
                buckets.Insert(0, default_bucket);

            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + e.Message, "ERROR");
                System.Windows.MessageBox.Show("In 6 - " + e.Message);
                System.Windows.MessageBox.Show("In 7 - " + e.InnerException);
                System.Windows.MessageBox.Show("In 8 - " + e.StackTrace);
                System.Windows.MessageBox.Show("In 9 - " + error);
            }

        }

        /// <summary>
        /// isRedund is reset to false first and is set to true only when redundServer ends up
        /// non-empty.
        /// </summary>
        public void GetRedundantServerList(string server, ref bool isRedund, ref string leaderServer, ref List<string> redundServer, ref string error)
        {
            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");

            m_ForceServer = server;
            string redunddata = "";
            isRedund = false;

            try
            {
                error = this.ICommute.GetRedunServers(server, out leaderServer, out redunddata);
                // The split happens only when both a leader and a member list come back. Otherwise
                // redundServer keeps whatever the caller passed in, so a non-empty incoming list
                // still makes isRedund true.
                if (!string.IsNullOrEmpty(leaderServer) && !string.IsNullOrEmpty(redunddata))
                {
                    redundServer = redunddata.Split(',').ToList();
                }
                // A null redundServer throws ArgumentNullException here; the catch only traces it,
                // leaving isRedund false.
                if (redundServer.Any())
                {
                    isRedund = true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + e.Message, "ERROR");
            }
        }

        /// <summary>
        /// The error text from the server is received but not returned; callers only see the array.
        /// </summary>
        public string[] GetConfiguredServers()
        {
            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");

            string errstr = "";
            try
            {
                string serverarray = this.ICommute.GetConfiguredServerList(out errstr);
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceInfo, "configservers:" + serverarray, "INFO");


                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "EXIT", "VERBOSE");

                char[] comma = new char[1] { ',' };
                // An empty list string still splits into one empty element, while a null string
                // throws and yields an empty array.
                return serverarray.Split(comma);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + e.Message, "ERROR");
                return new String[0];
            }
        }

        /// <summary>
        /// Returns null both when there are no broadcast servers and on error, so callers must
        /// check for null before using the result.
        /// </summary>
        public string[] GetBroadcastServers()
        {
            Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");
            try
            {
                string serverArray = this.ICommute.GetBroadcastServerList();


                if (!String.IsNullOrEmpty(serverArray))
                {
                    Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceInfo, "broadcastservers:" + serverArray, "INFO");


                    Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "EXIT", "VERBOSE");

                    char[] comma = new char[1] { ',' };
                    return serverArray.Split(comma);
                }
                return null;
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + e.Message, "ERROR");
                return null;
            }
        }

        #region Original Server Settings

        /// <summary>
        /// This method gets the original value of a DWORD setting in the configuration key.
        /// </summary>
        private int GetOriginalDWORDKeyValue(string originalKey)
        {
            // Returns -1 when the key or the value is missing or cannot be parsed. A missing value
            // makes ToString throw, and the catch maps that to -1, which the rollback methods
            // treat as "delete this value".
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, RegistryKeyPermissionCheck.Default);
                    if (regKey != null)
                    {
                        //Check if expected keys are in the registry.
                        string registryValue = regKey.GetValue(originalKey).ToString();
                        if (registryValue != null)
                        {
                            regKey.Close();
                            return int.Parse(registryValue);
                        }
                        regKey.Close();
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Same rule as RollbackOriginalDWORDKeyValue, fixed to the SuppressBroadcasts value: -1
        /// deletes it, any other number is written back as a DWORD.
        /// </summary>
        private void RollbackServerBroadcastKeyValue(int originalValue)
        {
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, true);
                    if (regKey != null)
                    {
                        if (originalValue != -1)
                        {
                            regKey.SetValue(m_SuppressBroadcasts, originalValue, RegistryValueKind.DWord);
                            regKey.Close();
                        }
                        else
                        {
                            regKey.DeleteValue(m_SuppressBroadcasts);
                            regKey.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Errors are swallowed, so a rollback that fails, for example deleting a value that does
        /// not exist or lacking write access, leaves the registry as it is without telling the
        /// caller.
        /// </summary>
        private void RollbackOriginalDWORDKeyValue(string keyValue, int originalValue)
        {
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, true);
                    if (regKey != null)
                    {
                        // -1 means the value did not exist before the bracket, so deleting it
                        // restores that state instead of writing -1 into the key.
                        if (originalValue != -1)
                        {
                            regKey.SetValue(keyValue, originalValue, RegistryValueKind.DWord);
                            regKey.Close();
                        }
                        else
                        {
                            regKey.DeleteValue(keyValue);
                            regKey.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true whenever no exception occurs; the getter uses that flag to decide whether
        /// to restore the original value.
        /// </summary>
        private bool DisableServerBroadcasts()
        {
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, true);
                    if (regKey != null)
                    {
                        regKey.SetValue(m_SuppressBroadcasts, 1, RegistryValueKind.DWord);
                        regKey.Close();
                        return true;
                    }
                    else
                    {
                        // When the configuration key is missing, Registry.SetValue with the full
                        // path creates the key and writes the value.
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\BELNELIA\SLM\Configuration", m_SuppressBroadcasts, 1, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as DisableServerBroadcasts for SearchAllBuckets; false, returned only on an
        /// exception, means no rollback is done for this value.
        /// </summary>
        private bool EnableSearchAllBuckets()
        {
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, true);
                    if (regKey != null)
                    {
                        regKey.SetValue(m_SearchAllBuckets, 1, RegistryValueKind.DWord);
                        regKey.Close();
                        return true;
                    }
                    else
                    {
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\BELNELIA\SLM\Configuration", m_SearchAllBuckets, 1, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern again for IgnoreLocal. Its result is ignored by the getter, which always
        /// restores this value.
        /// </summary>
        private bool EnableIgnoreLocalKey()
        {
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    RegistryKey regKey = localMachine.OpenSubKey(m_SlmConfigKey, true);
                    if (regKey != null)
                    {
                        regKey.SetValue(m_IgnoreLocal, 1, RegistryValueKind.DWord);
                        regKey.Close();
                        return true;
                    }
                    else
                    {
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\BELNELIA\SLM\Configuration", m_IgnoreLocal, 1, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the current entries of the Servers subkey in the order given by
        /// SLMRegistry.InNumberOrder, so RollbackOriginalServers can rewrite them in the same
        /// order. It returns an empty list when the subkey is missing.
        /// </summary>
        private List<string> GetOriginalServers()
        {
            List<string> originalListOfServer = new List<string>();
            using (RegistryKey localMachine = Registry.LocalMachine)
            {
                RegistryKey regKey = localMachine.OpenSubKey(@"SOFTWARE\BELNELIA\SLM\Configuration\Servers", RegistryKeyPermissionCheck.ReadSubTree);
                if (regKey != null)
                {
                    //Check if expected keys are in the registry.
                    string[] keyValues = regKey.GetValueNames();
                    keyValues = SLMRegistry.InNumberOrder(keyValues);
                    foreach (var keyValue in keyValues)
                    {
                        // A zero-length name is the key's unnamed default value, which is not a
                        // server entry.
                        if (keyValue.Length > 0)
                        {
                            string serverName = regKey.GetValue(keyValue).ToString();
                            originalListOfServer.Add(serverName);
                        }
                    }

                    regKey.Close();
                }
            }
            return originalListOfServer;
        }

        /// <summary>
        /// Replaces the Servers subkey with a single value "1" holding m_ForceServer; the field is
        /// written, not the parameter, and the getter passes the field anyway. Any exception is
        /// only written to the console.
        /// </summary>
        private void SetForceServer(string server)
        {
            RegistryKey localMachine = Registry.LocalMachine;

            try
            {


                // false means no exception when the subkey does not exist; a subkey that has child
                // keys still throws and skips the rewrite.
                localMachine.DeleteSubKey(@"SOFTWARE\BELNELIA\SLM\Configuration\Servers", false);

                RegistryKey regKey = localMachine.CreateSubKey(@"SOFTWARE\BELNELIA\SLM\Configuration\Servers", RegistryKeyPermissionCheck.Default);
                regKey?.SetValue("1", m_ForceServer, RegistryValueKind.String);
                regKey?.Close();

            }
            catch (Exception e)
            {

                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Rebuilds the Servers subkey from scratch and numbers the entries from 1. Original names
        /// with gaps such as "1","3" come back as "1","2" with the same servers in the same order.
        /// </summary>
        private void RollbackOriginalServers(List<string> servers)
        {
            using (RegistryKey localMachine = Registry.LocalMachine)
            {

                try
                {

                    localMachine.DeleteSubKey(@"SOFTWARE\BELNELIA\SLM\Configuration\Servers", false);
                    RegistryKey regKey = localMachine.CreateSubKey(@"SOFTWARE\BELNELIA\SLM\Configuration\Servers", RegistryKeyPermissionCheck.Default);
                    int i = 1;
                    foreach (string server in servers)
                    {
                        regKey?.SetValue(i.ToString(), server, RegistryValueKind.String);
                        i++;
                    }
                    regKey?.Close();
                }
                catch (Exception e)
                {

                    Console.WriteLine(e);
                }
            }
        }
        #endregion
    }
}
