/*
 * Client home page that hands itself to its view model and forwards item taps to a shared helper.
 */
using DorteTec.Models;
using DorteTec.Views.Interfaces;
using DorteTec.ViewModels;
using DorteTec.Views.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, Interfaces.IClienteHomePage, Interfaces.IInvokable
    {
        public ClienteHomePage()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // when they are created.
            BindingContext = new ClienteHomeViewModel(this);
            InitializeComponent();
        }

        /// <summary>
        /// Each read returns a new async delegate, and a tapped object that is not an Attivita
        /// reaches the helper as null.
        /// </summary>
        public Action<object> ItemTappedCirusoViewModel => async (obj)
        => await SharedBetweenViewsAndViewModelUtils.ItemTapped(obj as Attivita, this);
    }
}
