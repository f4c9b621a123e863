using Xamarin.Forms;

namespace SelleLio.Views
{
	public partial class MainPage : CustomTitlePage
	{

		object LoadDataTemplate()
		{
			// The factory runs once per realized cell, so every row gets its own views and
			// bindings.
			return new DataTemplate(() =>
			{
				var toggle = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 2, 0, 2), Padding = new Thickness(5, 5, 5, 5) };
				// Binding to "." hands the whole entry to the converter, so the background can
				// follow its state rather than a single property.
				toggle.SetBinding(BackgroundColorProperty, new Binding(".", converter: (IValueConverter)Resources["BackgroundColor"]));

				var switchValues = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = Color.Transparent };
				var name = new Label
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontAttributes = FontAttributes.Bold,
					VerticalTextAlignment = TextAlignment.Center,
				};
				name.SetBinding(Label.TextProperty, "Overview");
				name.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Resources["Color"]));
				switchValues.Children.Add(name);
				var description = new Label
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalTextAlignment = TextAlignment.Center,
				};
				description.SetBinding(Label.TextProperty, "Details");
				description.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Resources["Color"]));
				switchValues.Children.Add(description);

				var displayValues = new StackLayout { Orientation = StackOrientation.Horizontal };
				// The whole comments row, label included, hides when the entry has no comments to
				// show.
				displayValues.SetBinding(IsVisibleProperty, "ShowComments");
				var commentsLabel = new Label
				{
					Text = "Comments: ",
					VerticalTextAlignment = TextAlignment.Center,
				};
				commentsLabel.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Resources["Color"]));
				displayValues.Children.Add(commentsLabel);
				var comments = new Label
				{
					VerticalTextAlignment = TextAlignment.Center,
				};
				comments.SetBinding(Label.TextProperty, "Comments");
				comments.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)Resources["Color"]));
				displayValues.Children.Add(comments);
				switchValues.Children.Add(displayValues);

				toggle.Children.Add(switchValues);

				// Resources are looked up by key at build time; a missing key throws when the
				// first row is created.
				var image = new ImageButton
				{
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Style = (Style)Resources["MenuIcon"]
				};
				// The button lives inside a cell whose binding context is the row's entry, so the
				// command is taken from the page's own binding context instead; the entry itself
				// is passed as the parameter below.
				image.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DisplayOptionsCommand", source: ThePage));
				image.SetBinding(IsVisibleProperty, "CanShowOptions");
				image.SetBinding(ImageButton.CommandParameterProperty, ".");
				toggle.Children.Add(image);

				var view = new ContentView { Content = toggle };

				var cell = new ViewCell { View = view };

				return cell;
			});
		}

	}
}
