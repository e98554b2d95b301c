using System;

namespace LicenseManagementTool.Annotations
{
    /// <summary>
    ///   Indicates that the value of the marked element could be <c>null</c> sometimes,
    ///   so the check for <c>null</c> is necessary before its usage.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the value of the marked element could never be <c>null</c>.
    /// </summary>
    /// <example><code>
    /// [NotNull] public object Foo() {
    ///   return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the marked method builds string by format pattern and (optional) arguments.
    ///   Parameter, which contains format string, should be given in constructor. The format string
    ///   should be in <see cref="M:string.Format(IFormatProvider,string,params object[])" />-like form
    /// </summary>
    /// <example><code>
    /// [StringFormatMethod("message")]
    /// public void ShowError(string message, params object[] args) { /* do something */ }
    /// public void Foo() {
    ///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method |
                    AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <param name="formatParameterName">
        ///   Specifies which parameter of an annotated method should be treated as format-string
        /// </param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // The name must match a parameter of the marked method, as "message" does in the
            // example above. Nothing here checks it; only code analysis reads it.
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    ///  Use this annotation to specify a type that contains static or const fields 
    ///  with values for the annotated property/field/parameter. 
    ///  The specified type will be used to improve completion suggestions.
    /// </summary>
    /// <example><code>
    /// namespace TestNamespace
    /// {
    ///     public class Constants
    ///     {
    ///         public static int INT_CONST  = 1;
    ///         public const string STRING_CONST = "1";
    ///     }
    ///
    ///     public class Class1
    ///     {
    ///         [ValueProvider("TestNamespace.Constants")] public int myField;
    ///         public void Foo([ValueProvider("TestNamespace.Constants")] string str) { }
    /// 
    ///         public void Test()
    ///         {
    ///             Foo(/*try completion here*/);//
    ///             myField = /*try completion here*/
    ///         }
    ///     }
    /// }
    /// </code></example>
    [AttributeUsage(
      AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// A full type name given as text, such as "TestNamespace.Constants". It is not resolved at
        /// runtime.
        /// </summary>
        public ValueProviderAttribute(string name)
        {
            Name = name;
        }
        /// <summary>
        /// NotNull is an analysis hint only; the constructor does not check for null.
        /// </summary>
        [NotNull] public string Name { get; private set; }
    }

    /// <summary>
    ///   Indicates that the function argument should be string literal and match one
    ///   of the parameters of the caller function. For example, ReSharper annotates
    ///   the parameter of <see cref="M:System.ArgumentNullException" />.
    /// </summary>
    /// <example><code>
    /// public void Foo(string param) {
    ///   if (param == null)
    ///     throw new ArgumentNullException("par"); // Warning: Cannot resolve symbol
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the marked parameter should be localized, i.e. contain
    ///   no white spaces
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Without an argument, localization is marked as required.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) { }
        /// <summary>
        /// Passing false marks the element as exempt from localization.
        /// </summary>
        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    ///   Indicates that the <c>==(...)</c> operator should not be used
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
                    AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>
    ///   When applied to target attribute, specifies a requirement for any type which is marked with
    ///   target attribute to implement or inherit specific type or types
    /// </summary>
    /// <example><code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
    /// public class ComponentAttribute : Attribute { }
    /// 
    /// [Component] // ComponentAttribute requires implementing IComponent interface
    /// public class MyComponent : IComponent { }
    /// </code></example>
    [BaseTypeRequired(typeof(Attribute))]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// The attribute on this class applies its own rule, so it may only mark attribute types. A
        /// null baseType is stored as given, since NotNull is only a hint.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }
        [NotNull] public Type BaseType { get; private set; }
    }

    /// <summary>
    ///   When applied to a parameter of delegate type, indicates that
    ///   parameter's method is executed right in the place of invokation
    ///   and does not get stored anywhere. Basically means that the method
    ///   is not a "closure".
    /// </summary>
    /// <remarks>
    ///   This attribute can be important to take into account when the
    ///   containing method gets code analyzed, e.g. monitors the changes
    ///   of some variables or works with resources.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute { }

    // ASP.NET MVC attributes

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC controller action or group of actions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }

    /// <summary>
    ///   Indicates that a method does not make any observable state changes.
    ///   The same as <c>System.Diagnostics.Contracts.PureAttribute</c>.
    /// </summary>
    /// <example><code>
    /// [Pure] int Multiply(int x, int y) { return x * y; }
    /// public void Foo() { 
    ///   const int a = 1, b = 2;
    ///   Multiply(a, b); // Waring: Return value of pure method is not used
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the marked method is a source template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute { }

    /// <summary>
    ///   Specifies a macro for a parameter of a source template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class MacroAttribute : Attribute
    {
        /// <summary>
        /// These are settable properties, so they are given as named arguments, e.g.
        /// [Macro(Expression = "...", Editable = 0)].
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// An int, not a bool; no range is checked here.
        /// </summary>
        public int Editable { get; set; }

        /// <summary>
        /// Allows to specify a project language type (CS, VB, etc.) to which template is applicable. Use "Any" value to specify universal templates applicable for any language.
        /// Otherwise, type name should be equal to <see cref="P:ReSharper.Plugins.CodeAnnotations.Impl.ProjectLanguage.SerializedName"/> property of target plugin.
        /// </summary>
        public string Target { get; set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates an MVC area master location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Assembly-level and repeatable, so one assembly can register several format strings. Each
        /// string is stored as given.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC area's partial view location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Same pattern as the other location-format attributes: one format string per use, kept
        /// unchanged.
        /// </summary>
        public AspMvcAreaPartialViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates a parameter as an MVC area view location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// One format string per use; several may be applied to the same assembly.
        /// </summary>
        public AspMvcAreaViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC master location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// One format string per use; several may be applied to the same assembly.
        /// </summary>
        public AspMvcMasterLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// One format string per use; several may be applied to the same assembly.
        /// </summary>
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC view location format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// One format string per use; several may be applied to the same assembly.
        /// </summary>
        public AspMvcViewLocationFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC master page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter is an MVC partial view.
    ///   If applied to a method, the MVC partial view name is determined by the method name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcPartialViewAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. Allows disabling inspections for MVC views within a class or a method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. When applied to a parameter of an attribute,
    ///   indicates that this parameter is an MVC display template name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. When applied to a parameter of an attribute,
    ///   indicates that this parameter is an MVC editor template name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. When applied to a parameter of an attribute,
    ///   indicates that this parameter is an MVC template name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute { }

    /// <summary>
    ///   ASP.NET MVC attribute. If applied to a parameter, indicates that the parameter 
    ///   is an MVC view. If applied to a method, the MVC view name is determined by the method name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcViewAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the marked symbol is used implicitly (e.g. via reflection or a container),
    ///   so it is not marked as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }

    /// <summary>
    ///   Indicates that the method is used to notify that a property value changed
    ///   (the <see cref="System.ComponentModel.INotifyPropertyChanged"/> pattern).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute { }
}
