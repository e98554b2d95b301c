/*
 * Code-behind for the circular progress bar; it only loads its markup.
 */
namespace LicenseManagementTool.Views.Common;

public partial class CircularProgressBar
{
    
    public CircularProgressBar()
    {
        InitializeComponent();
    }
}
