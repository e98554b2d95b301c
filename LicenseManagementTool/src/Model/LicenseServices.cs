/*
 * Passes the tool's license operations to the license system handler and keeps one shared key list
 * in step with it. The list is filled when the service is built. It is filled again after a
 * successful activation, after a successful rehost install, and on each USB change the monitor
 * reports. Keys are only ever appended here; removed, restored or detached keys stay listed and
 * show their state through their own properties.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Neo.ApplicationFramework.License.Api;

namespace LicenseManagementTool.Model
{
    /// <summary>
    /// The license system's keys, kept current.
    /// </summary>
    public sealed class LicenseKeyInformationList : BindingList<ILicenseKeyInformation>
    {
    }

    public interface ILicenseServices
    {
        LicenseKeyInformationList LicenseKeyInformationList { get; }

        Task<LicenseResult> ActivateOnLicenseServer(string licenseCode);

        LicenseResult Remove(ILicenseKeyInformation key);

        LicenseResult Restore(ILicenseKeyInformation key);

        LicenseResult GetFingerprint(out string fingerprint);

        LicenseResult DetachLicenseToRehostKeyId(string fingerprint, long keyId, out string license);

        LicenseResult InstallRehostedLicense(string license);
    }

    /// <summary>
    /// The tool's way to the license system. A key that activation, a rehost install or an inserted
    /// USB key adds is appended to LicenseKeyInformationList.
    /// </summary>
    public sealed class LicenseServices : ILicenseServices
    {
        private readonly ILicenseSystemHandler m_LicenseSystemHandler;

        public LicenseServices(ILicenseSystemHandler licenseSystemHandler, LicenseKeyInformationList licenseKeyInformationList, IUsbKeyInsertionRemovalMonitor usbKeyInsertionRemovalMonitor)
        {
            m_LicenseSystemHandler = licenseSystemHandler;
            LicenseKeyInformationList = licenseKeyInformationList;
            // Filled before the USB handler is attached, so the list starts from the keys present
            // now.
            AddNewKeys();
            // Any insertion or removal re-reads every key; a USB key that was pulled out is not
            // taken off the list.
            usbKeyInsertionRemovalMonitor.UsbKeyInsertedOrRemoved += (sender, args) => AddNewKeys();
        }

        public LicenseKeyInformationList LicenseKeyInformationList { get; }

        public async Task<LicenseResult> ActivateOnLicenseServer(string licenseCode)
        {
            // Activation runs on a thread-pool thread so the caller is not blocked. After the
            // await, AddNewKeys runs on the caller's context when there is one, so a bound list
            // called from the UI thread changes there.
            LicenseResult licenseResult = await Task.Run(() => m_LicenseSystemHandler.Activate(licenseCode));
            if (licenseResult == LicenseResult.Success)
            {
                AddNewKeys();
            }

            return licenseResult;
        }

        /// <summary>
        /// Remove and Restore leave the list as it is; the key object itself reports its new
        /// Deleted state.
        /// </summary>
        public LicenseResult Remove(ILicenseKeyInformation key) => m_LicenseSystemHandler.Remove(key);

        public LicenseResult Restore(ILicenseKeyInformation key) => m_LicenseSystemHandler.Restore(key);

        public LicenseResult GetFingerprint(out string fingerprint) => m_LicenseSystemHandler.GetFingerprint(out fingerprint);

        public LicenseResult DetachLicenseToRehostKeyId(string fingerprint, long keyId, out string license)
        {
            return m_LicenseSystemHandler.DetachLicenseToRehostKeyId(fingerprint, keyId, out license);
        }

        public LicenseResult InstallRehostedLicense(string license)
        {
            LicenseResult licenseResult = m_LicenseSystemHandler.InstallRehostedLicense(license);
            if (licenseResult == LicenseResult.Success)
            {
                AddNewKeys();
            }

            return licenseResult;
        }

        /// <summary>
        /// Re-reads the keys (which brings the listed ones up to date) and appends the new ones.
        /// </summary>
        private void AddNewKeys()
        {
            foreach (ILicenseKeyInformation key in m_LicenseSystemHandler.GetLicenseKeys())
            {
                // Contains finds a known key because GetLicenseKeys returns the same object for it
                // each time, so a key already listed is not added twice.
                if (!LicenseKeyInformationList.Contains(key))
                {
                    LicenseKeyInformationList.Add(key);
                }
            }
        }
    }
}
