// Stand-in for the maker's license API (Neo.ApplicationFramework.License.Api), which cannot be had here.
using System.Collections.Generic;

namespace Neo.ApplicationFramework.License.Api
{
    /// <summary>
    /// The machine's license system. GetLicenseKeys re-reads it and returns the same object for a
    /// key each time, its state brought up to date.
    /// </summary>
    public interface ILicenseSystemHandler
    {
        IList<ILicenseKeyInformation> GetLicenseKeys();
        LicenseResult Activate(string licenseCode);
        LicenseResult Remove(ILicenseKeyInformation key);
        LicenseResult Restore(ILicenseKeyInformation key);
        LicenseResult GetFingerprint(out string fingerprint);
        LicenseResult DetachLicenseToRehostKeyId(string fingerprint, long keyId, out string license);
        LicenseResult InstallRehostedLicense(string license);
    }

    public class LicenseSystemFactory
    {
        /// <summary>
        /// The key folder is named by the LICENSE_KEY_FOLDER environment variable, else it lies
        /// under the user's application data.
        /// </summary>
        public ILicenseSystemHandler Create()
        {
            string folder = System.Environment.GetEnvironmentVariable("LICENSE_KEY_FOLDER");
            if (string.IsNullOrEmpty(folder))
            {
                folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "LicenseKeys");
            }

            return new LicenseSystemHandler(folder);
        }
    }
}
