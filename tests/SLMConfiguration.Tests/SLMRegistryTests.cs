/*
 * Drives SLMRegistry.LoadSLMRegistryInformation from values written by SetValues and reads the
 * result from the static SLMRegistryInformation. That static outlives each test, so tests about
 * defaults first plant contrary values to prove the load overwrites them. The cases cover a full
 * set of settings, the inverted no-net flag, ResolveServerName, an absent key, a value that is no
 * number, and AddControlLicenses.
 */
using System.Collections.Generic;
using SLMConfiguration.Model;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class SLMRegistryTests : MachineStateTest
    {
        // As SLMRegistry names them.
        private const string ServersKey = "SOFTWARE\\\\Belnelia\\\\SLM\\\\Configuration\\\\Servers";
        private const string BucketsKey = "SOFTWARE\\\\Belnelia\\\\SLM\\\\Configuration\\\\Buckets";

        /// <summary>
        /// The instance is discarded because the load writes into the static, and the struct is
        /// returned as a copy.
        /// </summary>
        private static SLMRegistryInfo Load()
        {
            new SLMRegistry().LoadSLMRegistryInformation();
            return SLMRegistry.SLMRegistryInformation;
        }

        [Fact]
        public void LoadReadsTheSettingsTheServersAndTheirBuckets()
        {
            SetValues(ConfigurationKey, "no-net", 1, "SuppressBroadcasts", 1, "BroadcastInterval", 5, "SuppressTimeZone", 1,
                "SuppressIP", 0, "IgnoreLocal", 1, "EnableProjectTracking", 1,
                "JobName", "Job", "DepartmentName", "Department", "LocationName", "Location", "SLMREMINDERDAYS", "30");
            // Each Servers value is a comma list led by its main server. "alpha,beta" yields
            // server alpha with the group alpha, beta, and "gamma" yields gamma alone, so Servers
            // ends up holding only the first names.
            SetValues(ServersKey, "1", "alpha,beta", "2", "gamma");
            // Bucket values are keyed by server name and split on commas, so "1,2" becomes alpha's
            // buckets 1 and 2.
            SetValues(BucketsKey, "alpha", "1,2");

            SLMRegistryInfo info = Load();

            Assert.Equal(0u, info.dwConnectedToNetwork);
            Assert.Equal(1u, info.dwBroadcastServer);
            Assert.Equal(5u, info.dwBroadcastInterval);
            Assert.Equal(1u, info.dwLogTimeZoneInformation);
            Assert.Equal(0u, info.dwLogIPAddresses);
            Assert.Equal(1u, info.dwIgnoreLocalKey);
            Assert.Equal(1u, info.dwProjectTracking);
            Assert.Equal(new[] { "Job", "Department", "Location", "30" },
                new[] { info.strJobName, info.strDepartmentName, info.strLocationName, info.strExpirationRemindDays });
            Assert.True(info.resolveServerName);
            Assert.Equal(new[] { "alpha", "gamma" }, info.Servers);
            Assert.Equal(new[] { "alpha", "beta" }, info.RedunServers["alpha"]);
            Assert.Equal(new[] { "gamma" }, info.RedunServers["gamma"]);
            Assert.Equal(new[] { "1", "2" }, info.ServerBuckets["alpha"]);
        }

        [Fact]
        public void NoNetZeroMeansConnectedToNetwork()
        {
            SetValues(ConfigurationKey, "no-net", 0);

            Assert.Equal(1u, Load().dwConnectedToNetwork);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void ResolveServerNameIsOnlyOnForOne(int value, bool resolve)
        {
            // The field is preset to the opposite of the expected result, so a load that left it
            // untouched would fail.
            SLMRegistry.SLMRegistryInformation.resolveServerName = !resolve;
            SetValues(ConfigurationKey, "ResolveServerName", value);

            Assert.Equal(resolve, Load().resolveServerName);
        }

        [Fact]
        public void WithNoKeyTheLoadLeavesTheDefaults()
        {
            // These stale values prove the load resets the fields when the key is absent. The
            // expected defaults are 1 for the network and SLM licence flags, "60" reminder days,
            // an empty job name and empty collections.
            SLMRegistry.SLMRegistryInformation.dwConnectedToNetwork = 0;
            SLMRegistry.SLMRegistryInformation.strExpirationRemindDays = "5";
            SLMRegistry.SLMRegistryInformation.Servers = new List<string> { "stale" };

            SLMRegistryInfo info = Load();

            Assert.Equal(1u, info.dwConnectedToNetwork);
            Assert.Equal(1u, info.dwUseSLMLicense);
            Assert.Equal("60", info.strExpirationRemindDays);
            Assert.Equal("", info.strJobName);
            Assert.Empty(info.Servers);
            Assert.Empty(info.ServerBuckets);
        }

        [Fact]
        public void AValueThatIsNoNumberStopsTheLoadThere()
        {
            // SuppressBroadcasts holds text where a number is read. The assertions expect no-net,
            // read before it, to take effect, while JobName and the servers, read after it, do
            // not.
            SetValues(ConfigurationKey, "no-net", 1, "SuppressBroadcasts", "often", "JobName", "Job");
            SetValues(ServersKey, "1", "alpha");

            SLMRegistryInfo info = Load();

            Assert.Equal(0u, info.dwConnectedToNetwork);
            Assert.Equal("", info.strJobName);
            Assert.Empty(info.Servers);
        }

        [Fact]
        public void AddControlLicensesAddsTheThreeControlLicences()
        {
            // The three control licences are expected after what the list already holds, in this
            // order.
            var licenses = new List<License> { new License("SLM_A") };

            new SLMRegistry().AddControlLicenses(licenses);

            Assert.Equal(new[] { "SLM_A", "SLM_Suite", "SLM_Pool", "SLM_LicenseProfile" }, licenses.ConvertAll(l => l.LicenseName));
        }
    }
}
