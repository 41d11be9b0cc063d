/*
 * A StackLayout for stories, shown both in a list (storieListView) and a carousel
 * (storieCarousel). Choosing a story opens a StoriaPage in a modal NavigationPage, except when the
 * app version is PE_COMMERCIALE. SaveImageToGallery handles taps on a SaveToGalleryLayout. It
 * downloads the image for each Label near the tapped layout and saves it to the device gallery,
 * and ManageLoadingImageDownloadView switches that layout between its loading, saved and error
 * states. The isDownloading flag is shared state that lets only one save run at a time.
 */
using System;
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.Services;
using DorteTec.Services.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorieLayout : StackLayout
    {
        DownloadImageService DownloadImageService;

        IGalleryService GalleryService;

        bool isDownloading;

        public StorieLayout()
        {
            InitializeComponent();

            // Selection in the list is handled in code-behind; the carousel handler is public and
            // is reached from outside this code.
            storieListView.ItemSelected += ShowStoriaListView;

            DownloadImageService = new DownloadImageService();

            // The gallery service comes from the platform's DependencyService registration rather
            // than being created here.
            GalleryService = DependencyService.Get<IGalleryService>();

            isDownloading = false;
        }

        async void SaveImageToGallery(object sender, EventArgs e)
        {
            // With no connection the tap is ignored with no visible feedback, and the flag is left
            // untouched.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected) return;

            // A tap during a running save is dropped instead of queued. Every exit path below
            // resets the flag so later taps work again.
            if (!isDownloading)
            {
                isDownloading = true;

                var viewCellTitleLayout = (SaveToGalleryLayout)sender;

                ManageLoadingImageDownloadView(viewCellTitleLayout, true, false);

                try
                {
                    // The layout expects the tapped view's grandparent to be a StackLayout. Each
                    // direct Label child's Text is passed to the downloader as the image to fetch.
                    StackLayout parent = (StackLayout)viewCellTitleLayout.Parent.Parent;

                    foreach (var child in parent.Children)
                    {
                        if (child.GetType() == typeof(Label))
                        {
                            string toDownload = ((Label)child).Text;

                            var bytes = await DownloadImageService.DownloadImageAsync(toDownload);
                            // The file name is a fixed prefix plus the current UTC timestamp, so
                            // each save gets its own name.
                            bool isSaved = await GalleryService.SaveImageFromByte(bytes, $"VelvaTix-{DateTime.UtcNow.GetTimestamp()}");

                            // The first failed save stops the loop, so any later Labels are not
                            // downloaded.
                            if (!isSaved)
                            {
                                ManageLoadingImageDownloadView(viewCellTitleLayout, false, true);
                                isDownloading = false;
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A download error, a failed save or a wrong cast all end in the error state.
                    ManageLoadingImageDownloadView(viewCellTitleLayout, false, true);
                    isDownloading = false;
                    return;
                }

                ManageLoadingImageDownloadView(viewCellTitleLayout, false, false);

                isDownloading = false;
            }
        }

        /// <summary>
        /// Exact type checks are used here, so subclasses of Label or StackLayout are skipped. For
        /// example, isLoading=true hides the status label (its text is already set to ImageSaved)
        /// and shows the loading StackLayout. Then (false, true) shows the label with the Error
        /// text.
        /// </summary>
        void ManageLoadingImageDownloadView(SaveToGalleryLayout layout, bool isLoading, bool error)
        {
            foreach (var child in layout.Children)
            {
                if (child.GetType() == typeof(Label))
                {
                    var label = (Label)child;
                    // Only the status label is matched, by its current text being one of the three
                    // localized strings. Other Labels in the layout are left alone.
                    if (label.Text == DorteTec.Resources.Lang.SaveImage || label.Text == DorteTec.Resources.Lang.ImageSaved || label.Text == DorteTec.Resources.Lang.Error)
                    {
                        if (error)
                        {
                            label.Text = DorteTec.Resources.Lang.Error;
                        }
                        else
                        {
                            label.Text = DorteTec.Resources.Lang.ImageSaved;
                        }

                        label.IsVisible = !isLoading;
                    }
                }

                if (child.GetType() == typeof(StackLayout))
                {
                    ((StackLayout)child).IsVisible = isLoading;
                }
            }
        }

        public async void ShowStoriaCarousel(object sender, EventArgs e)
        {
            try
            {
                // The page is built from the carousel's current item even when the version check
                // then skips navigation. Any exception, including a bad cast, is silently
                // swallowed.
                StoriaPage storiaPageLayout = new StoriaPage((StoriaViewModel)storieCarousel.CurrentItem);

                if (DorteTecModel.Instance.AppVersion != Enums.AppVersion.PE_COMMERCIALE)
                {
                    await Navigation.PushModalAsync(new NavigationPage(storiaPageLayout));
                }
            }
            catch (Exception)
            {

            }
        }

        public async void ShowStoriaListView(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises ItemSelected again with null, and this return
                // ignores that second event.
                if (((ListView)sender).SelectedItem == null) return;

                ListView listview = (ListView)sender;
                StoriaViewModel selectedStoria = (StoriaViewModel)listview.SelectedItem;

                // Deselecting right away lets the same story be tapped again to reopen it.
                listview.SelectedItem = null;

                if (DorteTecModel.Instance.AppVersion != Enums.AppVersion.PE_COMMERCIALE)
                {
                    await Navigation.PushModalAsync(new NavigationPage(new StoriaPage(selectedStoria)));
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
