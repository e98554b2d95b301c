/*
 * Defines the content shown on a move-step button: a header, a description, a checked flag and an
 * image, each held in a dependency property so that callers can bind to it. A plain flag sets
 * whether the check box is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LicenseManagementTool.Views.MoveSteps;

public partial class MoveButtonContent
{
    /// <summary>
    /// This is a plain CLR property, so it can be set in XAML or code but cannot be bound.
    /// </summary>
    public bool CheckBoxVisibility { get; set; } = true;

    public MoveButtonContent()
    {
        // This runs first, so the placeholder assignments after it replace any Header or
        // Description that the control's own markup sets on itself.
        InitializeComponent();

        // Placeholder text. Attribute values given where the control is used replace it.
        Header = "Header";
        Description = "Description";
    }

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(MoveButtonContent));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register(nameof(Description), typeof(string), typeof(MoveButtonContent));

    /// <summary>
    /// No metadata is given, so IsChecked starts false and does not bind two-way by default. A
    /// binding that must write back needs Mode=TwoWay.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(MoveButtonContent));

    /// <summary>
    /// This property starts null until a caller sets it, because the constructor gives it no value.
    /// </summary>
    public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(MoveButtonContent));
}
