/*
 * With no licence server answering, SecServerInfo's checkout check on a server must return an
 * error that names SLM_LicenseProfile.
 */
using SLMConfiguration.Model;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class SecServerInfoTests : MachineStateTest
    {
        [Fact]
        public void VerifyLicenseCheckoutOnServerHandsBackTheRefusal()
        {
            string error = new SecServerInfo().VerifyLicenseCheckoutOnServer("licsrv");

            Assert.Contains("SLM_LicenseProfile", error);
        }
    }
}
