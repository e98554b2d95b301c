/*
 * Code-behind for the apply-license-file move step; it only loads markup.
 */
namespace LicenseManagementTool.Views.MoveSteps;

public partial class ApplyLicenseFile
{
    public ApplyLicenseFile()
    {
        InitializeComponent();
    }
}
