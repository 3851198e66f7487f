/*
 * Builds, in code, the views that the detail page's data templates produce. Each loader carries
 * the page (`root`) and a chain of surrounding elements (`parentValues`), and its
 * `LoadDataTemplate` is what a template calls to create content. The header loader builds a
 * five-row grid with titles, a type icon, an image carousel, its caption and indicator, the
 * description and the author. It resolves named resources through that chain before the
 * application's resources, and hands a longer chain to the carousel's own item loader. Most other
 * loaders delegate to the page's `Create…` methods; the logo loader builds its cell directly.
 */
using System.Linq;
using Xamarin.Forms;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
        /// <summary>
        /// The carousel of the header; the slides' tap command is read through it.
        /// </summary>
        private CarouselView carouselView;

        /// <summary>
        /// What a template loader gets from the page: the page, and the elements around the
        /// template, nearest first, for resource lookups.
        /// </summary>
        private abstract class TemplateLoader
        {
            /// <summary>
            /// The page the loader builds for; it must be set before `LoadDataTemplate` runs, since
            /// every loader reads it and the header loader writes `root.carouselView`.
            /// </summary>
            internal ObjectDetailPage root;
            /// <summary>
            /// Searched front to back by `FindStaticResource`, so an element earlier in the array
            /// overrides one further out; entries that are not `VisualElement`s, such as a
            /// `DataTemplate`, are skipped there.
            /// </summary>
            internal object[] parentValues;
        }

        private sealed partial class HeaderTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Every call creates a fresh view tree and replaces `root.carouselView`, so the page
            /// holds the carousel of the most recently built header.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Rows from top to bottom: 0 is the title block, 1 the carousel frame, 2 the
                // caption strip, 3 the description and 4 the author. All are Auto, so each row
                // takes its content's height.
                var contentGrid = new Grid { RowSpacing = 0 };
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Header: titles and object type icon
                var headerGrid = new Grid
                {
                    Padding = new Thickness(14, 14, 14, 14),
                    BackgroundColor = Color.White,
                    RowSpacing = 0
                };
                Grid.SetRow(headerGrid, 0);
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The icon column is fixed at 80 wide, and the star column gives the titles
                // whatever width is left.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                var titleLabel = new Label
                {
                    Style = (Style)FindStaticResource("HeaderTitleStyle"),
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                // Bindings resolve against the `BindingContext` the template is applied to, so
                // that object supplies `Title`, `SubTitle`, `SubSubTitle`, `ObjectType`, the
                // carousel properties, `Description` and `Author`.
                titleLabel.SetBinding(Label.TextProperty, "Title");
                headerGrid.Children.Add(titleLabel);

                var subTitleLabel = new Label
                {
                    Style = (Style)FindStaticResource("HeaderSubTitleStyle"),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(subTitleLabel, 1);
                Grid.SetColumn(subTitleLabel, 0);
                subTitleLabel.SetBinding(Label.TextProperty, "SubTitle");
                headerGrid.Children.Add(subTitleLabel);

                var subSubTitleLabel = new Label
                {
                    Style = (Style)FindStaticResource("HeaderSubTitleStyle"),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(subSubTitleLabel, 2);
                Grid.SetColumn(subSubTitleLabel, 0);
                subSubTitleLabel.SetBinding(Label.TextProperty, "SubSubTitle");
                headerGrid.Children.Add(subSubTitleLabel);

                var objectTypeImage = new Image
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(objectTypeImage, 0);
                // Spanning the three title rows centres the icon vertically beside all of them.
                Grid.SetRowSpan(objectTypeImage, 3);
                Grid.SetColumn(objectTypeImage, 1);
                // The raw `ObjectType` value is turned into an image source by a converter looked
                // up under this key.
                objectTypeImage.SetBinding(Image.SourceProperty, new Binding("ObjectType",
                    converter: (IValueConverter)FindStaticResource("ImpulsObjectTypeToImageSource")));
                headerGrid.Children.Add(objectTypeImage);

                contentGrid.Children.Add(headerGrid);

                // Image carousel
                var carouselView = new CarouselView { StyleId = "carouselView" };
                var indicatorView = new IndicatorView { StyleId = "indicatorView" };
                root.carouselView = carouselView;

                // A zero-padding frame with no corner radius or shadow wraps the carousel, and it
                // also becomes part of the item loader's parent chain.
                var frame = new Frame
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    CornerRadius = 0f,
                    HasShadow = false
                };
                Grid.SetRow(frame, 1);

                carouselView.BackgroundColor = (Color)FindStaticResource("ImageCanvas");
                // With a TwoWay binding, swiping writes the shown slide to `CurrentCarouselItem`,
                // which the caption labels read. Setting that property from the context moves the
                // carousel.
                carouselView.SetBinding(CarouselView.CurrentItemProperty, new Binding("CurrentCarouselItem", BindingMode.TwoWay));
                carouselView.HeightRequest = 270;
                carouselView.HorizontalScrollBarVisibility = ScrollBarVisibility.Always;
                // The indicator is linked to the carousel here but placed in the caption strip
                // below, so the dots sit under the image.
                carouselView.IndicatorView = indicatorView;
                carouselView.SetBinding(ItemsView.ItemsSourceProperty, "CarouselItems");

                // The template starts empty. Its `LoadTemplate` is pointed at the item loader, so
                // each slide is built on demand by `CarouselItemTemplateLoader.LoadDataTemplate`.
                var itemTemplate = new DataTemplate();
                // New elements are prepended, nearest first. If this loader holds [P1, P2], the
                // item loader gets [itemTemplate, carouselView, frame, contentGrid, P1, P2].
                var itemTemplateLoader = new CarouselItemTemplateLoader
                {
                    parentValues = new object[] { itemTemplate, carouselView, frame, contentGrid }.Concat(parentValues).ToArray(),
                    root = root
                };
                ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
                carouselView.ItemTemplate = itemTemplate;

                frame.Content = carouselView;
                contentGrid.Children.Add(frame);

                // Caption, copyright and indicator
                var captionStack = new StackLayout
                {
                    BackgroundColor = Color.Black,
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(captionStack, 2);

                var carouselTitleLabel = new Label
                {
                    Margin = new Thickness(14, 10, 14, 0),
                    Style = (Style)FindStaticResource("SubTextStyle")
                };
                carouselTitleLabel.SetBinding(Label.TextProperty, "CurrentCarouselItem.Title");
                carouselTitleLabel.TextColor = Color.White;
                captionStack.Children.Add(carouselTitleLabel);

                var copyrightLabel = new Label
                {
                    Margin = new Thickness(14, 0, 14, 0),
                    FontAttributes = FontAttributes.Italic,
                    FontSize = 10
                };
                copyrightLabel.SetBinding(Label.TextProperty, new Binding("CurrentCarouselItem.Copyright", stringFormat: "© {0}"));
                copyrightLabel.TextColor = Color.White;
                captionStack.Children.Add(copyrightLabel);

                indicatorView.Padding = new Thickness(5);
                indicatorView.BackgroundColor = Color.Black;
                indicatorView.HorizontalOptions = LayoutOptions.FillAndExpand;
                indicatorView.IndicatorColor = Color.LightGray;
                indicatorView.SelectedIndicatorColor = Color.White;
                captionStack.Children.Add(indicatorView);

                contentGrid.Children.Add(captionStack);

                // Description and author
                var descriptionLabel = new Label
                {
                    Margin = new Thickness(14, 20, 14, 5),
                    Style = (Style)FindStaticResource("TextStyle")
                };
                Grid.SetRow(descriptionLabel, 3);
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                contentGrid.Children.Add(descriptionLabel);

                var authorLabel = new Label
                {
                    Margin = new Thickness(14, 0, 14, 30),
                    Style = (Style)FindStaticResource("TextStyle")
                };
                Grid.SetRow(authorLabel, 4);
                authorLabel.SetBinding(Label.TextProperty, "Author");
                contentGrid.Children.Add(authorLabel);

                return contentGrid;
            }

            /// <summary>
            /// The first `VisualElement` in `parentValues` whose own dictionary has the key wins.
            /// For example, with [template, list, page], the template is skipped, then the list is
            /// checked, then the page. Only if none has the key does the lookup fall through to the
            /// application's dictionary.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var element in parentValues.OfType<VisualElement>())
                {
                    // Elements without a resource dictionary are passed over rather than
                    // dereferenced.
                    if (element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// A slide of the header's carousel.
        /// </summary>
        private sealed class CarouselItemTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// A new template is taken from the page on each call and instantiated at once; this
            /// loader does not read its `parentValues`.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateCarouselItemTemplate().CreateContent();
        }

        /// <summary>
        /// A linked person, location or painting.
        /// </summary>
        private sealed class ObjectTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Unlike the other loaders, this one returns the page's cell directly instead of
            /// instantiating a template.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateObjectCell();
        }

        private sealed class TextTemplateLoader : TemplateLoader
        {
            internal object LoadDataTemplate() => root.CreateParagraphTemplate().CreateContent();
        }

        private sealed class PictureTemplateLoader : TemplateLoader
        {
            internal object LoadDataTemplate() => root.CreateImageItemTemplate().CreateContent();
        }

        private sealed class AudioTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Audio and video items share one template, so both loaders produce the same layout.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateAudioVideoTemplate().CreateContent();
        }

        private sealed class VideoTemplateLoader : TemplateLoader
        {
            internal object LoadDataTemplate() => root.CreateAudioVideoTemplate().CreateContent();
        }

        private sealed class InfoBoxTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Info boxes reuse the page's section template.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateSectionTemplate().CreateContent();
        }

        /// <summary>
        /// A logo: its picture, which opens its link when tapped.
        /// </summary>
        private sealed class LogoTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Returns a `ViewCell`, so this template is suited to a cell-based list.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var image = new Image
                {
                    Margin = new Thickness(14, 20, 14, 20),
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 100
                };
                image.SetBinding(Image.SourceProperty, new Binding("ImgSource"));

                var tap = new TapGestureRecognizer();
                // The cell's context is the logo item itself, so the command is read from the
                // page's `collectionView` context instead. It takes effect once that view has a
                // `BindingContext` that exposes `OpenLinkCommand`.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenLinkCommand", source: root.collectionView));
                // "." passes the whole logo item as the command parameter, so the command gets the
                // item's link along with its other data.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                image.GestureRecognizers.Add(tap);

                return new ViewCell { View = image };
            }
        }
    }
}
