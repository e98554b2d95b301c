/*
 * Exposes a status service's last license message and overall status to a view, turning the
 * service's change notifications into change events for its own derived properties. The
 * constructor subscribes to the service once. A change to LastLicenseMessage raises a change for
 * the description text, and a change to Status raises one for visibility. Both properties read the
 * service on every access, so nothing is cached here and bindings always see the service's current
 * values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using LicenseManagementTool.Annotations;
using LicenseManagementTool.Model;

namespace LicenseManagementTool.ViewModel;

#region ViewModel
///<summary>
/// View model of GeneralStatusView.
///</summary>
[UsedImplicitly]
public sealed class GeneralStatusViewModel : INotifyPropertyChanged
{
    #region Public Methods

    ///<summary>
    /// Constructor.
    ///</summary>
    ///<param name="generalStatusService">The <see cref="IGeneralStatusService"/> that should be used by this module.</param>
    public GeneralStatusViewModel(IGeneralStatusService generalStatusService)
    {
        m_GeneralStatusService = generalStatusService;

        m_GeneralStatusService.PropertyChanged += (_, args) =>
        {
            // Service property names are mapped to this view model's property names; any other
            // property name from the service is ignored.
            if (args.PropertyName == nameof(IGeneralStatusService.LastLicenseMessage))
                FirePropertyChanged(nameof(LicenseModelStatusAsExtendedUserMessage));

            if (args.PropertyName == nameof(IGeneralStatusService.Status))
            {
                FirePropertyChanged(nameof(IsVisible));
            }
        };
    }

    #endregion

    #region Public Properties

    ///<summary>
    /// Gets the license message extended
    ///</summary>
    public string LicenseModelStatusAsExtendedUserMessage => m_GeneralStatusService.LastLicenseMessage.Description;

    /// <summary>
    /// Returns whether the module should be visible.
    /// </summary>
    public bool IsVisible => m_GeneralStatusService.Status != GeneralStatusValues.Neutral;

    #endregion
    
    #region Private Member Variables

    private readonly IGeneralStatusService m_GeneralStatusService;

    #endregion

    #region INotifyPropertyChange

    #pragma warning disable 1591 // Disable "Missing XML comment for publicly visible type or member"

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    void FirePropertyChanged([CallerMemberName] string propertyName = null)
    {
        // When no view has subscribed the event is null and nothing is raised.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #pragma warning restore 1591
}
#endregion ViewModel
