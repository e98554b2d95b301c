using Neo.ApplicationFramework.License.Api;

namespace LicenseManagementTool.Model
{
    /// <summary>
    /// A result with its texts. The default one stands for "no message": its texts are empty.
    /// </summary>
    public sealed class LicenseMessage
    {
        public LicenseMessage()
            : this(LicenseResult.OK, string.Empty, string.Empty)
        {
        }

        public LicenseMessage(LicenseResult licenseResult, string description, string shortDescription)
        {
            LicenseResult = licenseResult;
            Description = description;
            ShortDescription = shortDescription;
        }

        public LicenseResult LicenseResult { get; }

        /// <summary>
        /// The extended text.
        /// </summary>
        public string Description { get; }

        public string ShortDescription { get; }
    }
}
