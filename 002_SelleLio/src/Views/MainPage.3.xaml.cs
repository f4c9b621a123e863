using Prism.Navigation;
using Xamarin.Forms;
using SelleLio.ViewModels;

namespace SelleLio.Views
{
	public partial class MainPage : CustomTitlePage
	{
		/// <summary>
		/// Looks in the page's resources first, then the application's; the application lookup
		/// throws if the key is in neither.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Builds one list row; the bindings resolve against whatever entry the list assigns as the
		/// cell's context.
		/// </summary>
		private ViewCell CreateEntryCell()
		{
			var backgroundConverter = (IValueConverter)GetStaticResource("BackgroundColor");
			var colorConverter = (IValueConverter)GetStaticResource("Color");

			var rowLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0, 2, 0, 2),
				Padding = new Thickness(5, 5, 5, 5)
			};
			// Binding to "." hands the whole entry to the converter, so the colour can depend on
			// any of its fields.
			rowLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: backgroundConverter));

			var textLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.Transparent
			};

			var overviewLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontAttributes = FontAttributes.Bold
			};
			overviewLabel.SetBinding(Label.TextProperty, new Binding("Overview"));
			// Every text label uses the same converter as the row background, keeping text colour
			// matched to the entry's background.
			overviewLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			textLayout.Children.Add(overviewLabel);

			var detailsLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			detailsLabel.SetBinding(Label.TextProperty, new Binding("Details"));
			detailsLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			textLayout.Children.Add(detailsLabel);

			var commentsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};
			// Hides the caption and the text together, so no bare "Comments: " is shown when
			// ShowComments is false.
			commentsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowComments"));

			var commentsCaptionLabel = new Label
			{
				Text = "Comments: ",
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			commentsCaptionLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			commentsLayout.Children.Add(commentsCaptionLabel);

			var commentsLabel = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			commentsLabel.SetBinding(Label.TextProperty, new Binding("Comments"));
			commentsLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: colorConverter));
			commentsLayout.Children.Add(commentsLabel);

			textLayout.Children.Add(commentsLayout);
			rowLayout.Children.Add(textLayout);

			var actionLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			var optionsButton = new ImageButton
			{
				Style = (Style)GetStaticResource("MenuIcon")
			};
			// The command lives on the page's view model, not on the entry, so the source is the
			// page itself; the row's own context is passed as the parameter below.
			optionsButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DisplayOptionsCommand", source: this));
			optionsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanShowOptions"));
			optionsButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			actionLayout.Children.Add(optionsButton);

			var arrowLabel = new Label
			{
				Text = "> ",
				FontSize = 20,
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.Silver,
				VerticalTextAlignment = TextAlignment.Center
			};
			arrowLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowArrow"));
			actionLayout.Children.Add(arrowLabel);

			rowLayout.Children.Add(actionLayout);

			// Wrapping the row in a ContentView keeps its margin inside the cell.
			var contentView = new ContentView
			{
				Content = rowLayout
			};

			return new ViewCell
			{
				View = contentView
			};
		}
	}
}
