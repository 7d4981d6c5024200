// Stand-in for the Syncfusion licensing library (not served here): registering a key just keeps it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey) => LicenseKey = licenseKey;
    }
}
