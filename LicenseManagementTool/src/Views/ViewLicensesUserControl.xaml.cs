/*
 * Code-behind for the license list view. On load it asks the view model to raise its empty-list
 * events. It forwards mouse-wheel input from the inner list box to the list box's parent so the
 * enclosing container scrolls. A repeat-button invocation with Ctrl held runs the delay-counter
 * increment command.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

using LicenseManagementTool.ViewModel;

namespace LicenseManagementTool.Views;

public partial class ViewLicensesUserControl : INotifyPropertyChanged
{
    #region Public Methods    
    public ViewLicensesUserControl()
    {
        InitializeComponent();

        // DataContext is read during construction; if it is not a ViewLicensesViewModel at that
        // moment, the Loaded handler is never attached.
        if (DataContext is not ViewLicensesViewModel viewModel)
            return;

        Loaded += (_, _) => { viewModel.FireEmptyListEvents(); };
    }
    #endregion Public Methods    

    #region Private Methods    
    
    void OnLicenseKeyListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Events that are already handled are skipped.
        if (sender is not ListBox || e.Handled)
            return;

        // Marking the event handled keeps the list box from consuming the wheel; a new
        // MouseWheelEvent raised on the parent lets the outer container scroll instead.
        e.Handled = true;

        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        (((Control) sender).Parent as UIElement).RaiseEvent(eventArg);
    }

    private void OnRepeatButtonClick(object sender, PreviewInvokeEventArgs e)
    {
        // Either Ctrl key counts; without Ctrl the invocation does nothing here.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            ((ViewLicensesViewModel)DataContext).IncrementDelayCounterCommand.Execute(null);
    }

    #endregion Private Methods    

    #region INotifyPropertyChange

#pragma warning disable 1591 // Disable "Missing XML comment for publicly visible type or member"

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;
    public virtual void FirePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
#pragma warning restore 1591

    #endregion
}
