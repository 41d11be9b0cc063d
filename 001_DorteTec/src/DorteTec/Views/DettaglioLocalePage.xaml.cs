/*
 * Defines a shared carousel item template for the locale detail page. Each item is a cached image
 * bound to its item's "Immagine" value inside a borderless transparent frame, with the placeholder
 * and downsampling chosen per platform.
 */
using FFImageLoading.Forms;
using DorteTec.Controller;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Views.Utils;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DorteTec.Enums.PreferitoPageEnums;
using static DorteTec.Enums.QrCodePageEnums;


namespace DorteTec.Views
{
	public partial class DettaglioLocalePage : ContentPage, INotifyPropertyChanged
    {
		/// <summary>
		/// The template is static, so one instance serves every page, and its lambda builds a fresh
		/// image and frame each time an item is created.
		/// </summary>
		private static readonly DataTemplate immaginiCarouselTemplate = new DataTemplate(() =>
		{
			var immagine = new CachedImage
			{
				Aspect = Aspect.AspectFill,
				HeightRequest = 380,
				CacheDuration = TimeSpan.FromDays(4),
				RetryCount = 0,
				RetryDelay = 250,
				BitmapOptimizations = false
			};
			immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

			// Other platforms get no placeholder and keep the library's default downsampling.
			if (Device.RuntimePlatform == Device.iOS)
			{
				immagine.LoadingPlaceholder = "Loading_icon.gif";
				immagine.DownsampleToViewSize = false;
			}
			else if (Device.RuntimePlatform == Device.Android)
			{
				immagine.LoadingPlaceholder = "loadingPlaceholder.png";
				immagine.DownsampleToViewSize = true;
			}

			return new Frame
			{
				HasShadow = false,
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent,
				Content = immagine
			};
		});
	}
}
