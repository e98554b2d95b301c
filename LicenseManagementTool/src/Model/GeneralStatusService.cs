/*
 * Holds the banner's last license message and a three-way status, and replaces both together
 * before notifying bindings. Set maps a result to Success or Failure, and Reset returns to the
 * empty message and Neutral.
 */
using System.ComponentModel;
using Neo.ApplicationFramework.License.Api;

namespace LicenseManagementTool.Model
{
    public enum GeneralStatusValues
    {
        /// <summary>
        /// The state at start and after Reset.
        /// </summary>
        Neutral,
        Success,
        Failure
    }

    /// <summary>
    /// The status banner's state: the last message set, and whether it reports success or failure.
    /// </summary>
    public interface IGeneralStatusService : INotifyPropertyChanged
    {
        LicenseMessage LastLicenseMessage { get; }

        GeneralStatusValues Status { get; }

        void Set(LicenseResult licenseResult, string extendedMessage, string shortMessage = "");

        void Reset();
    }

    public sealed class GeneralStatusService : IGeneralStatusService
    {
        public LicenseMessage LastLicenseMessage { get; private set; } = new LicenseMessage();

        public GeneralStatusValues Status { get; private set; } = GeneralStatusValues.Neutral;

        public void Set(LicenseResult licenseResult, string extendedMessage, string shortMessage = "")
        {
            // Both Success and OK count as success; every other result shows as Failure.
            bool success = licenseResult == LicenseResult.Success || licenseResult == LicenseResult.OK;
            Update(new LicenseMessage(licenseResult, extendedMessage, shortMessage), success ? GeneralStatusValues.Success : GeneralStatusValues.Failure);
        }

        public void Reset()
        {
            Update(new LicenseMessage(), GeneralStatusValues.Neutral);
        }

        /// <summary>
        /// Both properties are assigned before either notice is raised, so a handler for
        /// LastLicenseMessage already sees the matching Status.
        /// </summary>
        private void Update(LicenseMessage message, GeneralStatusValues status)
        {
            LastLicenseMessage = message;
            Status = status;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LastLicenseMessage)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
