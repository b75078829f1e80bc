/*
 * Walks HtmlHelp.OpenHelpTopic through registry and file states added one at a time, asserting the
 * error each stage gives. The stages are no setup key, a setup key with no values, the common
 * folder but no product values, all product values but no library file, and an unsigned library
 * file. Every stage returns false, and IsHelpAccessed stays false.
 */
using System.IO;
using SLMConfiguration.Model;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class HtmlHelpTests : MachineStateTest
    {
        // As HtmlHelp names them.
        private const string SetupKey = @"SOFTWARE\BelneLia\Setup\";
        private const string ProductKey = @"SOFTWARE\BelneLia\SLM Configuration Wizard\";

        [Fact]
        public void OpenHelpTopicTellsWhatIsMissingInTurn()
        {
            var help = new HtmlHelp();
            Assert.False(help.OpenHelpTopic());
            Assert.Equal("SLM Configuration Help files not found on this system.", help.GetHelpError());

            // A fresh random folder serves as both the common folder and the help folders, so the
            // test controls whether the library file is there; the finally removes the folder.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                SetValues(SetupKey);
                Assert.False(help.OpenHelpTopic());
                Assert.Equal("SLM Configuration Help files not found on this system.", help.GetHelpError());

                SetValues(SetupKey, "ASPENCOMMON", folder);
                SetValues(ProductKey);
                Assert.False(help.OpenHelpTopic());
                Assert.Equal("BelneLia Help libraries not found on this system.", help.GetHelpError());

                // Both help folder values point at the same folder, so the file written next is
                // found whichever of the two is read.
                SetValues(ProductKey, "ATProductVersion", "12.1", "HtmlHelpRoot", "index.htm", "HtmlHelpExtractor", "extract.exe",
                    "HtmlHelp12FolderLocation", folder, "HtmlHelp12FolderLocation64", folder);
                Assert.False(help.OpenHelpTopic());
                Assert.Equal("BelneLia Help libraries not found on this system.", help.GetHelpError());

                File.WriteAllText(Path.Combine(folder, "BelneLia.HtmlHelp.StrongNameInvoke.dll"), "not signed");
                Assert.False(help.OpenHelpTopic());
                Assert.Equal("The HTML Help dll is not signed. Cannot load it.", help.GetHelpError());
                Assert.False(help.IsHelpAccessed());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
