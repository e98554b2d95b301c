/*
 * Wraps one license feature for display, passing each value straight through from the feature
 * information given at construction; only the display name and the capacity derive anything.
 * Nothing here changes after construction, so PropertyChanged is raised only when a caller invokes
 * FirePropertyChanged.
 */
namespace LicenseManagementTool.ViewModel
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using LicenseManagementTool.Model;
    using LicenseManagementTool.Properties;
    using Neo.ApplicationFramework.License.Api;

    public sealed class LicenseFeatureViewModel : INotifyPropertyChanged
    {
        private readonly ILicenseFeatureInformation m_FeatureInformation;
        private readonly LicenseType m_LicenseType;

        public LicenseFeatureViewModel(ILicenseFeatureInformation feature, LicenseType licenseType, IAdvancedUiService advancedUiService)
        {
            AdvancedUiService = advancedUiService;
            m_LicenseType = licenseType;
            m_FeatureInformation = feature;
        }

        public string FeatureName => m_FeatureInformation.Name;

        public string FeatureDisplayName
        {
            get
            {
                // Features of a USB-key license all show the same resource text instead of their
                // own name; every other license type shows FeatureName.
                if (m_LicenseType == LicenseType.UsbKey)
                {
                    return Resources.USBFeature;
                }
                return FeatureName;
            }
        }

        public int FeatureId => m_FeatureInformation.Id;

        /// <summary>
        /// Reads the "text" attribute of the capacity element; the null-conditional chain yields
        /// null when the element, its attributes or that attribute is missing.
        /// </summary>
        public string FeatureCapacity => m_FeatureInformation.FeatureCapacity?.Attributes?["text"]?.Value;

        public bool Disabled => m_FeatureInformation.Disabled;

        public bool Locked => m_FeatureInformation.Locked;

        public string FeatureLicenseType => m_FeatureInformation.LicenseType;

        public bool Usable => m_FeatureInformation.Usable;

        public bool VirtualMachineEnabled => m_FeatureInformation.VirtualMachineEnabled;

        public bool Expired => m_FeatureInformation.Expired;

        public bool Detachable => m_FeatureInformation.Detachable;

        public string Concurrency => m_FeatureInformation.Concurrency;

        public string Export => m_FeatureInformation.Export;

        public string Count => m_FeatureInformation.Count;

        public IAdvancedUiService AdvancedUiService { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
