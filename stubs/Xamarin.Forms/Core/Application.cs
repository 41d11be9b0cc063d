// Stand-in for Xamarin.Forms' Application: Current, MainPage, the app-wide modal stack, Properties (kept in memory,
// saved to PlatformHost.PropertiesPath when the host sets one), Resources and the lifecycle the host drives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Application : Element, IResourcesProvider, IElementConfiguration<Application>
    {
        static Application _current;
        readonly PlatformConfigurationRegistry<Application> _platformConfigurations;
        readonly List<Page> _modalStack = new List<Page>();
        ResourceDictionary _resources;
        Dictionary<string, object> _properties;
        Page _mainPage;

        public Application()
        {
            _platformConfigurations = new PlatformConfigurationRegistry<Application>(this);
            Current = this;
        }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        // Replacing the main page drops the modal pages, as the Android host does.
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (_mainPage == value) return;
                var top = TopPage;
                foreach (var modal in _modalStack) if (modal.Parent == this) modal.Parent = null;
                _modalStack.Clear();
                var old = _mainPage;
                _mainPage = value;
                top?.SendDisappearing();
                if (old != null && old.Parent == this) old.Parent = null;
                value.Parent = this;
                value.SendAppearing();
                OnPropertyChanged();
            }
        }

        public IReadOnlyList<Page> ModalStack => _modalStack;
        public override IReadOnlyList<Element> LogicalChildren => _mainPage == null ? new Element[0] : new Element[] { _mainPage };

        // The page on screen: the top modal page, else MainPage.
        public Page TopPage => _modalStack.Count > 0 ? _modalStack[_modalStack.Count - 1] : _mainPage;

        public bool IsResourcesCreated => _resources != null;

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null) Resources = new ResourceDictionary();
                return _resources;
            }
            set
            {
                if (_resources == value) return;
                _resources = value;
                if (value != null) value.ValuesChanged += (s, keys) => NotifyResourcesChanged(keys);
                NotifyResourcesChanged(null);
            }
        }

        void NotifyResourcesChanged(ICollection<string> keys)
        {
            _mainPage?.OnParentResourcesChanged(keys);
            foreach (var modal in _modalStack.ToArray()) modal.OnParentResourcesChanged(keys);
        }

        public IDictionary<string, object> Properties => _properties ?? (_properties = LoadProperties());

        internal void PushModal(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            var previous = TopPage;
            _modalStack.Add(page);
            page.Parent = this;
            previous?.SendDisappearing();
            page.SendAppearing();
        }

        internal Page PopModal(Page page = null)
        {
            if (_modalStack.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            page = page ?? _modalStack[_modalStack.Count - 1];
            bool wasTop = page == TopPage;
            _modalStack.Remove(page);
            if (wasTop) { page.SendDisappearing(); TopPage?.SendAppearing(); }
            if (page.Parent == this) page.Parent = null;
            return page;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        public void SendStart() => OnStart();

        public void SendSleep()
        {
            OnSleep();
            SavePropertiesAsync();
        }

        public void SendResume() => OnResume();
        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => _platformConfigurations.On<T>();

        // Properties are stored as (type name, invariant text) pairs: the primitive values Xamarin.Forms can persist.
        public Task SavePropertiesAsync()
        {
            // With no PropertiesPath set by the host, Properties live only in memory and are never
            // written, whereas Xamarin.Forms persists them on the device.
            var path = PlatformHost.PropertiesPath;
            if (path == null || _properties == null) return Task.CompletedTask;
            var stored = new Dictionary<string, string[]>();
            foreach (var pair in _properties)
                if (pair.Value is IConvertible c)
                    stored[pair.Key] = new[] { pair.Value.GetType().FullName, pair.Value is DateTime d ? d.ToString("o") : c.ToString(CultureInfo.InvariantCulture) };
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(stored));
            return Task.CompletedTask;
        }

        static Dictionary<string, object> LoadProperties()
        {
            var properties = new Dictionary<string, object>();
            var path = PlatformHost.PropertiesPath;
            if (path == null || !File.Exists(path)) return properties;
            var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path));
            foreach (var pair in stored)
            {
                var type = Type.GetType(pair.Value[0]);
                if (type != null) properties[pair.Key] = type == typeof(string) ? pair.Value[1]
                    : type == typeof(DateTime) ? DateTime.Parse(pair.Value[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : Convert.ChangeType(pair.Value[1], type, CultureInfo.InvariantCulture);
            }
            return properties;
        }
    }
}
