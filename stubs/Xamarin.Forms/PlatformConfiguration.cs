// Stand-in for Xamarin.Forms' platform-specifics: On<Platform>() configurations whose values are stored on the element
// (nothing on this host reads them). The platform markers live in the *Specific namespaces, where the project's code
// names them.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public interface IConfigPlatform { }

    public interface IConfigElement<out T> where T : Element
    {
        T Element { get; }
    }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement>
        where TPlatform : IConfigPlatform where TElement : Element
    { }

    public interface IElementConfiguration<out TElement> where TElement : Element
    {
        IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform;
    }

    /// <summary>
    /// Unlike Xamarin.Forms, this registry does not implement
    /// IElementConfiguration&lt;TElement&gt;, so it cannot be passed where that interface is
    /// expected.
    /// </summary>
    public class PlatformConfigurationRegistry<TElement> where TElement : Element
    {
        readonly TElement _element;
        readonly Dictionary<Type, object> _configurations = new Dictionary<Type, object>();

        public PlatformConfigurationRegistry(TElement element) { _element = element; }

        public IPlatformElementConfiguration<T, TElement> On<T>() where T : IConfigPlatform
        {
            if (!_configurations.TryGetValue(typeof(T), out var config))
                _configurations[typeof(T)] = config = new Configuration<T>(_element);
            return (IPlatformElementConfiguration<T, TElement>)config;
        }

        sealed class Configuration<T> : IPlatformElementConfiguration<T, TElement> where T : IConfigPlatform
        {
            public Configuration(TElement element) { Element = element; }
            public TElement Element { get; }
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public sealed class iOS : IConfigPlatform { }

    public static class ApplicationConfiguration
    {
        public static readonly BindableProperty EnableAccessibilityScalingForNamedFontSizesProperty = BindableProperty.Create(
            "EnableAccessibilityScalingForNamedFontSizes", typeof(bool), typeof(Forms.Application), true);

        public static IPlatformElementConfiguration<iOS, Forms.Application> SetEnableAccessibilityScalingForNamedFontSizes(
            this IPlatformElementConfiguration<iOS, Forms.Application> config, bool value)
        {
            config.Element.SetValue(EnableAccessibilityScalingForNamedFontSizesProperty, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    // Attached properties for Xamarin.Forms.TabbedPage (used from XAML as android:TabbedPage.ToolbarPlacement).
    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement",
            typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
    }
}
