// Stand-in for Plugin.Messaging's phone dialer: the call the device places is shown as a line (DeviceHooks.Show).
namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new DeviceMessaging();

        class DeviceMessaging : IMessaging, IPhoneCallTask
        {
            public IPhoneCallTask PhoneDialer => this;
            /// <summary>
            /// This is always true here, whereas Plugin.Messaging first checks that the device has
            /// an app that can place the call.
            /// </summary>
            public bool CanMakePhoneCall => true;

            public void MakePhoneCall(string number, string name = null)
            {
                if (string.IsNullOrWhiteSpace(number)) throw new System.ArgumentNullException(nameof(number));
                Android.Device.DeviceHooks.Show($"Chiamata {number}" + (string.IsNullOrWhiteSpace(name) ? "" : $" ({name})"));
            }
        }
    }
}
