// Stand-in for the licence manager's COM library (Interop.SECSERVEROBJECTLib), which is not on this
// machine. It is the client of a licence server that reaches none: every checkout and standalone
// initialisation is refused with a message, and each query of a server answers with an error text
// and no data. Its configured servers are the values of the Servers key as they stood when the
// object was created; no server broadcasts.
using System.Collections.Generic;
using Microsoft.Win32;

namespace Interop.SECSERVEROBJECTLib
{
    public enum LicenseImportance_enum
    {
        liNotCritical
    }

    /// <summary>
    /// The default value means the licence was not validated.
    /// </summary>
    public enum LicenseValidation_enum
    {
    }

    public interface ICSSCommute
    {
        string GetServerLicenseList(string server);
        string GetCommuterLicensesOnServer(string server, out string licenses);
        string GetBucketListOnServer(string server, out string buckets);
        string GetRedunServers(string server, out string leaderServer, out string redundantServers);
        string GetConfiguredServerList(out string error);
        string GetBroadcastServerList();
    }

    public class SecServer : ICSSCommute
    {
        private const string ServersKey = @"SOFTWARE\BELNELIA\SLM\Configuration\Servers";

        private readonly List<string> _configuredServers = new List<string>();

        public SecServer()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServersKey))
            {
                if (key != null)
                {
                    foreach (string name in key.GetValueNames())
                    {
                        _configuredServers.Add(key.GetValue(name).ToString());
                    }
                }
            }
        }

        private static string NoAnswer(string server)
        {
            return "The licence server " + server + " did not answer: no licence manager is installed on this machine.";
        }

        public void InitStandaloneSystem(string licName, string licVer, ref string errstr)
        {
            errstr = "Standalone initialisation of " + licName + " refused: no licence manager is installed on this machine.";
        }

        public string CheckoutLicense(string licenseName, string user, out int key, object reserved, LicenseImportance_enum importance)
        {
            key = 0;
            return "Checkout of " + licenseName + " refused: no licence server among (" + string.Join(",", _configuredServers) + ") answered.";
        }

        /// <summary>
        /// No key is ever checked out, so none validates.
        /// </summary>
        public LicenseValidation_enum ValidateLicense(int key, int duration)
        {
            return default(LicenseValidation_enum);
        }

        public void ReleaseLicense(int key)
        {
        }

        public string GetServerLicenseList(string server)
        {
            return string.Empty;
        }

        public string GetCommuterLicensesOnServer(string server, out string licenses)
        {
            licenses = string.Empty;
            return NoAnswer(server);
        }

        public string GetBucketListOnServer(string server, out string buckets)
        {
            buckets = string.Empty;
            return NoAnswer(server);
        }

        public string GetRedunServers(string server, out string leaderServer, out string redundantServers)
        {
            leaderServer = string.Empty;
            redundantServers = string.Empty;
            return NoAnswer(server);
        }

        public string GetConfiguredServerList(out string error)
        {
            error = string.Empty;
            return string.Join(",", _configuredServers);
        }

        public string GetBroadcastServerList()
        {
            return string.Empty;
        }
    }
}
