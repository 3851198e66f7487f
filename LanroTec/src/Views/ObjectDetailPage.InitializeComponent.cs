/*
 * Builds the detail page in code: resources, item templates picked by a selector, a title bar with
 * map and share buttons, and a full-page list.
 */
using System.ComponentModel;
using System.Linq;
using LanroTec.Converter;
using LanroTec.TemplateSelector;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTec.Views
{
    public partial class ObjectDetailPage : ContentPage
    {
		private AbsoluteLayout mainLayout;
		private ListView collectionView;

		public ObjectDetailPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			Resources = resources;

			resources.Add("ObjecttypeToMapButtonVisibilityConverter", new ObjecttypeToMapButtonVisibilityConverter());

			var headerTitleStyle = new Style(typeof(Label));
			headerTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
			headerTitleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindResource("VersalienFont") });
			headerTitleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			resources.Add("HeaderTitleStyle", headerTitleStyle);

			var headerSubTitleStyle = new Style(typeof(Label));
			headerSubTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
			headerSubTitleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindResource("TitleFont") });
			headerSubTitleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			resources.Add("HeaderSubTitleStyle", headerSubTitleStyle);

			var titleViewTextStyle = new Style(typeof(Label));
			titleViewTextStyle.BasedOn = (Style)FindResource("TitleViewTextStyle");
			titleViewTextStyle.Setters.Add(new Setter
			{
				Property = Label.FontSizeProperty,
				Value = new Binding("Text", converter: (IValueConverter)FindResource("NavbarTextSize"), source: RelativeBindingSource.Self)
			});
			resources.Add("ObjektDetailTitleViewTextStyle", titleViewTextStyle);

			var objectLoader = new ObjectTemplateLoader { root = this };
			var objectTemplate = new DataTemplate(objectLoader.LoadDataTemplate);
			objectLoader.parentValues = new object[] { objectTemplate, resources, this };
			resources.Add("objectTemplate", objectTemplate);

			var textLoader = new TextTemplateLoader { root = this };
			var textTemplate = new DataTemplate(textLoader.LoadDataTemplate);
			textLoader.parentValues = new object[] { textTemplate, resources, this };
			resources.Add("textTemplate", textTemplate);

			var pictureLoader = new PictureTemplateLoader { root = this };
			var pictureTemplate = new DataTemplate(pictureLoader.LoadDataTemplate);
			pictureLoader.parentValues = new object[] { pictureTemplate, resources, this };
			resources.Add("pictureTemplate", pictureTemplate);

			var audioLoader = new AudioTemplateLoader { root = this };
			var audioTemplate = new DataTemplate(audioLoader.LoadDataTemplate);
			audioLoader.parentValues = new object[] { audioTemplate, resources, this };
			resources.Add("audioTemplate", audioTemplate);

			var videoLoader = new VideoTemplateLoader { root = this };
			var videoTemplate = new DataTemplate(videoLoader.LoadDataTemplate);
			videoLoader.parentValues = new object[] { videoTemplate, resources, this };
			resources.Add("videoTemplate", videoTemplate);

			var logoLoader = new LogoTemplateLoader { root = this };
			var logoTemplate = new DataTemplate(logoLoader.LoadDataTemplate);
			logoLoader.parentValues = new object[] { logoTemplate, resources, this };
			resources.Add("logoTemplate", logoTemplate);

			var infoBoxLoader = new InfoBoxTemplateLoader { root = this };
			var infoBoxTemplate = new DataTemplate(infoBoxLoader.LoadDataTemplate);
			infoBoxLoader.parentValues = new object[] { infoBoxTemplate, resources, this };
			resources.Add("infoBoxTemplate", infoBoxTemplate);

			var referenceTemplateSelector = new ObjectDetailsTemplateSelector
			{
				AudioTemplate = audioTemplate,
				InfoBoxTemplate = infoBoxTemplate,
				LogoTemplate = logoTemplate,
				ObjectLinkTemplate = objectTemplate,
				PictureTemplate = pictureTemplate,
				TextTemplate = textTemplate,
				VideoTemplate = videoTemplate
			};
			resources.Add("referenceTemplateSelector", referenceTemplateSelector);

			var titleGrid = new Grid { BackgroundColor = Color.Transparent };
			titleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

			var titleLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 2,
				Style = (Style)FindResource("ObjektDetailTitleViewTextStyle")
			};
			Grid.SetColumn(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
			titleGrid.Children.Add(titleLabel);

			var svgImageSource = (IValueConverter)FindResource("SvgImageSource");

			var mapButton = new ImageButton { BackgroundColor = Color.Transparent };
			Grid.SetColumn(mapButton, 1);
			mapButton.SetBinding(ImageButton.CommandProperty, new Binding("ShowOnMapCommand"));
			mapButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ObjectType", converter: (IValueConverter)FindResource("ObjecttypeToMapButtonVisibilityConverter")));
			mapButton.SetBinding(ImageButton.SourceProperty, new Binding(".", converter: svgImageSource, converterParameter: "map.svg,45,45"));
			titleGrid.Children.Add(mapButton);

			var shareButton = new ImageButton { BackgroundColor = Color.Transparent };
			Grid.SetColumn(shareButton, 2);
			shareButton.SetBinding(ImageButton.CommandProperty, new Binding("ShareImpulsObjektCommand"));
			shareButton.SetBinding(ImageButton.SourceProperty, new Binding(".", converter: svgImageSource, converterParameter: "share.svg,45,45"));
			titleGrid.Children.Add(shareButton);

			NavigationPage.SetTitleView(this, titleGrid);

			mainLayout = new AbsoluteLayout();
			collectionView = new ListView { HasUnevenRows = true };
			AbsoluteLayout.SetLayoutBounds(collectionView, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(collectionView, AbsoluteLayoutFlags.All);
			collectionView.SetBinding(ListView.HeaderProperty, new Binding("."));
			collectionView.ItemTemplate = referenceTemplateSelector;
			collectionView.SetBinding(ListView.ItemsSourceProperty, new Binding("ReferenceItems"));
			collectionView.SelectionMode = ListViewSelectionMode.None;

			var headerLoader = new HeaderTemplateLoader { root = this };
			var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
			headerLoader.parentValues = new object[] { headerTemplate, collectionView, mainLayout, this };
			collectionView.HeaderTemplate = headerTemplate;

			collectionView.Footer = new BoxView
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 50d
			};

			mainLayout.Children.Add(collectionView);
			Content = mainLayout;
		}

		private object FindResource(string key)
		{
			// Checks the page's own resources first, then falls back to application-wide
			// resources.
			if (Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
