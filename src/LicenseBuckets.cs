/*
 * A WPF window that lists a server's license buckets. Each constructor loads the XAML, builds a
 * ServerViewModel from the arguments it received, and sets it as the DataContext so the bindings
 * read from it. The handlers close the window, forward a select-all change to the view model, and
 * look up named parts of each column header's template.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using SLMConfiguration.ViewModel;

using Rectangle = System.Windows.Shapes.Rectangle;

namespace SLMConfiguration
{
    /// <summary>
    /// Interaction logic for LicenseBuckets.xaml
    /// </summary>
    public partial class LicenseBuckets : Window
    {
        /// <summary>
        /// The view model behind the bindings and handlers, assigned by every constructor.
        /// </summary>
        ServerViewModel _vm;

        public LicenseBuckets()
        {
            InitializeComponent();
            _vm = new ServerViewModel();
            this.DataContext = _vm;
        }
        public LicenseBuckets(string serverName, string serverIP, ObservableCollection<BucketViewModel> buckets)
        {
            InitializeComponent();
            _vm = new ServerViewModel(serverName,serverIP,buckets);
            this.DataContext = _vm;
        }
        public LicenseBuckets(string serverName, string serverIP, ObservableCollection<BucketViewModel> buckets, ConfigurationViewModel cvm)
        {
            InitializeComponent();
            _vm = new ServerViewModel(serverName, serverIP, buckets,cvm);
            this.DataContext = _vm;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void NotifyAllBucketsSelectedOfPropChanged(object sender, RoutedEventArgs e)
        {
            // Makes the view model raise its change notification for the all-buckets-selected
            // state, so bound controls read it again.
            _vm.RaisePropertyChangedAllBucketsSelected();
        }

        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler only acts when the sender is a column header.
            GridViewColumnHeader columnHeader = sender as GridViewColumnHeader;

            if (columnHeader != null)
            {
                // A part is null when the template has no element with that name or it is of
                // another type, so each part is touched only if found.
                Border borderHeader = columnHeader.Template.FindName("HeaderBorder", columnHeader) as Border;
                Border borderSeparator = columnHeader.Template.FindName("HeaderHoverBorder", columnHeader) as Border;
                Rectangle highlighter = columnHeader.Template.FindName("UpperHighlight", columnHeader) as Rectangle;

                if (borderHeader != null)
                {
                    borderHeader.Background = borderHeader.Background; // Column headers background
                }

                if (borderSeparator != null)
                {
                    borderSeparator.BorderBrush = borderSeparator.BorderBrush; // header divider line
                }
           
                if (highlighter != null)
                {
                    highlighter.Visibility = highlighter.Visibility; // highlight overlay
                }
            }
        }
    }
}
