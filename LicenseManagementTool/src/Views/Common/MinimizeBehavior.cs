using System.Windows;
using System.Windows.Interactivity;

namespace LicenseManagementTool.Views.Common;

/// <summary>
/// Minimizes the window it is attached to.
/// </summary>
public class MinimizeBehavior : Behavior<Window>
{
    public void Minimize()
    {
        AssociatedObject.WindowState = WindowState.Minimized;
    }
}
