/*
 * Round-trips XmlHelper's files through the data folders that MachineStateTest cleans: the licence
 * initialisation record, the server list in the settings file, and the licence list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SLMConfiguration.Model;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class XmlHelperTests : MachineStateTest
    {
        [Fact]
        public void TheInitialisationRecordKeepsASuccessAndLetsAFailureBeTriedAgain()
        {
            XmlHelper.SerializeInitLicsToXML(new List<InitLicenseInfo>
            {
                new InitLicenseInfo { LicName = "SLM_A", Bucket = "Default", Status = "Success" },
                new InitLicenseInfo { LicName = "SLM_B", Bucket = "Default", Status = "Checkout refused" }
            });
            // The record read back is expected to hold only the success, and WasLicenseInited to
            // match the bucket name regardless of case, so "default" finds "Default".
            List<InitLicenseInfo> record = XmlHelper.DeserializeInitLicFromXML();
            var registry = new SLMRegistry();

            Assert.True(registry.WasLicenseInited("SLM_A", "default", record));
            Assert.False(registry.WasLicenseInited("SLM_B", "default", record));
            Assert.False(registry.WasLicenseInited("SLM_C", "default", record));
            Assert.Equal(new[] { "SLM_A:Default:Success" }, record.Select(i => i.LicName + ":" + i.Bucket + ":" + i.Status));
        }

        [Fact]
        public void SaveServerXMLWritesTheNamesAndReplacesTheEarlierList()
        {
            XmlHelper.SaveServerXML(new List<Server> { new Server { ServerName = "old" } });
            // The second save must replace the first rather than add to it, leaving one Servers
            // element, and the server with an empty name is left out.
            XmlHelper.SaveServerXML(new List<Server> { new Server { ServerName = "alpha" }, new Server { ServerName = "" }, new Server { ServerName = "beta" } });

            XDocument settings = XDocument.Load(XmlHelper.GetSLMCommuteSetting());
            Assert.Single(settings.Descendants("Servers"));
            Assert.Equal(new[] { "alpha", "beta" }, settings.Descendants("Server").Select(s => (string)s.Attribute("ServerName")));
        }

        [Fact]
        public void TheLicenceListRoundsThroughLicensesXml()
        {
            XmlHelper.SerializeToXML(new List<License> { new License("SLM_A") { IssuingBucket = "2" } });

            License license = XmlHelper.DeserializeFromXML().Single();
            Assert.Equal("SLM_A", license.LicenseName);
            Assert.Equal("2", license.IssuingBucket);

            // Once the file is deleted, reading is expected to give an empty list rather than
            // fail.
            XmlHelper.DeleteXMLFile();
            Assert.Empty(XmlHelper.DeserializeFromXML());
        }
    }
}
