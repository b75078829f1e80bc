/*
 * Holds the settings and the server list as plain auto-properties that raise no change
 * notifications, so bindings learn of a change only through whatever wraps this object. Apart from
 * LoadingBarVisibility, each property starts at its type's default: Servers is null until
 * assigned, the numbers are zero and the flags false.
 */
using System.Collections.ObjectModel;
using SLMConfiguration.ViewModel;

namespace SLMConfiguration.Model
{
    /// <summary>
    /// The state behind ConfigurationViewModel's properties.
    /// </summary>
    public class Configuration
    {
        public ObservableCollection<ServerViewModel> Servers { get; set; }

        public int ExpiryReminder { get; set; }

        public bool ChkIniStandalone { get; set; }

        public bool ChkBroadcastInterval { get; set; }

        public int BroadcastInterval { get; set; }

        public bool LogTimezoneInfo { get; set; }

        public bool IgnoreLocalKeys { get; set; }

        public bool SearchAtRuntime { get; set; }

        public bool LogIPAddrs { get; set; }

        public bool ProjectTracking { get; set; }

        public bool EnableAddServer { get; set; }

        public bool EnableExport { get; set; }

        /// <summary>
        /// "Visible" while the saved servers load, until bw_RunWorkerCompleted collapses it.
        /// </summary>
        public string LoadingBarVisibility { get; set; } = "Visible";
    }
}
