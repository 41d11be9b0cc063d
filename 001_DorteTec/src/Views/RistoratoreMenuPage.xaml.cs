/*
 * Builds the restaurant-owner menu page from XAML and hands its setup to a controller.
 */
using Xamarin.Forms;

using DorteTec.Models;
using DorteTec.Resources;

using DorteTec.Controller;
using DorteTec.Controller.Interfaces;

namespace DorteTec.Views
{
	public partial class RistoratoreMenuPage : ContentPage
	{
		private IRistoratoreMenuController _controller;

		public RistoratoreMenuPage ()
		{
			InitializeComponent ();

			// The controller comes from the factory keyed on this page, and its Init runs only
			// after InitializeComponent.
			this._controller = ControllerFactory.Instance.GetController (this);

			this._controller.Init ();
		}
	}
}
