/*
 * Registers a Xamarin.Forms dependency that tracks whether the soft keyboard is open and can hide
 * it. OnGlobalLayout, shaped as a layout-change handler, polls the input method manager. It raises
 * KeyboardIsShown or KeyboardIsHidden only when the state flips, using wasShowingKeyboard to
 * remember the previous reading. HideKeyboard works on its own, fetching a fresh manager from the
 * current Forms context.
 */
[assembly: Xamarin.Forms.Dependency(typeof(VelvaTix.Android.Commons.Services.KeyboardHelper))]

namespace VelvaTix.Android.Commons.Services
{
	using global::Android.App;
	using global::Android.Content;
	using global::Android.OS;
	using global::Android.Views;
	using global::Android.Views.InputMethods;
	using Java.Lang;
	using DorteTec.Services.Interfaces;
	using Image = Xamarin.Forms.ImageSource;
	using Xamarin.Forms;

	public class KeyboardHelper : IKeyboardHelper
	{
		/// <summary>
		/// Holds the previous observed state, which is compared with each new reading so repeated
		/// layout passes do not raise duplicate events.
		/// </summary>
		private bool wasShowingKeyboard;
		private InputMethodManager inputMethodManager;

		public event System.EventHandler KeyboardIsShown;
		public event System.EventHandler KeyboardIsHidden;
		public bool IsShowingKeyboard { get; set; }

		public KeyboardHelper()
		{
			this.IsShowingKeyboard = false;
			this.wasShowingKeyboard = false;
		}

		public void OnGlobalLayout(object sender, System.EventArgs args)
		{
			this.GetInputMethodManager();

			bool keyboardIsShown = this.IsCurrentlyShown();
			if (!this.wasShowingKeyboard && keyboardIsShown)
			{
				this.KeyboardIsShown?.Invoke(this, System.EventArgs.Empty);

				this.wasShowingKeyboard = true;
				this.IsShowingKeyboard = true;
			}
			else if (this.wasShowingKeyboard && !keyboardIsShown)
			{
				this.KeyboardIsHidden?.Invoke(this, System.EventArgs.Empty);

				this.wasShowingKeyboard = false;
				this.IsShowingKeyboard = false;
			}
		}

		private bool IsCurrentlyShown()
		{
			// Treats the input method accepting text as the keyboard being visible.
			return this.inputMethodManager.IsAcceptingText;
		}

		private void GetInputMethodManager()
		{
			// A zero Handle means the Java peer behind the cached manager is gone, so the manager
			// is fetched again.
			if (this.inputMethodManager == null || this.inputMethodManager.Handle == System.IntPtr.Zero)
			{
				Context context = Xamarin.Forms.Forms.Context;
				this.inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
			}
		}

		private void SubscribeEvents()
		{
			Activity? content = Xamarin.Forms.Forms.Context as Activity;

			content.Window.DecorView.ViewTreeObserver.GlobalLayout += this.OnGlobalLayout; ;
		}

		public void HideKeyboard()
		{
			Context context = Xamarin.Forms.Forms.Context;
			InputMethodManager inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

			if (inputMethodManager != null && context is Activity content)
			{
				Activity? tmp = context as Activity;
				// If no view has focus, the token is null.
				IBinder token = (context as Activity).CurrentFocus?.WindowToken;
				inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);

				tmp.Window.DecorView.ClearFocus();
			}
		}
	}
}
