/*
 * Code-behind for the generate-fingerprint move step; it only loads markup.
 */
namespace LicenseManagementTool.Views.MoveSteps;

public partial class GenerateFingerprint
{
    public GenerateFingerprint()
    {
        InitializeComponent();
    }
}
