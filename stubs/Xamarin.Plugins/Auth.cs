// Stand-in for Xamarin.Auth: the namespace the Android head imports; an account as Xamarin.Auth stores it.
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties = null)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
        }

        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; }
    }
}
