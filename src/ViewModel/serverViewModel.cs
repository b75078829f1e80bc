/*
 * Exposes a Model.Server to bindings: name, IP and buckets read and write straight through to it
 * and raise change notifications, including for the derived Header. Commands move the selected
 * bucket within Server.Buckets and then call the owning ConfigurationViewModel to enable applying
 * changes. Moves are only enabled when registry writing is allowed. The two constructors without a
 * ConfigurationViewModel leave that flag false, so their move commands stay disabled.
 * AllBucketsSelected folds the bucket flags into a tri-state value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SLMConfiguration.Model;
using System.Windows;
using System.Windows.Controls;


namespace SLMConfiguration.ViewModel
{
    public class ServerViewModel : ObservableObject
    {
        public ServerViewModel()
        {
            _server = new Model.Server();
        }
        /// <summary>
        /// The registry-write flag is read once here, so later changes on cvm are not picked up.
        /// </summary>
        public ServerViewModel(ConfigurationViewModel cvm)
        {
            _server = new Model.Server();
            _cvm = cvm;
            IsAbleToWriteToRegistry = cvm.IsAbleToWriteToRegistry;
        }
        public ServerViewModel(string serverName, string serverIP, ObservableCollection<BucketViewModel> buckets)
        {
            _server = new Server() { ServerName = serverName, ServerIP = serverIP };
            _server.Buckets = buckets;
        }
        public ServerViewModel(string serverName, string serverIP, ObservableCollection<BucketViewModel> buckets, ConfigurationViewModel cvm)
        {
            _server = new Server() { ServerName = serverName, ServerIP = serverIP };
            _server.Buckets = buckets;
            _cvm = cvm;
            IsAbleToWriteToRegistry = cvm.IsAbleToWriteToRegistry;
        }

        private Model.Server _server;
        private BucketViewModel _selectedBucket;
        private ConfigurationViewModel _cvm;
        private bool _isAbleToWriteToRegistry;

        public bool IsAbleToWriteToRegistry
        {
            get { return _isAbleToWriteToRegistry; }
            set
            {
                _isAbleToWriteToRegistry = value;
                RaisePropertyChanged("IsAbleToWriteToRegistry");
            }
        }

        public Server Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
                RaisePropertyChanged("Server");
            }
        }

        ObservableCollection<BucketViewModel> _buckets = new ObservableCollection<BucketViewModel>();

        public ObservableCollection<BucketViewModel> Buckets
        {
            // Creates an empty collection on first read, so callers never get null.
            get
            {
                if (Server.Buckets == null)
                {
                    Server.Buckets = new ObservableCollection<BucketViewModel>();
                }
                return Server.Buckets;
            }
            set
            {
                if (Server.Buckets != value)
                {
                    Server.Buckets = value;
                    RaisePropertyChanged("Buckets");
                }
            }
        }

        public string ServerName
        {
            get
            {
                return Server.ServerName;
            }
            set
            {
                if (Server.ServerName != value)
                {
                    Server.ServerName = value;
                    RaisePropertyChanged("ServerName");
                    // Header is built from ServerName, so it is notified as well.
                    RaisePropertyChanged("Header");
                }
            }
        }
        public string ServerIP
        {
            get
            {
                return Server.ServerIP;
            }
            set
            {
                if (Server.ServerIP != value)
                {
                    Server.ServerIP = value;
                    RaisePropertyChanged("ServerIP");
                    RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Built from the current ServerName and ServerIP on every read.
        /// </summary>
        public string Header { get { return "Buckets for:" + Environment.NewLine + ServerName + " " + Environment.NewLine + "(" + ServerIP + ")"; } }

        public BucketViewModel SelectedBucket
        {
            get { return _selectedBucket; }
            set
            {
                _selectedBucket = value;
                RaisePropertyChanged("SelectedBucket");
            }
        }
        /// <summary>
        /// Example traces: [true, false] sets both flags, giving null; [true, true] gives true;
        /// [false] gives false. An empty list leaves both flags false, so they match and the result
        /// is null.
        /// </summary>
        public Boolean? AllBucketsSelected
        {
            get
            {
                bool alltrue = false;
                bool allfalse = false;
                foreach (var item in Server.Buckets)
                {
                    if (item.Selected)
                    {
                        alltrue = true;
                    }
                    else
                    {
                        allfalse = true;
                    }
                }
                if (alltrue == allfalse) { return null; }
                return alltrue;
            }
            set
            {
                // The assigned value is ignored. From null or false every bucket is selected; from
                // true every bucket is cleared. No notification is raised here;
                // RaisePropertyChangedAllBucketsSelected raises it separately.
                var state = AllBucketsSelected;
                foreach (var item in Server.Buckets)
                {
                    if (state == null || state == false)
                    {
                        item.Selected = true;
                        continue;
                    }
                    item.Selected = false;
                }
            }
        }
        public void RaisePropertyChangedAllBucketsSelected()
        {
            RaisePropertyChanged("AllBucketsSelected");
        }
        private void UpdateServerNameExecute()
        {

        }

        private bool CanUpdateServerNameExecute()
        {
            return true;
        }

        public ICommand UpdateServerName
        {
            get
            {
                // Each read returns a new RelayCommand instance.
                return new RelayCommand(UpdateServerNameExecute, CanUpdateServerNameExecute);
            }
        }

        private void ShowBucketsExecute()
        {
            if (ServerName == null) return;
            // Keeps the part before the first line break or comma. For example, "srvA" + NewLine +
            // "srvB" becomes "srvA,srvB" and then "srvA". A name with no separator is used
            // unchanged.
            string serverNameToDisplay = ServerName.Replace(Environment.NewLine, ",");
            
            string[] returnNames = serverNameToDisplay.Split(new char[] { ',' });
            if (returnNames.Length > 1)
            {
                serverNameToDisplay = returnNames[0];
            }
            else
            {
                serverNameToDisplay = ServerName;
            }
            string serverIPToDisplay = ServerIP;
            serverIPToDisplay = serverIPToDisplay.Replace(Environment.NewLine, "");
            LicenseBuckets lb = new LicenseBuckets(serverNameToDisplay, serverIPToDisplay, Buckets, _cvm)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = App.Current.MainWindow
            };
            // Blocks until the dialog closes.
            lb.ShowDialog();
        }

        private bool CanShowBucketsExecute()
        {
            return true;
        }

        public ICommand ShowBuckets
        {
            get
            {
                return new RelayCommand(ShowBucketsExecute, CanShowBucketsExecute);
            }
        }

        private void MoveBucketUpExecute()
        {
            // Example: [A,B,C] with C selected at index 2. Removing C gives [A,B], and inserting
            // at index 1 gives [A,C,B].
            int index = Buckets.IndexOf(SelectedBucket);
            BucketViewModel bvm = SelectedBucket;
            Buckets.Remove(SelectedBucket);
            Buckets.Insert(index - 1, bvm);
            // Setting SelectedBucket again raises its change notification after the collection
            // edits.
            SelectedBucket = bvm;

            _cvm.EnableApplyChanges();
        }

        private bool CanMoveBucketUpExecute()
        {
            if (Buckets.Count < 1) return false;
            if (_selectedBucket == null) return false;
            // This check keeps index - 1 at zero or above.
            if (Buckets.IndexOf(_selectedBucket) == 0) return false;
            if (!IsAbleToWriteToRegistry) return false;
            return true;
        }

        public ICommand MoveBucketUp
        {
            get
            {
                return new RelayCommand(MoveBucketUpExecute, CanMoveBucketUpExecute);
            }
        }

        private void MoveBucketDownExecute()
        {

            int index = Buckets.IndexOf(SelectedBucket);
            BucketViewModel bvm = SelectedBucket;
            Buckets.Remove(SelectedBucket);
            // The index is taken before removal. Example: [A,B,C] with A selected at index 0.
            // Removing A gives [B,C], and inserting at index 1 gives [B,A,C].
            Buckets.Insert(index + 1, bvm);
            SelectedBucket = bvm;

            _cvm.EnableApplyChanges();
        }

        private bool CanMoveBucketDownExecute()
        {
            if (Buckets.Count < 1) return false;
            if (_selectedBucket == null) return false;
            // Excluding the last item keeps index + 1 within the shortened list. From count n,
            // index is at most n-2, and after removal the insert position is at most n-1, which is
            // the new count.
            if (Buckets.IndexOf(_selectedBucket) == Buckets.Count - 1) return false;
            if (!IsAbleToWriteToRegistry) return false;
            return true;
        }

        public ICommand MoveBucketDown
        {
            get
            {
                return new RelayCommand(MoveBucketDownExecute, CanMoveBucketDownExecute);
            }
        }
    }
}
