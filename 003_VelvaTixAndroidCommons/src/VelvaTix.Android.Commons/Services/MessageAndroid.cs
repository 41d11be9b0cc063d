/*
 * Registers a Xamarin.Forms dependency that shows a message as a long or short Android toast,
 * using the application context so no activity is needed.
 */
[assembly: Xamarin.Forms.Dependency(typeof(DorteTec.Droid.Services.MessageAndroid))]

namespace DorteTec.Droid.Services
{
	using Android.App;
	using Android.Widget;
	using DorteTec.Services.Interfaces;
	using Xamarin.Forms;

	public class MessageAndroid : IMessage
	{
		public void LongAlert(string message)
		{
			Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
		}

		public void ShortAlert(string message)
		{
			Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
		}
	}
}
