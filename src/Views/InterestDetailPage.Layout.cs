/*
 * Builds the page in code as a three-row grid: a back row, a header whose labels show the bound
 * title and type, and a carousel two-way bound to the selected article and index.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{
	private Label StickyTitleLabel;
	private CarouselView carouselView;

	/// <summary>
	/// Both fields are assigned right after name registration, before any layout work, which
	/// satisfies these non-null guarantees.
	/// </summary>
	[MemberNotNull(nameof(StickyTitleLabel))]
	[MemberNotNull(nameof(carouselView))]
	private void InitializeComponent()
	{
		INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);

		var titleLabel = new Label();
		var articleCarousel = new CarouselView();
		nameScope.RegisterName("StickyTitleLabel", titleLabel);
		if (titleLabel.StyleId == null)
			titleLabel.StyleId = "StickyTitleLabel";
		nameScope.RegisterName("carouselView", articleCarousel);
		if (articleCarousel.StyleId == null)
			articleCarousel.StyleId = "carouselView";
		StickyTitleLabel = titleLabel;
		carouselView = articleCarousel;

		Title = "InterestDetailPage";
		BackgroundColor = Colors.White;
		Shell.SetNavBarIsVisible(this, false);

		var root = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star }
			}
		};

		var mainContentBack = new MainContentBack();
		Grid.SetRow(mainContentBack, 0);
		root.Children.Add(mainContentBack);

		var header = new Grid
		{
			Style = (Style)Application.Current!.Resources["ArticleDetailGrid"],
			ColumnDefinitions =
			{
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Star },
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto }
			}
		};
		Grid.SetRow(header, 1);

		Grid.SetColumn(titleLabel, 1);
		Grid.SetColumnSpan(titleLabel, 3);
		titleLabel.Margin = new Thickness(10);
		titleLabel.BackgroundColor = (Color)Application.Current.Resources["RENVIRELTransparent"];
		titleLabel.FontAttributes = FontAttributes.Bold;
		titleLabel.FontSize = 15;
		titleLabel.TextColor = Colors.White;
		titleLabel.SetBinding(Label.TextProperty, "SelectedTitle");
		titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
		header.Children.Add(titleLabel);

		var typeLabel = new Label
		{
			Margin = new Thickness(10),
			BackgroundColor = (Color)Application.Current.Resources["RENVIRELTransparent"],
			FontAttributes = FontAttributes.Bold,
			FontSize = 15,
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetColumn(typeLabel, 4);
		typeLabel.SetBinding(Label.TextProperty, "ArticleTypeName");
		typeLabel.TextColor = Colors.White;
		typeLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
		header.Children.Add(typeLabel);

		root.Children.Add(header);

		Grid.SetRow(articleCarousel, 2);
		articleCarousel.SetBinding(CarouselView.CurrentItemProperty, new Binding("SelectedArticle", BindingMode.TwoWay));
		articleCarousel.SetBinding(ItemsView.ItemsSourceProperty, "Items");
		articleCarousel.Loop = false;
		articleCarousel.PositionChanged += carouselView_PositionChanged;
		articleCarousel.SetBinding(CarouselView.PositionProperty, new Binding("CurrentIndex", BindingMode.TwoWay));

		articleCarousel.ItemTemplate = new DataTemplate(LoadArticleTemplate);
		root.Children.Add(articleCarousel);

		Content = root;
	}
}
