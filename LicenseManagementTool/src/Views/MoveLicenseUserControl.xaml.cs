namespace LicenseManagementTool.Views;

public partial class MoveLicenseUserControl
{
    /// <summary>
    /// The move wizard: its step buttons and the active step's control.
    /// </summary>
    public MoveLicenseUserControl()
    {
        InitializeComponent();
    }
}
