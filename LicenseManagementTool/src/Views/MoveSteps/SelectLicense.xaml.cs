/*
 * Code-behind for the license selection step, which clears the move flag on the previous
 * selection, flags the new one, and refreshes empty-list state on load.
 */
using System.Windows.Controls;

using LicenseManagementTool.ViewModel;

namespace LicenseManagementTool.Views.MoveSteps;

public partial class SelectLicense
{
    public SelectLicense()
    {
        InitializeComponent();
        // The cast assumes DataContext is a MoveLicenseViewModel by the time Loaded fires.
        Loaded += (_, _) => { ((MoveLicenseViewModel)DataContext).FireEmptyListEvents(); };
    }

    void LicenseListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The old flag is cleared even when nothing new is added, so a pure deselect leaves
        // SelectedLicense set but unflagged.
        if (((MoveLicenseViewModel)DataContext)?.SelectedLicense?.MoveSelected == true)
            ((MoveLicenseViewModel)DataContext).SelectedLicense.MoveSelected = false;

        if (e.AddedItems.Count > 0 && e.AddedItems[0] is LicenseKeyViewModel licenseKeyViewModel)
        {
            licenseKeyViewModel.MoveSelected = true;
            ((MoveLicenseViewModel)DataContext).SelectedLicense = licenseKeyViewModel;
        }
    }
}
