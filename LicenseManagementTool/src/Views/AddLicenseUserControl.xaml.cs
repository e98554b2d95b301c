/*
 * Code-behind for the add-license control that puts keyboard focus in the license text entry once
 * the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace LicenseManagementTool.Views;

public partial class AddLicenseUserControl
{
    public AddLicenseUserControl()
    {
        InitializeComponent();
    }

    void OnControlLoaded(object sender, RoutedEventArgs e)
    {
        m_LicenseTextEntry.Focus();
    }
}
