// Stand-in for Xamarin.Forms' OnPlatform<T>, OnIdiom<T> and On: per-platform values, answered as Android on a phone.
using System.Collections.Generic;

namespace Xamarin.Forms
{
    // A value that depends on the platform: the one for this host (Android, phone).
    public interface IOnPlatformValue
    {
        object ValueForHost { get; }
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T> : IOnPlatformValue
    {
        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public object ValueForHost
        {
            get
            {
                foreach (var on in Platforms)
                    if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                        return TypeConversion.TryConvert(on.Value, typeof(T), out var v) ? v : on.Value;
                return Default;
            }
        }

        public static implicit operator T(OnPlatform<T> onPlatform) => (T)TypeConversion.Convert(onPlatform.ValueForHost, typeof(T));
    }

    public class OnIdiom<T> : IOnPlatformValue
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public T Default { get; set; }
        public object ValueForHost => !EqualityComparer<T>.Default.Equals(Phone, default) ? Phone : Default;
        public static implicit operator T(OnIdiom<T> onIdiom) => onIdiom.Phone;
    }

    [ContentProperty(nameof(Value))]
    public sealed class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }
}
