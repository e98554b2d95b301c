/*
 * Code-behind for the generate-license-file move step; it only loads markup.
 */
namespace LicenseManagementTool.Views.MoveSteps;

public partial class GenerateLicenseFile
{
    public GenerateLicenseFile()
    {
        InitializeComponent();
    }
}
