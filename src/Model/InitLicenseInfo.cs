namespace SLMConfiguration.Model
{
    /// <summary>
    /// One licence initialisation in a bucket, kept in licenseInit.xml; Status is "Success" or the
    /// initialiser's error text.
    /// </summary>
    public class InitLicenseInfo
    {
        public string LicName { get; set; }

        public string Bucket { get; set; }

        public string Status { get; set; }
    }
}
