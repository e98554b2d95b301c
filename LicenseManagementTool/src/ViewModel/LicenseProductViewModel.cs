/*
 * Presents one product of a license key. Product data is read from the product information, while
 * key-level state (license type, deletion, detail view, restore command) is read from the parent
 * LicenseKeyViewModel. The parent's PropertyChanged is watched and only IsDeleted and
 * IsShowingDetails are re-raised here. A CanExecuteChanged on the parent's restore command
 * re-raises CanExecuteRestoreLicense. Features are wrapped in LicenseFeatureViewModel objects
 * ordered by display name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Neo.ApplicationFramework.License.Api;
using LicenseManagementTool.Annotations;
using LicenseManagementTool.Model;
using LicenseManagementTool.Properties;

namespace LicenseManagementTool.ViewModel
{
    public sealed class LicenseProductViewModel : INotifyPropertyChanged
    {
        readonly ILicenseProductInformation m_ProductInformation;
        readonly LicenseKeyViewModel m_ParentViewModel;
        IEnumerable<LicenseFeatureViewModel> features;

        public LicenseProductViewModel(ILicenseProductInformation product, LicenseKeyViewModel parent, IAdvancedUiService advancedUiService)
        {
            AdvancedUiService = advancedUiService;
            m_ProductInformation = product;
            m_ParentViewModel = parent;
            // The parent's commands must already exist here, because the next statement subscribes
            // to RestoreLicenseCommand.
            m_ParentViewModel.PropertyChanged += OnParentViewModelOnPropertyChanged;
            m_ParentViewModel.RestoreLicenseCommand.CanExecuteChanged += (sender, args) =>
                FirePropertyChanged(nameof(CanExecuteRestoreLicense));
            // The query is deferred, so each enumeration of Features builds new
            // LicenseFeatureViewModel objects and sorts them again, including the enumeration done
            // by the parent's filtering.
            Features = from feature in product.Features select new LicenseFeatureViewModel(feature, LicenseType, AdvancedUiService)
            into feature orderby feature.FeatureDisplayName select feature;
        }

        void OnParentViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // nameof gives only the simple name, so these match the parent's IsDeleted and
            // IsShowingDetails notifications; all other parent changes are ignored.
            if (args.PropertyName == nameof(IsDeleted))
            {
                FirePropertyChanged(nameof(IsDeleted));
            }

            if (args.PropertyName == nameof(IsShowingDetails))
            {
                FirePropertyChanged(nameof(IsShowingDetails));
            }
        }

        public ICommand RestoreLicenseCommand => m_ParentViewModel.RestoreLicenseCommand;

        /// <summary>
        /// Passes a null parameter; the result follows the parent's CanRestoreLicense.
        /// </summary>
        public bool CanExecuteRestoreLicense => RestoreLicenseCommand.CanExecute(null);

        public string ProductName => m_ProductInformation.Name;

        public LicenseType LicenseType => m_ParentViewModel.LicenseType;

        public bool IsDeleted => m_ParentViewModel.IsDeleted;

        public bool IsShowingDetails => m_ParentViewModel.IsShowingDetails;

        public string ProductDisplayName
        {
            get
            {
                // USB keys are anonymous.
                return m_ParentViewModel.LicenseType != LicenseType.UsbKey
                    ? ProductName
                    : Resources.USBLicense;
            }
        }

        public IEnumerable<LicenseFeatureViewModel> Features
        {
            get => features;
            set
            {
                if (Equals(features, value))
                    return;
                features = value;
                FirePropertyChanged(nameof(Features));
            }
        }

        public int ProductId => m_ProductInformation.Id;

        public bool CloneProtected => m_ProductInformation.CloneProtected;

        public bool Detachable => m_ProductInformation.Detachable;

        public string FingerprintChange => m_ProductInformation.FingerprintChange;
        public IAdvancedUiService AdvancedUiService { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised on the calling thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
