using System;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;

namespace DorteTec.Controller
{
	/// <summary>
	/// This class implements an invoker in order to invoke an action on the correct UI MAIN THREAD
	/// </summary>
	public static class Invoker
	{
		/// <summary>
		/// Invokes an action in the correct UI thread. In other words, it calls an action on the MAIN THREAD
		/// </summary>
		/// <param name="c">The UI environment. View can not be null</param>
		/// <param name="action">Anonymous method to be called on MAIN THREAD</param>
		public static void RunOnUIThread(IInvokable c, Action action)
		{
			// Exceptions from the check or from an action run inline are swallowed. A queued
			// action runs after this try has exited.
			try
			{
				// A null view skips the action silently.
				if (c == null)
					return;

				if (c.IsOnMainThread)
				{
					// Already on the main thread, so the action runs synchronously before this
					// method returns.
					action();
				}
				else
				{
					// Queued, so the action runs after this call has returned.
					Device.BeginInvokeOnMainThread(action);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
