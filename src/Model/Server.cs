/*
 * A configured server's name and address, with the bucket view models shown for it and no change
 * notification.
 */
using System.Collections.ObjectModel;
using SLMConfiguration.ViewModel;

namespace SLMConfiguration.Model
{
    public class Server
    {
        public string ServerName { get; set; }

        public string ServerIP { get; set; }

        public ObservableCollection<BucketViewModel> Buckets { get; set; }
    }
}
