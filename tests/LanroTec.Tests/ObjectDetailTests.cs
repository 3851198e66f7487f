/*
 * Tests the object detail page: its header and image carousel, the order and templates of its
 * reference rows, what a tap on each kind of reference opens, the title-bar buttons, and what
 * happens for an unknown object. OpenDetail, which the player tests use too, opens the A-Z page,
 * taps the entry with the given title and waits until the view model holds that title and a
 * SubSubTitle. References returns the page's ListView, and Row picks the first row whose
 * ObjectDetailReference has the given media type.
 */
using System.Linq;
using FFImageLoading.Svg.Forms;
using LanroTec.Models;
using LanroTec.ViewItems;
using LanroTec.ViewModels;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class ObjectDetailTests
    {
        /// <summary>Opens the detail page of an A-Z entry and waits until it shows its data.</summary>
        public static ObjectDetailPage OpenDetail(string title, out MainPage main)
        {
            main = Ui.OpenMainPage();
            var list = Ui.Find<ListView>(Ui.Shown(main));
            // The A-Z list must hold all seven rows before a title can be tapped.
            TestPhone.WaitUntil(() => Ui.Rows(list).Count == 7);
            Ui.TapRow(list, c => Ui.Texts(c).First() == title);
            var page = Ui.WaitForShown<ObjectDetailPage>(main);
            var vm = (ObjectDetailViewModel)page.BindingContext;
            // SubSubTitle is filled after the lists; the page marks itself loaded right after.
            TestPhone.WaitUntil(() => vm.ObjectTitle == title && vm.SubSubTitle != null);
            // No property shown here signals the page's loaded mark, so a short pause covers it
            // before tests read the rows.
            System.Threading.Thread.Sleep(100);
            return page;
        }

        static ListView References(ObjectDetailPage page) => Ui.Find<ListView>(page);

        static Cell Row(ObjectDetailPage page, ImpulsMediaType type) =>
            Ui.Rows(References(page)).First(c => ((ObjectDetailReference)c.BindingContext).Type == type);

        [Fact]
        public void ShowsHeaderCarouselDescriptionAndSortedReferences()
        {
            var page = OpenDetail("Goethe-Haus", out _);
            // The list's header holds the title, place, street, icon, carousel and description.
            var header = References(page).HeaderElement;

            Assert.Equal(new[] { "Goethe-Haus", "Frankfurt am Main", "Großer Hirschgraben" }, Ui.Texts(header).Take(3));
            Assert.Equal("icon_location.svg", ((SvgImageSource)Ui.Find<Image>(header).Source).File);
            var carousel = Ui.Find<CarouselView>(header);
            var slides = carousel.ItemsSource.Cast<ObjectDetailImageForCarousel>().ToList();
            Assert.Equal(new[] { "Goethe-Haus von außen", "Treppenhaus" }, slides.Select(s => s.Title));
            carousel.CurrentItem = slides[1];
            Assert.Contains("Treppenhaus", Ui.Texts(header));
            Assert.Contains("© Foto Beispiel", Ui.Texts(header));
            Assert.Contains("Geburtshaus Goethes und Museum der Romantik.", Ui.Texts(header));
            Assert.Contains("(Maria Muster)", Ui.Texts(header));
            // A view is built from the slide template and bound to the second slide, since a tap
            // needs a view; it must open the full-screen page with that slide's image source.
            var slide = (View)carousel.ItemTemplate.CreateContent();
            slide.BindingContext = slides[1];
            Ui.Tap(slide);
            TestPhone.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is ImageFullScreenPage full
                && Ui.Find<Image>(full).Source == slides[1].ImgSource);
            // The modal page is closed again so it does not cover the page for the later checks.
            Application.Current.MainPage.Navigation.PopModalAsync();

            // The references are sorted by type in exactly this order, whatever order the data
            // gives.
            Assert.Equal(
                new[] { ImpulsMediaType.Text, ImpulsMediaType.Picture, ImpulsMediaType.Audio, ImpulsMediaType.Video, ImpulsMediaType.Person, ImpulsMediaType.Painting, ImpulsMediaType.Infobox, ImpulsMediaType.Logo },
                Ui.Rows(References(page)).Select(c => ((ObjectDetailReference)c.BindingContext).Type));
        }

        [Fact]
        public void EachReferenceTypeHasItsTemplate()
        {
            var page = OpenDetail("Goethe-Haus", out _);

            // A text row shows its heading and then its body.
            Assert.Equal(new[] { "Geschichte", "Das Haus wurde im Krieg zerstört und wieder aufgebaut." }, Ui.Texts(Row(page, ImpulsMediaType.Text)));
            Assert.Equal(new[] { "Arbeitszimmer", "© Foto Arbeitszimmer" }, Ui.Texts(Row(page, ImpulsMediaType.Picture)));
            foreach (var type in new[] { ImpulsMediaType.Audio, ImpulsMediaType.Video, ImpulsMediaType.Person, ImpulsMediaType.Painting })
            {
                var row = Row(page, type);
                // Audio, video, person and painting rows each show one SVG icon named after the
                // type, e.g. Audio gives "icon_audio.svg".
                Assert.Single(TestPhone.Descendants(row).OfType<SvgCachedImage>());
                Assert.Equal("icon_" + type.ToString().ToLowerInvariant() + ".svg", ((SvgImageSource)TestPhone.Descendants(row).OfType<Image>().First().Source).File);
            }
            // The infobox's body stays hidden until the row is expanded.
            Assert.False(Ui.Find<Label>(Row(page, ImpulsMediaType.Infobox), l => l.Text == "Täglich von 10 bis 18 Uhr.").IsVisible);
            Assert.IsType<UriImageSource>(Ui.Find<Image>(Row(page, ImpulsMediaType.Logo)).Source);
        }

        [Fact]
        public void TappedReferencesOpenWhatTheyShow()
        {
            var page = OpenDetail("Goethe-Haus", out var main);
            var activity = Ui.CurrentActivity;

            // The full-screen image lets the screen rotate freely; closing it with a tap on the
            // image sets the activity back to portrait.
            Ui.TapInRow(Row(page, ImpulsMediaType.Picture));
            TestPhone.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is ImageFullScreenPage);
            Assert.Equal(Android.Content.PM.ScreenOrientation.Unspecified, activity.RequestedOrientation);
            Ui.Tap(Ui.Find<Image>(Application.Current.MainPage.Navigation.ModalStack.Last()));
            TestPhone.WaitUntil(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);
            Assert.Equal(Android.Content.PM.ScreenOrientation.Portrait, activity.RequestedOrientation);

            var infobox = Row(page, ImpulsMediaType.Infobox);
            var infoboxReference = (ObjectDetailReference)infobox.BindingContext;
            // The tap sets Expanded on the reference, and the row found again then shows its body.
            Ui.TapInRow(infobox);
            Assert.True(infoboxReference.Expanded);
            Assert.True(Ui.Find<Label>(Row(page, ImpulsMediaType.Infobox), l => l.Text == "Täglich von 10 bis 18 Uhr.").IsVisible);

            Ui.TapInRow(Row(page, ImpulsMediaType.Logo));
            // A tap on the logo ends in an alert titled "Ups" here.
            TestPhone.WaitUntil(() => activity.Alerts.Any(a => a.Title == "Ups"));

            // A person reference opens that person's detail page; it is popped so the next tap is
            // made on the original page.
            Ui.TapInRow(Row(page, ImpulsMediaType.Person));
            TestPhone.WaitUntil(() => Ui.Shown(main) is ObjectDetailPage detail && detail.Title == "Karoline von Günderrode");
            main.Detail.Navigation.PopAsync();

            Ui.TapInRow(Row(page, ImpulsMediaType.Audio));
            Ui.WaitForShown<MediaPlayerPage>(main);
        }

        [Fact]
        public void UnknownObjectReturnsToTheAtoZ()
        {
            var main = Ui.OpenMainPage();

            // Id 999 has no object behind it; the page then goes back to the A-Z list.
            main.Detail.Navigation.PushAsync(new ObjectDetailPage(new ObjectDetailViewModel(999, "Unbekannt")));

            TestPhone.WaitUntil(() => Ui.Shown(main) is AtoZPage);
        }

        [Fact]
        public void MapButtonShowsTheLocationAndShareKeepsThePage()
        {
            var page = OpenDetail("Goethe-Haus", out var main);
            // The title view holds the map button first and the share button second.
            var buttons = TestPhone.Descendants(NavigationPage.GetTitleView(page)).OfType<ImageButton>().ToList();
            Assert.True(buttons[0].IsVisible);

            Ui.Tap(buttons[1]);
            // Sharing keeps the detail page shown.
            Assert.Same(page, Ui.Shown(main));

            Ui.Tap(buttons[0]);
            var map = Ui.WaitForShown<MapPage>(main);
            var span = ((MapViewModel)map.BindingContext).MapSpan;
            // The map opens on the object's location, latitude 50.1110 and longitude 8.6776, with
            // a radius of 0.05 km.
            Assert.Equal(50.1110, span.Center.Latitude, 6);
            Assert.Equal(8.6776, span.Center.Longitude, 6);
            Assert.Equal(0.05, span.Radius.Kilometers, 3);
        }

        [Fact]
        public void PersonsHaveNoMapButton()
        {
            var page = OpenDetail("Clemens Brentano", out _);

            // For "Clemens Brentano" the first title-view button, the map button, is hidden.
            Assert.False(TestPhone.Descendants(NavigationPage.GetTitleView(page)).OfType<ImageButton>().First().IsVisible);
        }
    }
}
