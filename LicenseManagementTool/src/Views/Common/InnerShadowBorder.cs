/*
 * Defines a user control that holds six settings for an inner shadow: depth, blur radius,
 * direction, color, opacity and corner radius. Each setting is a dependency property, so styles,
 * bindings and markup can set it. The constructor gives every setting a starting value, and values
 * set on an instance replace those starting values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LicenseManagementTool.Views.Common;

public partial class InnerShadowBorder : UserControl
{
    /// <summary>
    /// Registered without metadata, so each property defaults to zero or an empty Color until the
    /// constructor sets it.
    /// </summary>
    public static readonly DependencyProperty ShadowDepthProperty = DependencyProperty.Register(nameof(ShadowDepth), typeof(double), typeof(InnerShadowBorder));

    public static readonly DependencyProperty ShadowBlurRadiusProperty = DependencyProperty.Register(nameof(ShadowBlurRadius), typeof(double), typeof(InnerShadowBorder));

    public static readonly DependencyProperty ShadowDirectionProperty = DependencyProperty.Register(nameof(ShadowDirection), typeof(double), typeof(InnerShadowBorder));

    public static readonly DependencyProperty ShadowColorProperty = DependencyProperty.Register(nameof(ShadowColor), typeof(Color), typeof(InnerShadowBorder));

    public static readonly DependencyProperty ShadowOpacityProperty = DependencyProperty.Register(nameof(ShadowOpacity), typeof(double), typeof(InnerShadowBorder));

    /// <summary>
    /// A single double rather than a CornerRadius struct, so all four corners share one radius.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(double), typeof(InnerShadowBorder));

    /// <summary>
    /// Keep these wrappers as bare GetValue/SetValue calls, because WPF bindings and the XAML
    /// loader write through the registered property and skip the setter, so any extra logic added
    /// here would not run.
    /// </summary>
    public double ShadowDepth
    {
        get => (double)GetValue(ShadowDepthProperty);
        set => SetValue(ShadowDepthProperty, value);
    }

    public double ShadowBlurRadius
    {
        get => (double)GetValue(ShadowBlurRadiusProperty);
        set => SetValue(ShadowBlurRadiusProperty, value);
    }

    public double ShadowDirection
    {
        get => (double)GetValue(ShadowDirectionProperty);
        set => SetValue(ShadowDirectionProperty, value);
    }

    public Color ShadowColor
    {
        get => (Color)GetValue(ShadowColorProperty);
        set => SetValue(ShadowColorProperty, value);
    }

    public double ShadowOpacity
    {
        get => (double)GetValue(ShadowOpacityProperty);
        set => SetValue(ShadowOpacityProperty, value);
    }

    public double CornerRadius
    {
        get => (double)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// These are local values, so attributes on an instance override them. BorderThickness 0
    /// removes the control's own border.
    /// </summary>
    public InnerShadowBorder()
    {
        ShadowDepth = 1;
        ShadowBlurRadius = 5;
        ShadowDirection = 330;
        ShadowColor = Colors.Black;
        ShadowOpacity = 1;
        CornerRadius = 15;
        BorderThickness = new Thickness(0);
    }
}
