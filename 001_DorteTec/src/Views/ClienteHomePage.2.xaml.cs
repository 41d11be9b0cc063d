/*
 * Builds the item template for the cucina list in code. Each item is a tappable card with an image
 * and a label, and each visual property is bound to the item. Styles are looked up in the page's
 * resources first, then in the application's.
 */
#nullable enable
using FFImageLoading.Forms;
using Plugin.FirebasePushNotification;
using DorteTec.Api.Services;
using DorteTec.Api.Services.Implementations;
using DorteTec.Resources;
using DorteTec.ViewModels;
using DorteTec.ViewModels.Clienti;
using DorteTec.Views.Clienti;
using DorteTec.Views.Dialogs;
using DorteTec.Views.Interfaces;
using DorteTec.Views.PartialPages;
using DorteTec.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
	public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
		private DataTemplate CreateCucinaItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer();
				// The command comes from the page's CucinaTapped property (source: this), not from
				// the item's binding context, while the "." binding passes the tapped item itself
				// as the parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CucinaTapped", source: this));
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var image = new CachedImage
				{
					Aspect = Aspect.AspectFill,
					HeightRequest = 71
				};
				image.SetBinding(CachedImage.SourceProperty, "Immagine");

				var label = new Label();
				label.SetBinding(Label.TextProperty, "Nome");
				// The TextColor, decoration and font bindings below are local values, so they take
				// precedence over any setters this style has for the same properties.
				label.Style = FindTemplateStyle("iconsListLabelStyle");
				label.SetBinding(Label.TextColorProperty, "TextColor");
				label.SetBinding(Label.TextDecorationsProperty, "TextDecoration");
				label.SetBinding(Label.FontFamilyProperty, "TextFontFamily");

				var content = new StackLayout();
				content.Children.Add(image);
				content.Children.Add(label);

				var frame = new Frame
				{
					Margin = new Thickness(14, 0, 0, 0),
					Style = FindTemplateStyle("iconsListFrameStyle"),
					Padding = new Thickness(10),
					Content = content
				};
				frame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

				var container = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				container.GestureRecognizers.Add(tapGesture);
				container.Children.Add(frame);
				return container;
			});
		}

		private Style FindTemplateStyle(string key)
		{
			// Checking page resources first lets the page override an application-wide style with
			// the same key; the fallback indexer throws if neither dictionary has the key.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Style)value;
			return (Style)Application.Current.Resources[key];
		}
	}
}
