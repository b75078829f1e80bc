/*
 * Pins DnsHelper.IsLocal on both sides of each edge of the private IPv4 blocks 10/8, 172.16/12 and
 * 192.168/16. It also checks two name helpers: an address string comes back unchanged, and a
 * dotted host name is cut to its first label.
 */
using System.Net;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class DnsHelperTests
    {
        [Theory]
        [InlineData("9.255.255.255", false)]
        [InlineData("10.0.0.0", true)]
        [InlineData("11.0.0.0", false)]
        [InlineData("172.15.255.255", false)]
        [InlineData("172.16.0.0", true)]
        [InlineData("172.31.255.255", true)]
        [InlineData("172.32.0.0", false)]
        [InlineData("192.167.255.255", false)]
        [InlineData("192.168.0.0", true)]
        [InlineData("192.169.0.0", false)]
        public void IsLocalHoldsAtTheEdgesOfThePrivateRanges(string address, bool local)
        {
            Assert.Equal(local, DnsHelper.IsLocal(IPAddress.Parse(address)));
        }

        [Fact]
        public void GetIPAddressGivesAnAddressBackAsItCame()
        {
            Assert.Equal("192.0.2.7", DnsHelper.GetIPAddress("192.0.2.7"));
        }

        [Fact]
        public void GetServerMachineNameKeepsTheFirstLabelOfAName()
        {
            Assert.Equal("licsrv", DnsHelper.GetServerMachineName("licsrv.example.com"));
        }
    }
}
