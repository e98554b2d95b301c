/*
 * Holds the list of key view models shown on screen. It mirrors the license service's key list,
 * applies one text filter to every key, and reports whether any key is still visible. When a key
 * is added to the service list it gets a view model with the current filter already applied; every
 * list change refreshes AnyKeyIsVisibleInList. A counter, reset by StartDelayCountCommand and
 * raised by IncrementDelayCounterCommand, turns advanced UI on through the shared service once it
 * reaches the threshold. Change notifications are sent to the UI thread through MvvmLight's
 * DispatcherHelper.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using log4net;
using Neo.ApplicationFramework.License.Api;
using LicenseManagementTool.Annotations;
using LicenseManagementTool.Model;
using System.IO;
using LicenseManagementTool.Properties;

namespace LicenseManagementTool.ViewModel
{
    public sealed class ViewLicensesViewModel : INotifyPropertyChanged
    {
        readonly BindingList<LicenseKeyViewModel> m_LicenseKeyViewModels;
        readonly ILicenseServices m_LicenseServices;
        readonly IFileSystemService m_FileSystemService;
        string m_FilterString;
        int m_DelayCount;
        ILog Log { get; } = LogManager.GetLogger(typeof(ViewLicensesViewModel));

        public ViewLicensesViewModel(ILicenseServices licenseServices, IFileSystemService fileSystemService, IAdvancedUiService advancedUiService)
        {
            AdvancedUiService = advancedUiService;
            m_LicenseServices = licenseServices;
            m_FileSystemService = fileSystemService;            
            m_LicenseKeyViewModels = new BindingList<LicenseKeyViewModel>();
            // The handler wraps keys added later; keys already in the list are wrapped by the loop
            // below.
            m_LicenseServices.LicenseKeyInformationList.ListChanged += LicenseKeyInformationListOnListChanged;
            foreach (ILicenseKeyInformation licenseKeyInformation in m_LicenseServices.LicenseKeyInformationList)
            {
                m_LicenseKeyViewModels.Add(new LicenseKeyViewModel(licenseKeyInformation, m_LicenseServices, m_FileSystemService, AdvancedUiService));
            }
            StartDelayCountCommand = new RelayCommand(() => { DelayCount = 0; });
            IncrementDelayCounterCommand = new RelayCommand(() => { DelayCount++; });
            ShowLicenseLog = new RelayCommand(LaunchLicenseLog);
        }

        void LaunchLicenseLog()
        {
            try
            {
                // Builds the log path under the user's application data folder and passes it to
                // Process.Start; a failure such as a missing file is logged through log4net and
                // not rethrown.
                Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                           "Weldera Electronics AB", "License Management Tool", "Log.txt"));
            }
            catch (Exception ex)
            {
                Log.Error("Unable to launch log", ex);
            }
        }

        void LicenseKeyInformationListOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            if (listChangedEventArgs.ListChangedType == ListChangedType.ItemAdded)
            {
                // NewIndex points into the service list; the new view model is appended at the end
                // of AllLicenses.
                ILicenseKeyInformation key = m_LicenseServices.LicenseKeyInformationList[listChangedEventArgs.NewIndex];
                var keyViewModel = new LicenseKeyViewModel(key, m_LicenseServices, m_FileSystemService, AdvancedUiService);
                // m_FilterString is null until a filter is set, which SetFilterString treats as no
                // filter.
                keyViewModel.SetFilterString(m_FilterString);
                m_LicenseKeyViewModels.Add(keyViewModel);
            }            
            // Runs for every kind of list change, not only additions, so the visibility summary is
            // refreshed either way.
            FireEmptyListEvents();
        }

        public void FireEmptyListEvents()
        {
            FirePropertyChanged(nameof(AnyKeyIsVisibleInList));
        }

        public RelayCommand StartDelayCountCommand { get; }
        public RelayCommand IncrementDelayCounterCommand { get; }

        public RelayCommand ShowLicenseLog { get; }

        public string FilterString
        {
            get => m_FilterString;
            set
            {
                // Ordinal comparison, so a change only in letter case still re-filters every key,
                // even though matching ignores case.
                if (string.Equals(m_FilterString, value, StringComparison.Ordinal))
                    return;
                m_FilterString = value;
                FirePropertyChanged(nameof(FilterString));
                foreach (LicenseKeyViewModel key in AllLicenses)
                {
                    key.SetFilterString(value);
                }
            }
        }

        public BindingList<LicenseKeyViewModel> AllLicenses => m_LicenseKeyViewModels;

        /// <summary>
        /// False for an empty list or when every key is hidden. Being computed, it is only raised
        /// through FireEmptyListEvents.
        /// </summary>
        public bool AnyKeyIsVisibleInList => AllLicenses.Any(x => x.IsVisibleInList);

        public IAdvancedUiService AdvancedUiService { get; }

        int DelayCount
        {
            get => m_DelayCount;
            set
            {
                if (m_DelayCount == value)
                    return;
                m_DelayCount = value;
                FirePropertyChanged(nameof(DelayCount));
                // Example: with RepeatInterval 500 the threshold is 2000 / 500 = 4, so the fourth
                // increment after a reset sets AdvancedUi to true, and a reset to 0 sets it back
                // to false.
                AdvancedUiService.AdvancedUi = DelayCount >= ThresholdDelayCount;
            }
        }

        // 2 seconds delay
        int ThresholdDelayCount => 2000 / RepeatInterval;

        public int RepeatInterval => 500;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Runs directly when called on the UI thread and is otherwise queued to it, which
            // requires DispatcherHelper to have been initialized on the UI thread beforehand.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            });
        }
    }
}
