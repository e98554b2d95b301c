/*
 * Code-behind for the empty-list placeholder; it only loads its markup.
 */
namespace LicenseManagementTool.Views.Common;

public partial class EmptyList
{
    public EmptyList()
    {
        InitializeComponent();
    }
}
