// Stand-in for the maker's license API (Neo.ApplicationFramework.License.Api), which cannot be had here.
namespace Neo.ApplicationFramework.License.Api
{
    public enum LicenseResult
    {
        Success,
        OK,
        NoValidLicense,
        ActivationFailed,
        FingerprintFailed,
        ServerConnectionFailure,
        RegistrationFailed
    }

    public enum LicenseType
    {
        Purchased,
        UsbKey
    }
}
