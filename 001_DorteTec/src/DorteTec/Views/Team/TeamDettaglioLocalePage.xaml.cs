/*
 * Code-behind for a detail page that loads its XAML, then sets the top toolbar's title to the
 * localized "Dettaglio" text and its button image to a back arrow.
 */
using FFImageLoading.Forms;
using DorteTec.Controller;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Models.Domain;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Views.Utils;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DorteTec.Models.Domain.Locale;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamDettaglioLocalePage : ContentPage
    {
        public TeamDettaglioLocalePage()
        {
            // InitializeComponent must run first, because TopToolbar comes from the XAML and
            // cannot be configured before it exists.
            InitializeComponent();
            
            TopToolbar.Title = Lang.Dettaglio;
            TopToolbar.ChangeButtonImage("freccia-indietro.png", 16);
        }
    }
}
