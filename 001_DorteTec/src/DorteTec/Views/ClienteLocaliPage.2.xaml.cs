/*
 * Binds the page to its own view model, loads items on appearance while the list is still empty,
 * and, when invoked, asks the user to pick a meal type to filter by.
 */
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClienteLocaliPage : ContentPage, IClienteLocaliPageView, IInvokable
	{
		ClienteLocaliPageViewModel ViewModel;

		public ClienteLocaliPage ()
		{
			InitializeComponent ();

			// The field and the binding context hold one instance, so page calls and bindings
			// share state.
			BindingContext = ViewModel = new ClienteLocaliPageViewModel();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// This check stops items from reloading when the user returns to the page.
			if (ViewModel.Localis.Count <= 0)
				ViewModel.ApplyItemApi();
		}

		public void Invoke() => ItemTitleMessage();

		public async void ItemTitleMessage()
        {
			var actionSheet = await DisplayActionSheet("Seleziona il tipo di pace", "Cancel", null, AppResources.LocaliActionSheetAperitivo, AppResources.LocaliActionSheetColazione, AppResources.LocaliActionSheetPranzo, AppResources.LocaliActionSheetCena);

			// Cancel leaves the current filter unchanged.
			if (actionSheet == "Cancel")
				actionSheet = null;
			else
				ViewModel.ApplyItemsFilter(actionSheet);
		}

    }
}
