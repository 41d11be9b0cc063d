using System;
using Xamarin.Forms;
using DorteTec.Views.Interfaces;

namespace DorteTec.Controller
{
	/// <summary>
	/// This is the base class controller for every Controller MVC pattern class witch uses a generic class to represent a "V"iew
	/// </summary>
	/// <typeparam name="V">The view</typeparam>
	public abstract class BaseController<V> where V : IInvokable
	{	
		/// <summary>
		/// View
		/// </summary>
		protected V _view;
		
		/// <summary>
		/// The view is kept for RunOnUIThread, which hands it to Invoker.
		/// </summary>
		public BaseController(V view)
		{
			_view = view;
		}
	
		/// <summary>
		/// OnLoad base method overrideble
		/// </summary>
		public virtual void OnLoad()
		{
		}

		/// <summary>
		/// CLOSE base method overrideble.
		/// Runs when clicking on back button.
		/// </summary>
		public virtual void Close()
		{
			// For a reference-type view this sets null. Invoker then drops every later
			// RunOnUIThread action without error.
			_view = default(V);
		}
		
		/// <summary>
		/// Property to navigate native views of screens
		/// </summary>
		public virtual INavigation Navigation { get; set; }

		/// <summary>
		/// Wrapper to invoke an action on MAIN THREAD
		/// </summary>
		/// <param name="action">The action to invoke</param>
		protected void RunOnUIThread(Action action)
		{
			// The view decides, through IsOnMainThread, whether the action runs inline or is
			// queued.
			Invoker.RunOnUIThread(_view, action);
		}
	}
}
