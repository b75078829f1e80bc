/*
 * Wraps a Bucket model for binding and passes reads and writes through to it, so Bucket must be
 * set before BucketName or Selected is read. A real change of Selected raises PropertyChanged and
 * then calls the owning ConfigurationViewModel's EnableApplyChanges. Setting the same value does
 * neither.
 */
using SLMConfiguration.Model;

namespace SLMConfiguration.ViewModel
{
    /// <summary>
    /// A server's bucket as the bucket dialog shows it; ticking it enables Apply.
    /// </summary>
    public class BucketViewModel : ObservableObject
    {
        private readonly ConfigurationViewModel _cvm;

        public BucketViewModel(ConfigurationViewModel cvm)
        {
            _cvm = cvm;
        }

        public Bucket Bucket { get; set; }

        public string BucketName
        {
            get { return Bucket.BucketName; }
        }

        public bool Selected
        {
            get { return Bucket.Selected; }
            set
            {
                if (Bucket.Selected != value)
                {
                    Bucket.Selected = value;
                    RaisePropertyChanged("Selected");
                    _cvm.EnableApplyChanges();
                }
            }
        }
    }
}
