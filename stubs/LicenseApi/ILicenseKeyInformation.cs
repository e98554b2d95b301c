// Stand-in for the maker's license API (Neo.ApplicationFramework.License.Api), which cannot be had here.
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Neo.ApplicationFramework.License.Api
{
    /// <summary>
    /// One license key. Deleted and DeletedFileName change when the key is removed, restored,
    /// detached or goes from the machine; PropertyChanged tells of it.
    /// </summary>
    public interface ILicenseKeyInformation : INotifyPropertyChanged
    {
        long Id { get; }
        LicenseType Type { get; }
        IEnumerable<ILicenseProductInformation> Products { get; }
        bool Deleted { get; }
        string DeletedFileName { get; }
    }

    public interface ILicenseProductInformation
    {
        int Id { get; }
        string Name { get; }
        IEnumerable<ILicenseFeatureInformation> Features { get; }
        bool CloneProtected { get; }
        bool Detachable { get; }
        string FingerprintChange { get; }
    }

    public interface ILicenseFeatureInformation
    {
        int Id { get; }
        string Name { get; }
        /// <summary>The capacity element, with its "text" attribute; null when the feature has none.</summary>
        XmlNode FeatureCapacity { get; }
        bool Disabled { get; }
        bool Locked { get; }
        string LicenseType { get; }
        bool Usable { get; }
        bool VirtualMachineEnabled { get; }
        bool Expired { get; }
        bool Detachable { get; }
        string Concurrency { get; }
        string Export { get; }
        string Count { get; }
    }
}
