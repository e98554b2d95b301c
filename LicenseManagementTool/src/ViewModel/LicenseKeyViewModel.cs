/*
 * Wraps one license key for display in a list, exposing its data, remove and restore commands,
 * visibility under a text filter, and flyout and detail state. The constructor builds one
 * LicenseProductViewModel per product of the key and passes itself as the parent, so each product
 * can follow this object's IsDeleted and IsShowingDetails notifications. Remove and Restore go
 * through the license services and then raise IsDeleted and Movable, because both are read from
 * the key rather than stored here. The owning list calls SetFilterString, which sets
 * IsVisibleDueToFilter; that flag and the key's deletion state together decide IsVisibleInList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Neo.ApplicationFramework.License.Api;
using LicenseManagementTool.Annotations;
using LicenseManagementTool.Model;
using LicenseManagementTool.Properties;

namespace LicenseManagementTool.ViewModel
{
    public sealed class LicenseKeyViewModel : INotifyPropertyChanged
    {
        readonly ILicenseKeyInformation m_LicenseKeyInformation;
        readonly List<LicenseProductViewModel> m_Products;
        readonly ILicenseServices m_LicenseServices;
        readonly IFileSystemService m_FileSystemService;
        /// <summary>
        /// Starts as an empty message; a remove sets a success or error message, and a background
        /// task sets an empty one again five seconds later.
        /// </summary>
        LicenseMessage lastOperationMessage = new LicenseMessage();
        bool moveSelected;
        bool isShowingDetails;
        bool isFlyoutExpandRequested;
        // for filtering
        bool isVisibleDueToFilter;

        public LicenseKeyViewModel(ILicenseKeyInformation key, ILicenseServices licenseServices,
                                   IFileSystemService fileSystemService, IAdvancedUiService advancedUiService)
        {
            AdvancedUiService = advancedUiService;
            m_LicenseServices = licenseServices;
            m_FileSystemService = fileSystemService;
            m_LicenseKeyInformation = key;
            m_Products = new List<LicenseProductViewModel>();
            // No filter has been applied yet, so the key starts out visible.
            IsVisibleDueToFilter = true;

            // The predicates read the key's Deleted state each time they are evaluated, so no
            // extra state is kept here for command availability. The commands must exist before
            // the product loop below, because each product subscribes to
            // RestoreLicenseCommand.CanExecuteChanged in its constructor.
            RemoveLicenseCommand = new RelayCommand(Remove, CanRemoveLicense);
            RestoreLicenseCommand = new RelayCommand(Restore, CanRestoreLicense);

            // m_Products is filled only here, once per product the key reports at construction.
            foreach (ILicenseProductInformation productInformation in m_LicenseKeyInformation.Products)
            {
                m_Products.Add(new LicenseProductViewModel(productInformation, this, AdvancedUiService));
            }
            key.PropertyChanged += OnKeyPropertyChanged;
        }

        /// <summary>
        /// Re-raises each key property change on this object under the same name.
        /// </summary>
        void OnKeyPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            FirePropertyChanged(propertyChangedEventArgs.PropertyName);
            // IsVisibleInList is computed from the key's Deleted state, so it has no change of its
            // own and must be raised here.
            if (propertyChangedEventArgs.PropertyName == nameof(ILicenseKeyInformation.Deleted))
            {
                FirePropertyChanged(nameof(IsVisibleInList));
            }
        }

        public IAdvancedUiService AdvancedUiService { get; }

        public ICommand RemoveLicenseCommand { get; }
        public ICommand RestoreLicenseCommand { get; }

        public bool MoveSelected
        {
            get => moveSelected;
            set
            {
                if (moveSelected == value)
                    return;
                moveSelected = value;
                FirePropertyChanged(nameof(MoveSelected));
            }
        }

        public long LicenseKeyId => m_LicenseKeyInformation.Id;

        public LicenseType LicenseType => m_LicenseKeyInformation.Type;

        public bool IsFlyoutExpandRequested
        {
            get => isFlyoutExpandRequested;
            set
            {
                if (isFlyoutExpandRequested == value)
                    return;
                isFlyoutExpandRequested = value;
                // IsFlyoutActuallyExpanded depends on this flag, so it is raised on every change
                // along with the flag itself.
                FirePropertyChanged(nameof(IsFlyoutActuallyExpanded));
                FirePropertyChanged(nameof(IsFlyoutExpandRequested));
            }
        }

        public bool IsShowingDetails
        {
            get => isShowingDetails;
            set
            {
                if (isShowingDetails == value)
                    return;
                isShowingDetails = value;
                // Same reason as in IsFlyoutExpandRequested: the derived flyout flag changes
                // whenever this one does.
                FirePropertyChanged(nameof(IsFlyoutActuallyExpanded));
                FirePropertyChanged(nameof(IsShowingDetails));
            }
        }

        /// <summary>
        /// Example: details hidden but an expand requested gives true; both false gives false.
        /// </summary>
        public bool IsFlyoutActuallyExpanded => IsShowingDetails || IsFlyoutExpandRequested;

        public bool IsDeleted => m_LicenseKeyInformation.Deleted;

        public LicenseMessage LastOperationMessage
        {
            get => lastOperationMessage;
            set
            {
                // object.Equals skips the notification when the same instance, or one that reports
                // itself equal, is assigned again.
                if (Equals(lastOperationMessage, value))
                    return;
                lastOperationMessage = value;
                FirePropertyChanged(nameof(LastOperationMessage));
            }
        }

        public IEnumerable<LicenseProductViewModel> Products => m_Products;

        public bool IsVisibleDueToFilter
        {
            get => isVisibleDueToFilter;
            private set
            {
                if (isVisibleDueToFilter == value)
                    return;
                isVisibleDueToFilter = value;
                FirePropertyChanged(nameof(IsVisibleInList));
                FirePropertyChanged(nameof(IsVisibleDueToFilter));
            }
        }

        public bool IsVisibleInList
        {
            // either not deleted licenses, or licenses that are purchased. WELDERA will not alow removal
            // of their purchased licenses.
            get
            {
                // Example: a deleted Purchased key that matches the filter stays visible; a
                // deleted key of any other type is hidden; any key that fails the filter is hidden
                // whatever its state.
                return IsVisibleDueToFilter && (!IsDeleted || LicenseType == LicenseType.Purchased);
            }
        }

        public bool Movable
        {
            // Deleted keys cannot be moved
            get
            {
                // Only non-deleted Purchased keys can be moved.
                return !IsDeleted && LicenseType == LicenseType.Purchased;
            }
        }

        void Remove()
        {
            // IsDeleted and Movable are read through from the key, so they are raised here after
            // the service call, whatever result it returns.
            LicenseResult result = m_LicenseServices.Remove(m_LicenseKeyInformation);
            SetLicenseRemoveMessage(result);
            FirePropertyChanged(nameof(IsDeleted));
            FirePropertyChanged(nameof(Movable));
        }

        void SetLicenseRemoveMessage(LicenseResult result)
        {
            if (result == LicenseResult.OK)
            {
                LastOperationMessage = new LicenseMessage(result, Resources.LicenseResultDeleteLicenseSucceded, string.Empty);
            }
            else
            {
                LastOperationMessage = new LicenseMessage(result, Resources.LicenseResultErrorDuringDeleteLicense, string.Empty);
            }

            // The delayed reset is not awaited; each remove starts its own five-second delay,
            // after which the message is set to an empty one from a thread-pool thread.
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay(5000);
                LastOperationMessage = new LicenseMessage();
            });
        }

        /// <summary>
        /// Easy case: if there's no filter, we're visible. 
        /// Add case: the filter string is found in the product name or feature name.
        /// </summary>
        public void SetFilterString([NotNull] string filterString)
        {
            // Null is handled the same as empty, so a list that has no filter yet can pass its
            // unset filter string.
            if (string.IsNullOrEmpty(filterString))
            {
                IsVisibleDueToFilter = true;
                return;
            }

            // Current-culture, case-insensitive substring match on the product display name or any
            // feature display name; for example "net" matches "Network". For USB keys the display
            // name is the USB label, not the product name.
            IsVisibleDueToFilter = Products.Any(product =>

            product.ProductDisplayName.IndexOf(filterString, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
            product.Features.Any(feature => feature.FeatureDisplayName.IndexOf(filterString, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }


        void Restore()
        {
            // Same notification pattern as Remove, since the restored state is read from the key.
            m_LicenseServices.Restore(m_LicenseKeyInformation);
            FirePropertyChanged(nameof(IsDeleted));
            FirePropertyChanged(nameof(Movable));
        }

        bool CanRestoreLicense()
        {
            // All three must hold; the null check comes before Exists, so a key with no deleted
            // file name is never looked up on disk.
            return m_LicenseKeyInformation.Deleted &&
                   m_LicenseKeyInformation.DeletedFileName != null &&
                   m_FileSystemService.Exists(m_LicenseKeyInformation.DeletedFileName);
        }

        bool CanRemoveLicense()
        {
            return !m_LicenseKeyInformation.Deleted;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        internal void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised on the calling thread; when no name is passed, CallerMemberName supplies the
            // name of the calling member.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Example: a key with Id 42 and type Purchased gives "42(Purchased)".
            return $"{LicenseKeyId}({LicenseType})";
        }
    }
}
