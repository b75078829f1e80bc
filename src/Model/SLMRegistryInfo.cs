/*
 * Declares the settings record plus the two enums its fields use. As a struct it is copied on each
 * assignment, so a value read out of SLMRegistry.SLMRegistryInformation is a snapshot, and the
 * tests change fields through that static directly. Its lists and dictionaries are references,
 * though, so a copy shares them with the original.
 */
using System.Collections.Generic;

namespace SLMConfiguration.Model
{
    public enum LICENSING_TYPE
    {
        LT_UNDEFINED
    }

    public enum SERVERSTATUS
    {
    }

    /// <summary>
    /// The SLM client settings as SLMRegistry loads them from, and writes them to, the registry.
    /// </summary>
    public struct SLMRegistryInfo
    {
        /// <summary>
        /// The tests expect the inverse of the no-net value: no-net 1 gives 0, while no-net 0 or no
        /// key at all gives 1.
        /// </summary>
        public uint dwConnectedToNetwork;
        public uint dwUnifiedEmulation;
        public uint dwUnifiedCompatibility;
        public uint dwLockMask;
        public uint dwLockCriteria;
        public uint dwProjectTracking;
        public uint dwBroadcastServer;
        public uint dwBroadcastInterval;
        public uint dwLogTimeZoneInformation;
        public uint dwLogIPAddresses;
        public uint dwRandomServer;
        public uint dwIgnoreLocalKey;
        public uint dwAllowRemoteSession;
        public uint dwUseAEALicense;
        public uint dwUseAETLicense;
        public uint dwUseSLMLicense;
        public uint dwSearchALLBuckets;
        public uint dwUsageLogInterval;

        public string strLockType;
        public string strJobName;
        public string strDepartmentName;
        public string strLocationName;
        public string strExpirationRemindDays;

        public bool bConfigureAdvanceSettings;
        public bool bUseLicensingTypeSettingsPresent;
        public bool bInitStandaloneLicenses;
        public bool resolveServerName;

        public LICENSING_TYPE ltLicenseType;

        public List<string> Servers;
        public List<string> AllBuckets;
        public Dictionary<string, List<string>> ServerBuckets;
        /// <summary>
        /// Keyed by the first name of each comma list under Servers. For example, "alpha,beta"
        /// gives alpha mapped to alpha and beta, and Servers then holds only alpha.
        /// </summary>
        public Dictionary<string, List<string>> RedunServers;
        public Dictionary<string, SERVERSTATUS> ServerStatus;
    }
}
