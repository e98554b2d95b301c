/*
 * Code-behind for the select-fingerprint move step; it only loads markup.
 */
namespace LicenseManagementTool.Views.MoveSteps;

public partial class SelectFingerprint
{
    public SelectFingerprint()
    {
        InitializeComponent();
    }
}
