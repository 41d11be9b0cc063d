// Stand-in for Xamarin.Forms' resource-loading internals that generated XAML code calls: a dynamic resource marker,
// ResourceLoader (no hot-reload provider here) and the XAML file provider hook.
using System;
using System.Reflection;

namespace Xamarin.Forms.Internals
{
    // Setter value meaning "the resource with this key, followed while the element lives".
    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    public static class ResourceLoader
    {
        public static Func<ResourceLoadingQuery, ResourceLoadingResponse> ResourceProvider2 { get; set; }
        public static bool IsEnabled => ResourceProvider2 != null;
        public static bool CanProvideContentFor(ResourceLoadingQuery query) => ResourceProvider2?.Invoke(query) != null;

        public class ResourceLoadingQuery
        {
            public AssemblyName AssemblyName { get; set; }
            public string ResourcePath { get; set; }
            public object Instance { get; set; }
        }

        public class ResourceLoadingResponse
        {
            public string ResourceContent { get; set; }
        }
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public static class XamlLoader
    {
        // Optional: returns the XAML text for a type (tried before the embedded resources).
        public static Func<Type, string> XamlFileProvider { get; internal set; }
    }
}
