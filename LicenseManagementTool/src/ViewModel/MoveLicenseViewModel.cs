/*
 * Drives a five-step wizard for moving a license key. Step 1 writes this machine's fingerprint to
 * a file, step 2 picks a local key, and step 3 confirms a fingerprint file. Step 4 detaches the
 * chosen key against that fingerprint and saves the response as a license file, and step 5
 * installs such a file. ExecuteSetStep swaps in a new view per step with this object as
 * DataContext; StepNChecked flags record finished steps and gate commands, while StepNIsChecked
 * flags mark the shown step. A file-system service watches both paths, and its events requery
 * commands on the UI dispatcher.
 */
namespace LicenseManagementTool.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Command;
    using LicenseManagementTool.Annotations;
    using LicenseManagementTool.Model;
    using LicenseManagementTool.Properties;
    using LicenseManagementTool.Views.MoveSteps;
    using Neo.ApplicationFramework.License.Api;

    public sealed class MoveLicenseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Default file names, used for the desktop paths set by the constructor and as suggested
        /// names in the file dialogs.
        /// </summary>
        private const string DefaultFingerprintName = "Fingerprint.id";
        private const string DefaultLicenseFileName = "License.h2h";

        /// <summary>
        /// Captured in the constructor, so the view model must be created on the UI thread; the
        /// path-change handlers run their command requeries through it.
        /// </summary>
        private readonly Dispatcher m_CurrentDispatcher;
        private readonly IFileSystemService m_FileSystemService;
        private readonly IFileDialogService m_FileDialogService;
        private readonly ILicenseServices m_LicenseServices;
        private readonly IGeneralStatusService m_GeneralStatusService;
        private string m_FingerprintPath;
        private string m_LicensePath;

        public MoveLicenseViewModel(BindingList<LicenseKeyViewModel> allLicenses, IFileSystemService fileSystemService, IFileDialogService fileDialogService, ILicenseServices licenseServices, IGeneralStatusService generalStatusService)
        {
            m_CurrentDispatcher = Dispatcher.CurrentDispatcher;
            AllLicenses = allLicenses;

            // Bubble up change events from the inner view models
            AllLicenses.ListChanged += (sender, args) =>
            {
                FireEmptyListEvents();
            };

            m_FileSystemService = fileSystemService;
            m_FileDialogService = fileDialogService;
            m_LicenseServices = licenseServices;
            m_GeneralStatusService = generalStatusService;

            // The service raises these for the paths handed to ListenToFingerprintPath and
            // ListenToLicensePath by the path setters.
            m_FileSystemService.FingerprintPathChanged += FileSystemServiceOnFingerprintPathChanged;
            m_FileSystemService.LicensePathChanged += FileSystemServiceOnLicensePathChanged;

            // The parameter is the step number as text, for example "3", and is parsed by
            // ExecuteSetStep.
            SetStepCommand = new RelayCommand<string>(ExecuteSetStep);

            SelectSaveFingerprintPathCommand = new RelayCommand(ExecuteSelectSaveFingerprintPath);
            CollectAndSaveFingerprintCommand = new RelayCommand(ExecuteCollectAndSaveFingerprint);

            // Enabled only while a key is selected; the SelectedLicense setter requeries it.
            SelectLicenseKeyCommand = new RelayCommand(ExecuteSelectLicenseKey, () => SelectedLicense != null);
            SelectOpenFingerprintPathCommand = new RelayCommand(ExecuteSelectOpenFingerprintPath);
            SelectFingerprintCommand = new RelayCommand(ExecuteSelectFingerprint, CanExecuteSelectFingerprint);
            SelectLicensePathCommand = new RelayCommand(ExecuteSelectLicensePath);
            GenerateLicenseCommand = new RelayCommand(ExecuteGenerateLicense, CanExecuteGenerateLicense);

            SelectLicenseFileCommand = new RelayCommand(ExecuteSelectLicenseFile);
            // Enabled only while a file exists at LicensePath; requeried by the LicensePath setter
            // and by the service's license-path events.
            ApplyLicenseCommand = new RelayCommand(ExecuteApplyLicense, () => m_FileSystemService.Exists(LicensePath));

            // These assignments must come after every command is created, because the path setters
            // call RaiseCanExecuteChanged on them. For example, the desktop folder plus the
            // default name gives <Desktop>\Fingerprint.id.
            FingerprintPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), DefaultFingerprintName);
            LicensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), DefaultLicenseFileName);
        }

        public void FireEmptyListEvents()
        {
            FirePropertyChanged(nameof(AnyKeyIsMovable));
        }

        private void FileSystemServiceOnLicensePathChanged(object sender, EventArgs eventArgs)
        {
            // Dispatcher.Invoke runs the requery synchronously on the UI thread, whichever thread
            // the service raised the event on.
            m_CurrentDispatcher.Invoke(() => ApplyLicenseCommand.RaiseCanExecuteChanged());
        }

        private void FileSystemServiceOnFingerprintPathChanged(object sender, EventArgs eventArgs)
        {
            m_CurrentDispatcher.Invoke(() => SelectFingerprintCommand.RaiseCanExecuteChanged());
            m_CurrentDispatcher.Invoke(() => GenerateLicenseCommand.RaiseCanExecuteChanged());
            // The flipped value carries no meaning; flipping always counts as a change, so the
            // setter announces Step3Checked and bindings re-read it after the watched file
            // changed.
            Step3CheckedInvoker = !Step3CheckedInvoker;
        }

        public string FingerprintPath
        {
            get => m_FingerprintPath;
            set
            {
                if (string.Equals(m_FingerprintPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                // A different fingerprint file invalidates the progress of steps 3 and 4, so both
                // must be confirmed again.
                Step3Checked = false;
                Step4Checked = false;

                m_FingerprintPath = value;

                FirePropertyChanged(nameof(Step3Checked));
                FirePropertyChanged(nameof(FingerprintPath));
                SelectFingerprintCommand.RaiseCanExecuteChanged();
                GenerateLicenseCommand.RaiseCanExecuteChanged();

                // Hands the new path to the service, which raises FingerprintPathChanged for it.
                m_FileSystemService.ListenToFingerprintPath(value);
            }
        }

        public string LicensePath
        {
            get => m_LicensePath;
            set
            {
                if (string.Equals(m_LicensePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_LicensePath = value;

                // Unlike FingerprintPath, a new license path does not clear Step4Checked; bindings
                // are only told to re-read it.
                FirePropertyChanged(nameof(Step4Checked));
                FirePropertyChanged(nameof(LicensePath));
                GenerateLicenseCommand.RaiseCanExecuteChanged();
                ApplyLicenseCommand.RaiseCanExecuteChanged();

                m_FileSystemService.ListenToLicensePath(value);
            }
        }

        /// <summary>
        /// True once a key has been chosen in step 2; CanExecuteSelectFingerprint requires it.
        /// </summary>
        public bool Step2Checked
        {
            get => m_Step2Checked;
            set
            {
                if (m_Step2Checked == value)
                {
                    return;
                }

                m_Step2Checked = value;
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// True once a fingerprint file is confirmed in step 3. It is cleared by a new
        /// FingerprintPath, by choosing a key again and after a successful install.
        /// </summary>
        public bool Step3Checked
        {
            get => m_Step3Checked;
            set
            {
                if (m_Step3Checked == value)
                {
                    return;
                }

                m_Step3Checked = value;
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// True once a license file has been generated in step 4.
        /// </summary>
        public bool Step4Checked
        {
            get => m_Step4Checked;
            set
            {
                if (m_Step4Checked == value)
                {
                    return;
                }

                m_Step4Checked = value;
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// Private toggle whose only job is to raise notifications: each flip announces
        /// Step3Checked together with itself.
        /// </summary>
        private bool Step3CheckedInvoker
        {
            get => m_Step3CheckedInvoker;
            set
            {
                if (m_Step3CheckedInvoker == value)
                {
                    return;
                }

                m_Step3CheckedInvoker = value;
                FirePropertyChanged(nameof(Step3Checked));
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// Same as Step3CheckedInvoker, for Step4Checked; flipped after a license file is
        /// generated.
        /// </summary>
        private bool Step4CheckedInvoker
        {
            get => m_Step4CheckedInvoker;
            set
            {
                if (m_Step4CheckedInvoker == value)
                {
                    return;
                }

                m_Step4CheckedInvoker = value;
                FirePropertyChanged(nameof(Step4Checked));
                FirePropertyChanged();
            }
        }

        public BindingList<LicenseKeyViewModel> AllLicenses { get; }

        /// <summary>
        /// False for an empty list; otherwise true when at least one key view model reports
        /// Movable.
        /// </summary>
        public bool AnyKeyIsMovable => AllLicenses.Any(x => x.Movable);

        public LicenseKeyViewModel SelectedLicense
        {
            get => m_SelectedLicense;
            set
            {
                if (Equals(m_SelectedLicense, value))
                {
                    return;
                }

                m_SelectedLicense = value;
                
                // SuggestedLicenseFileName depends on the selection, so it is announced as well.
                FirePropertyChanged(nameof(SuggestedLicenseFileName));
                FirePropertyChanged();

                SelectLicenseKeyCommand.RaiseCanExecuteChanged();
            }
        }

        private string SuggestedLicenseFileName
        {
            get
            {
                if (SelectedLicense == null)
                {
                    return DefaultLicenseFileName;
                }

                // Example: a selected key whose LicenseKeyId is 42 gives "License_42.h2h"; with no
                // selection the plain default name is returned.
                return DefaultLicenseFileName.Replace(".h2h", "_" + SelectedLicense.LicenseKeyId + ".h2h");
            }
        }

        #region SelectSaveFingerprintPathCommand

        public ICommand SelectSaveFingerprintPathCommand { get; }

        private void ExecuteSelectSaveFingerprintPath()
        {
            // The dialog reports whether the user confirmed; on cancel the current path stays
            // unchanged.
            if (m_FileDialogService.OpenSaveFileDialog(DefaultFingerprintName, out var newPath))
            {
                FingerprintPath = newPath;
            }
        }

        #endregion

        #region CollectAndSaveFingerprintCommand

        public ICommand CollectAndSaveFingerprintCommand { get; }

        private void ExecuteCollectAndSaveFingerprint()
        {
            // Checked before collecting, so a missing location gets its own message instead of
            // showing up as a write failure.
            if (!m_FileSystemService.PathExists(FingerprintPath))
            {
                m_GeneralStatusService.Set(LicenseResult.FingerprintFailed, Resources.LicenseResultFingerprintFailedDueToMissingDirectoryExtended);
                return;
            }

            // The fingerprint text comes back through the out parameter and is used only when the
            // result is Success.
            var licenseResult = m_LicenseServices.GetFingerprint(out var fingerprint);

            if (licenseResult == LicenseResult.Success)
            {
                try
                {
                    m_FileSystemService.WriteAllText(FingerprintPath, fingerprint);
                    m_GeneralStatusService.Set(licenseResult, Resources.LicenseResultFingerprintSuccededExtended);
                    // Only a successful write moves the wizard on to key selection; any exception
                    // while writing keeps the current step and reports a fingerprint failure.
                    ExecuteSetStep("2");
                }
                catch (Exception)
                {
                    m_GeneralStatusService.Set(LicenseResult.FingerprintFailed, Resources.LicenseResultFingerprintFailedExtended);
                }
            }
            else
            {
                m_GeneralStatusService.Set(LicenseResult.FingerprintFailed, Resources.LicenseResultFingerprintFailedExtended);
            }
        }

        #endregion

        #region SelectLicenseKeyCommand

        public RelayCommand SelectLicenseKeyCommand { get; }

        /// <summary>
        /// Choosing a key completes step 2 and clears steps 3 and 4, so the fingerprint and license
        /// file must be confirmed again for this key.
        /// </summary>
        private void ExecuteSelectLicenseKey()
        {
            Step2Checked = true;
            Step3Checked = false;
            Step4Checked = false;
            ExecuteSetStep("3");
        }

        #endregion

        #region SelectOpenFingerprintPathCommand

        public ICommand SelectOpenFingerprintPathCommand { get; }

        private void ExecuteSelectOpenFingerprintPath()
        {
            if (m_FileDialogService.OpenOpenFileDialog(DefaultFingerprintName, out var newPath))
            {
                FingerprintPath = newPath;
                // Requeried here too because the setter returns early when the same path is picked
                // again, while the file may have appeared in the meantime.
                SelectFingerprintCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region SelectFingerprintCommand

        public RelayCommand SelectFingerprintCommand { get; }

        private bool CanExecuteSelectFingerprint()
        {
            // Requires step 2 to be done and the fingerprint file to exist.
            return Step2Checked && m_FileSystemService.Exists(FingerprintPath);
        }

        private void ExecuteSelectFingerprint()
        {
            Step3Checked = true;
            ExecuteSetStep("4");
        }

        #endregion

        #region SelectLicensePathCommand

        public ICommand SelectLicensePathCommand { get; }

        private void ExecuteSelectLicensePath()
        {
            if (m_FileDialogService.OpenSaveFileDialog(DefaultLicenseFileName, out var newPath))
            {
                LicensePath = newPath;
            }
        }

        #endregion

        #region GenerateLicenseCommand

        public RelayCommand GenerateLicenseCommand { get; }

        private bool CanExecuteGenerateLicense()
        {
            // Needs a selected key and an existing fingerprint file.
            return SelectedLicense != null && m_FileSystemService.Exists(FingerprintPath);
        }

        private void ExecuteGenerateLicense()
        {
            // An existing license file is not overwritten; the user is warned with its path and
            // must choose another.
            if (m_FileSystemService.Exists(LicensePath))
            {
                m_FileDialogService.WarningInfo(string.Format(Resources.TheFileAlreadyExist_PleaseChooseAnotherPath, LicensePath), Resources.Warning);
                return;
            }

            // Both checks run before the detach call, so these failures return without asking the
            // license services to detach the key.
            if (!m_FileSystemService.CanWriteToFile(LicensePath))
            {
                m_GeneralStatusService.Set(LicenseResult.RegistrationFailed, Resources.UnableToWriteToFile);
                return;
            }

            var fingerprintBlock = m_FileSystemService.ReadAllText(FingerprintPath);

            // The fingerprint file is read as text and passed with the selected key's id; the
            // response block returned through the out parameter is what gets saved.
            var licenseResult = m_LicenseServices.DetachLicenseToRehostKeyId(fingerprintBlock, SelectedLicense.LicenseKeyId, out var responseBlock);

            if (licenseResult == LicenseResult.Success)
            {
                m_FileSystemService.WriteAllText(LicensePath, responseBlock);
                // Tells the selected key's bindings to re-read IsDeleted after the detach.
                SelectedLicense.FirePropertyChanged(nameof(LicenseKeyViewModel.IsDeleted));
                // The flip announces Step4Checked even when it is already true; the next line then
                // records step 4 as done.
                Step4CheckedInvoker = !Step4CheckedInvoker;
                Step4Checked = true;
                // CreatedLicenseFile is a format string whose placeholder receives the written
                // path.
                m_GeneralStatusService.Set(licenseResult, string.Format(Resources.CreatedLicenseFile, LicensePath));
            }
            else
            {
                m_GeneralStatusService.Set(LicenseResult.RegistrationFailed, Resources.UnableToGenerateLicense);
            }
        }

        #endregion

        #region SelectLicenseFileCommand

        public ICommand SelectLicenseFileCommand { get; }

        private void ExecuteSelectLicenseFile()
        {
            if (m_FileDialogService.OpenOpenFileDialog(DefaultLicenseFileName, out var newPath))
            {
                LicensePath = newPath;
                ApplyLicenseCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region ApplyLicenseCommand

        /// <summary>
        /// Assigned once in the constructor; the setter announces any replacement to bindings.
        /// </summary>
        private RelayCommand m_ApplyLicenseCommand;
        public RelayCommand ApplyLicenseCommand
        {
            get => m_ApplyLicenseCommand;
            set
            {
                if (Equals(m_ApplyLicenseCommand, value))
                {
                    return;
                }

                m_ApplyLicenseCommand = value;
                FirePropertyChanged(nameof(ApplyLicenseCommand));
            }
        }

        private void ExecuteApplyLicense()
        {
            // A missing license location is reported as a registration failure before anything is
            // read.
            if (!m_FileSystemService.PathExists(LicensePath))
            {
                m_GeneralStatusService.Set(LicenseResult.RegistrationFailed, Resources.LicenseResultGenerateLicenseFailedSincePathDoesNotExist);
                return;
            }

            var license = m_FileSystemService.ReadAllText(LicensePath);
            // The whole license file content is passed to the installer as one string.
            var licenseResult = m_LicenseServices.InstallRehostedLicense(license);

            if (licenseResult == LicenseResult.Success)
            {
                m_GeneralStatusService.Set(licenseResult, Resources.LicenseResultMoveSuccededExtended);

                // After a successful install the step 2 to 4 progress is cleared, so a new move
                // starts from the beginning.
                Step2Checked = false;
                Step3Checked = false;
                Step4Checked = false;
            }
            else
            {
                // The installer's own result is passed on, together with a generic message.
                m_GeneralStatusService.Set(licenseResult, Resources.UnableToApplyLicenseFile);
            }
        }

        #endregion

        #region SetStepCommand

        public ICommand SetStepCommand { get; }

        #endregion

        #region Step1IsChecked

        /// <summary>
        /// StepNIsChecked flags mark which step view has been shown; they are separate from the
        /// StepNChecked completion flags above, which gate commands.
        /// </summary>
        private bool m_Step1IsChecked;
        private bool m_Step2Checked;
        private bool m_Step3Checked;
        private bool m_Step4Checked;
        private bool m_Step3CheckedInvoker;
        private bool m_Step4CheckedInvoker;
        private LicenseKeyViewModel m_SelectedLicense;
        private bool m_Step2IsChecked;
        private bool m_Step3IsChecked;
        private bool m_Step4IsChecked;
        private bool m_Step5IsChecked;
        private int m_ActiveStep;
        private UserControl m_ActiveUserControl;

        public bool Step1IsChecked
        {
            get => m_Step1IsChecked;
            set
            {
                if (m_Step1IsChecked == value)
                {
                    return;
                }

                m_Step1IsChecked = value;
                FirePropertyChanged(nameof(Step1IsChecked));
            }
        }

        public bool Step2IsChecked
        {
            get => m_Step2IsChecked;
            set
            {
                if (m_Step2IsChecked == value)
                {
                    return;
                }

                m_Step2IsChecked = value;
                FirePropertyChanged(nameof(Step2IsChecked));
            }
        }

        public bool Step3IsChecked
        {
            get => m_Step3IsChecked;
            set
            {
                if (m_Step3IsChecked == value)
                {
                    return;
                }

                m_Step3IsChecked = value;
                FirePropertyChanged(nameof(Step3IsChecked));
            }
        }

        public bool Step4IsChecked
        {
            get => m_Step4IsChecked;
            set
            {
                if (m_Step4IsChecked == value)
                {
                    return;
                }

                m_Step4IsChecked = value;
                FirePropertyChanged(nameof(Step4IsChecked));
            }
        }

        public bool Step5IsChecked
        {
            get => m_Step5IsChecked;
            set
            {
                if (m_Step5IsChecked == value)
                {
                    return;
                }

                m_Step5IsChecked = value;
                FirePropertyChanged(nameof(Step5IsChecked));
            }
        }

        /// <summary>
        /// int.Parse throws on text that is not a number, and a number outside 1 to 5 updates
        /// ActiveStep but leaves the current view in place. Each call builds a new view instance
        /// bound to this view model: "4", for example, shows a fresh GenerateLicenseFile and sets
        /// Step4IsChecked.
        /// </summary>
        private void ExecuteSetStep(string step)
        {
            ActiveStep = int.Parse(step);

            switch (ActiveStep)
            {
                case 1:
                    ActiveUserControl = new GenerateFingerprint { DataContext = this };
                    Step1IsChecked = true;
                    break;
                case 2:
                    ActiveUserControl = new SelectLicense { DataContext = this };
                    Step2IsChecked = true;
                    break;
                case 3:
                    ActiveUserControl = new SelectFingerprint { DataContext = this };
                    Step3IsChecked = true;
                    break;
                case 4:
                    ActiveUserControl = new GenerateLicenseFile { DataContext = this };
                    Step4IsChecked = true;
                    break;
                case 5:
                    ActiveUserControl = new ApplyLicenseFile { DataContext = this };
                    Step5IsChecked = true;
                    break;
            }
        }

        private int ActiveStep
        {
            get => m_ActiveStep;
            set
            {
                if (m_ActiveStep == value)
                {
                    return;
                }

                m_ActiveStep = value;
                FirePropertyChanged(nameof(ActiveStep));
            }
        }

        /// <summary>
        /// The view for the current step, replaced by every ExecuteSetStep call with a step from 1
        /// to 5.
        /// </summary>
        public UserControl ActiveUserControl
        {
            get => m_ActiveUserControl;
            set
            {
                if (Equals(m_ActiveUserControl, value))
                {
                    return;
                }

                m_ActiveUserControl = value;
                FirePropertyChanged(nameof(ActiveUserControl));
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call
        /// FirePropertyChanged() with no argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
