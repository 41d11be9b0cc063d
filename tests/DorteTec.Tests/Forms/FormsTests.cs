using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xunit;

namespace DorteTec.Tests.Forms
{
    public class Person : INotifyPropertyChanged
    {
        string _name;
        public string Name { get => _name; set { _name = value; Changed(); } }
        public ObservableCollection<string> Friends { get; } = new ObservableCollection<string> { "Anna", "Bruno" };
        public event PropertyChangedEventHandler PropertyChanged;
        void Changed([CallerMemberName] string p = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
    }

    public class SamplePage : ContentPage
    {
        public int Clicks;
        const string Xaml = @"<ContentPage xmlns='http://xamarin.com/schemas/2014/forms' xmlns:x='http://schemas.microsoft.com/winfx/2009/xaml' x:Name='page'>
  <StackLayout>
    <Label x:Name='nameLabel' Text=""{Binding Name, StringFormat='Ciao {0}'}"" Grid.Row='2' />
    <Entry x:Name='nameEntry' Text='{Binding Name}' Keyboard='Email' Margin='1,2,3,4' />
    <Button x:Name='okButton' Text='OK' Clicked='OnOk' />
    <CollectionView x:Name='friends' ItemsSource='{Binding Friends}'>
      <CollectionView.ItemTemplate>
        <DataTemplate>
          <Label Text='{Binding .}'>
            <Label.GestureRecognizers><TapGestureRecognizer Tapped='OnOk' /></Label.GestureRecognizers>
          </Label>
        </DataTemplate>
      </CollectionView.ItemTemplate>
    </CollectionView>
  </StackLayout>
</ContentPage>";

        public SamplePage() { this.LoadFromXaml(Xaml); }
        void OnOk(object sender, System.EventArgs e) => Clicks++;
    }

    [Collection("Application")]
    public class FormsTests
    {
        [Fact]
        public void AppViewLoadsFromItsXamlWithNamedFieldsAndHandlers()
        {
            new DorteTec.App("", DorteTec.Enums.AppVersion.Cliente, DorteTec.Enums.AppType.Standard);
            var days = new DorteTec.Views.Utils.GiornoSelectorLayout();
            Assert.False(days.lunediCheckbox.IsChecked);
            Assert.True(PlatformHost.Tap((View)days.lunediCheckbox.Parent));
            Assert.True(days.lunediCheckbox.IsChecked);
            var tutti = days.Descendants().OfType<Label>().First(l => l.StyleId == "tuttiGiorniLabel");
            Assert.True(PlatformHost.Tap(tutti));
            Assert.True(days.domenicaCheckbox.IsChecked);
        }

        [Fact]
        public void BindingsFollowTheViewModelAndWriteBack()
        {
            var person = new Person { Name = "Luca" };
            var page = new SamplePage { BindingContext = person };
            var label = page.FindByName<Label>("nameLabel");
            Assert.Equal("Ciao Luca", label.Text);
            person.Name = "Marta";
            Assert.Equal("Ciao Marta", label.Text);
            page.FindByName<Entry>("nameEntry").Text = "Sara";
            Assert.Equal("Sara", person.Name);
            Assert.Equal("Ciao Sara", label.Text);
        }

        [Fact]
        public void DataTemplateMakesOneViewPerItemAndFollowsTheCollection()
        {
            var person = new Person();
            var page = new SamplePage { BindingContext = person };
            var list = page.FindByName<CollectionView>("friends");
            Assert.Equal(new[] { "Anna", "Bruno" }, list.ItemViews.Cast<Label>().Select(l => l.Text));
            person.Friends.Insert(1, "Carla");
            person.Friends.RemoveAt(0);
            Assert.Equal(new[] { "Carla", "Bruno" }, list.ItemViews.Cast<Label>().Select(l => l.Text));
            PlatformHost.Tap(list.ItemViews[1]);
            Assert.Equal(1, page.Clicks);
        }

        [Fact]
        public async System.Threading.Tasks.Task PushPopAndModalNavigation()
        {
            var root = new ContentPage { Title = "root" };
            var app = new Application { MainPage = new NavigationPage(root) };
            var detail = new ContentPage { Title = "detail" };
            int appeared = 0;
            detail.Appearing += (s, e) => appeared++;
            await root.Navigation.PushAsync(detail);
            Assert.Equal(new[] { root, detail }, root.Navigation.NavigationStack);
            Assert.Equal(1, appeared);

            var modal = new ContentPage();
            await detail.Navigation.PushModalAsync(modal);
            Assert.Same(modal, app.TopPage);
            Assert.False(detail.HasAppeared);
            Assert.Same(modal, await modal.Navigation.PopModalAsync());
            Assert.Equal(2, appeared);

            var alert = detail.DisplayAlert("Esci", "Sicuro?", "Sì", "No");
            PlatformHost.PendingDialogs.Last().Answer("Sì");
            Assert.True(await alert);

            Assert.True(PlatformHost.SendBackButtonPressed());
            Assert.Equal(new[] { root }, root.Navigation.NavigationStack);
            await Assert.ThrowsAsync<System.InvalidOperationException>(() => new ContentPage().Navigation.PushAsync(new ContentPage()));
        }
    }
}
