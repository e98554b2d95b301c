/*
 * Backs the form where a license code is entered and activated online. Typing a code resets the
 * shared status service. The save command stays disabled until the code parses as a GUID and no
 * activation is running. Running it trims the code, awaits activation through the license services
 * and turns the returned result into a status entry with a long and a short message. IsBusy blocks
 * a second activation while the first is still awaited.
 */
namespace LicenseManagementTool.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.CommandWpf;
    using LicenseManagementTool.Annotations;
    using LicenseManagementTool.Model;
    using LicenseManagementTool.Properties;
    using Neo.ApplicationFramework.License.Api;

    public sealed class AddLicensesViewModel : INotifyPropertyChanged
    {
        private string m_NewLicenseCode;
        private bool m_IsBusy;
        private readonly ILicenseServices m_LicenseServices;

        public AddLicensesViewModel(IGeneralStatusService generalStatusService, ILicenseServices licenseServices)
        {
            GeneralStatusService = generalStatusService;
            m_LicenseServices = licenseServices;
            SaveLicenseCommand = new RelayCommand(Register, CanRegister);
            // m_IsBusy is already false here, so the setter returns early without raising any
            // event.
            IsBusy = false;
        }

        public IGeneralStatusService GeneralStatusService { get; }

        public string NewLicenseCode
        {
            get => m_NewLicenseCode;
            set
            {
                // Ordinal comparison: assigning identical text returns before the status reset
                // below, so rebinding the same value keeps the current message.
                if (string.Equals(m_NewLicenseCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_NewLicenseCode = value;
                FirePropertyChanged(nameof(NewLicenseCode));
                // Editing the code clears any message left by a previous activation attempt.
                GeneralStatusService.Reset();
            }
        }

        public RelayCommand SaveLicenseCommand { get; }

        private bool CanRegister()
        {
            // Null, empty or malformed text fails TryParse and disables saving; text such as
            // 12345678-90ab-cdef-1234-567890abcdef enables it while idle.
            return !IsBusy && Guid.TryParse(NewLicenseCode, out _);
        }

        public bool IsBusy
        {
            get => m_IsBusy;
            private set
            {
                if (m_IsBusy == value)
                {
                    return;
                }

                m_IsBusy = value;
                FirePropertyChanged(nameof(IsBusy));
                // Requerying here greys the save button out while an activation is awaited and
                // enables it again afterwards.
                SaveLicenseCommand.RaiseCanExecuteChanged();
            }
        }

        private async void Register()
        {
            var trimmedCode = NewLicenseCode.Trim();

            var licenseResult = LicenseResult.NoValidLicense;
            try
            {
                // Set inside the try so the finally always clears it, even when activation throws;
                // in that case the exception leaves the method before the switch is reached.
                IsBusy = true;
                licenseResult = await m_LicenseServices.ActivateOnLicenseServer(trimmedCode);
            }
            finally
            {
                IsBusy = false;
                // Asks WPF to re-evaluate CanExecute for all commands once the await has finished.
                CommandManager.InvalidateRequerySuggested();
            }

            switch (licenseResult)
            {
                case LicenseResult.Success:
                    // The code is cleared first because this setter resets the status service;
                    // setting the success message afterwards keeps it from being wiped straight
                    // away.
                    NewLicenseCode = string.Empty;
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultValidLicenseExtended, Resources.LicenseResultValidLicense);
                    break;
                case LicenseResult.NoValidLicense:
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultInvalidLicenseKeyExtended, Resources.LicenseResultInvalidLicenseKey);
                    break;
                case LicenseResult.ActivationFailed:
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultActivationFailedExtended, Resources.LicenseResultActivationFailed);
                    break;
                case LicenseResult.FingerprintFailed:
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultFingerprintFailedDuringActivationExtended, Resources.LicenseResultFingerprintFailed);
                    break;
                case LicenseResult.ServerConnectionFailure:
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultServerConnectionFailureExtended, Resources.LicenseResultServerConnectionFailure);
                    break;
                case LicenseResult.RegistrationFailed:
                    GeneralStatusService.Set(licenseResult, Resources.LicenseResultRegistrationFailedExtended, Resources.LicenseResultRegistrationFailed);
                    break;
                // Any other result is still recorded, with an empty message.
                default:
                    GeneralStatusService.Set(licenseResult, string.Empty);
                    break;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
