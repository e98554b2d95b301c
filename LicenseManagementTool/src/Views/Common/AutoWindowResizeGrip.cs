/*
 * A resize grip that hands mouse presses to native window handling instead of WPF's own. Preview
 * left-button-down sends a system size command to the hosting window's handle. Mouse down releases
 * mouse capture and sends a non-client button-down on the caption. Both handlers look up the
 * HwndSource for the grip and do nothing if the grip is not hosted in one.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace LicenseManagementTool.Views.Common;

internal class AutoWindowResizeGrip : ResizeGrip
{
    const uint WM_NCLBUTTONDOWN = 0xA1;
    const uint HTCAPTION = 0x2;
    const uint WM_SYSCOMMAND = 0x0112;
    const uint SC_SIZE = 61440;

    #region Import_DLL

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    static extern bool ReleaseCapture();

    #endregion

    #region Public methods

    public AutoWindowResizeGrip()
    {
        Cursor = Cursors.SizeNWSE;
        MouseDown += OnMouseDown;
        PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
    }

    #endregion

    #region Private Methods

    static void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Capture is released first so the native message that follows is not held back by WPF's
        // mouse capture.
        ReleaseCapture();

        var hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        if (hwndSource != null)
            SendMessage(hwndSource.Handle, WM_NCLBUTTONDOWN, new IntPtr(HTCAPTION), IntPtr.Zero);
    }

    static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        if (hwndSource != null)
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, new IntPtr(SC_SIZE + 8), IntPtr.Zero);
    }

    #endregion
}
