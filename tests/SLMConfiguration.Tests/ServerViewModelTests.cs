/*
 * Checks ServerViewModel's three-state AllBucketsSelected: true when every bucket is ticked, false
 * when none is, and null for a mix and for an empty list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SLMConfiguration.Model;
using SLMConfiguration.ViewModel;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class ServerViewModelTests
    {
        private static ServerViewModel ServerWithBuckets(params bool[] ticked)
        {
            // The buckets get no ConfigurationViewModel. Only setting Selected through
            // BucketViewModel would reach it, and these tests never do that.
            var buckets = ticked.Select(selected => new BucketViewModel(null) { Bucket = new Bucket { BucketName = "Default", Selected = selected } });
            return new ServerViewModel("licsrv", "licsrv.example.com", new ObservableCollection<BucketViewModel>(buckets));
        }

        [Fact]
        public void AllBucketsSelectedIsTrueForAllFalseForNoneAndNullOtherwise()
        {
            Assert.True(ServerWithBuckets(true, true).AllBucketsSelected);
            Assert.False(ServerWithBuckets(false, false).AllBucketsSelected);
            Assert.Null(ServerWithBuckets(true, false).AllBucketsSelected);
            Assert.Null(ServerWithBuckets().AllBucketsSelected);
        }
    }
}
