/*
 * Checks BasicAspenSecurityChecks against the clean machine state that MachineStateTest sets up.
 * DecodeString must give back a path that EncodeString changed, and VerifyFileIsAspenSigned must
 * reject both a missing file and an unsigned text file, each with its own Err text.
 */
using System.IO;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class BasicAspenSecurityChecksTests : MachineStateTest
    {
        [Fact]
        public void DecodeStringGivesBackWhatEncodeStringProtected()
        {
            var checks = new BasicAspenSecurityChecks();
            const string text = @"C:\Program Files\BelneLia\help";

            string encoded = checks.EncodeString(text);

            Assert.NotEqual(text, encoded);
            Assert.Equal(text, checks.DecodeString(encoded));
        }

        [Fact]
        public void VerifyFileIsAspenSignedFailsOnAMissingAndOnAnUnsignedFile()
        {
            var checks = new BasicAspenSecurityChecks();
            // GetTempFileName creates an empty file, so the missing case adds a suffix to its
            // name, and the finally removes the created file.
            string file = Path.GetTempFileName();
            try
            {
                Assert.False(checks.VerifyFileIsAspenSigned(file + ".missing"));
                Assert.Equal("File to check digital certificate of is missing", checks.Err);

                File.WriteAllText(file, "not signed");
                Assert.False(checks.VerifyFileIsAspenSigned(file));
                Assert.StartsWith("File probably not signed-->", checks.Err);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
