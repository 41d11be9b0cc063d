// Stand-in for the Xamarin.CommunityToolkit pieces the app imports: MediaElement, IconTintColorEffect, EventToCommandBehavior,
// ObservableObject/ObservableRangeCollection, LocalizationResourceManager, the toast extension and the markup Bind.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }

    /// <summary>A media source: a file or a URI.</summary>
    public class MediaSource
    {
        MediaSource(string text) { Text = text; }
        public string Text { get; }
        public static MediaSource FromFile(string file) => new MediaSource(file);
        public static MediaSource FromUri(Uri uri) => new MediaSource(uri.AbsoluteUri);
        public static implicit operator MediaSource(string source) => source == null ? null : new MediaSource(source);
        public override string ToString() => Text;
    }

    /// <summary>A media player view: its source and playing state (the device shows no picture and plays no sound).</summary>
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null,
            propertyChanged: (b, o, n) => ((MediaElement)b).CurrentState = n == null ? MediaElementState.Closed : ((MediaElement)b).AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);
        public static readonly BindableProperty IsLoopingProperty = BindableProperty.Create(nameof(IsLooping), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty ShowsPlaybackControlsProperty = BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        public MediaSource Source { get => (MediaSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public bool IsLooping { get => (bool)GetValue(IsLoopingProperty); set => SetValue(IsLoopingProperty, value); }
        public bool ShowsPlaybackControls { get => (bool)GetValue(ShowsPlaybackControlsProperty); set => SetValue(ShowsPlaybackControlsProperty, value); }
        public MediaElementState CurrentState { get => (MediaElementState)GetValue(CurrentStateProperty); private set => SetValue(CurrentStateProperty, value); }

        public void Play() { if (Source != null) CurrentState = MediaElementState.Playing; }
        public void Pause() { if (CurrentState == MediaElementState.Playing) CurrentState = MediaElementState.Paused; }
        public void Stop() { if (Source != null) CurrentState = MediaElementState.Stopped; }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Tints the icon of an image, image button or button (an attached property).</summary>
    public static class IconTintColorEffect
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), default(Color));
        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);
        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>Runs Command(CommandParameter) when the attached element raises the event named EventName.</summary>
    public class EventToCommandBehavior : Behavior
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);
        EventInfo eventInfo;
        Delegate handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event {EventName} on {bindable.GetType().Name}");
            handler = new Action<object, EventArgs>(OnEvent).Method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, EventArgs e)
        {
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanging = null, Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            onChanging?.Invoke();
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>An observable collection that adds, removes or replaces many items with one notification.</summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() { }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            var added = collection.ToList();
            if (added.Count == 0) return;
            CheckReentrancy();
            int start = Count;
            foreach (var item in added) Items.Add(item);
            Notify(notificationMode == NotifyCollectionChangedAction.Reset
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            bool removed = false;
            foreach (var item in collection.ToList()) removed |= Items.Remove(item);
            if (removed) Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            var items = collection.ToList();
            Items.Clear();
            foreach (var item in items) Items.Add(item);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void Notify(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>Localized strings of a resource manager in the current culture.</summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();
        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource) => resourceManager = resource;
        public void Init(ResourceManager resource, CultureInfo initialCulture) { resourceManager = resource; CurrentCulture = initialCulture; }

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set { currentCulture = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null)); }
        }

        public string GetValue(string text) => resourceManager?.GetString(text, CurrentCulture) ?? throw new InvalidOperationException("Call Init first.");
        public string this[string text] => GetValue(text);
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>A toast over the page, shown by the device.</summary>
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            Android.Device.DeviceHooks.Show("Toast: " + message);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    public static class BindableObjectExtensions
    {
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source));
            return bindable;
        }
    }
}
