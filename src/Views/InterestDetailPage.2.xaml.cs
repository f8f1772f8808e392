using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{
	/// <summary>
	/// Builds the page in code; both named fields are assigned here, so callers may treat them as
	/// non-null.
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

		var itemTemplate = new DataTemplate();
		var templateLoader = new dm();
		templateLoader._scope0 = nameScope;
		templateLoader._scope1 = nameScope;
		templateLoader._scope2 = nameScope;
		templateLoader._scope3 = nameScope;
		templateLoader._scope4 = nameScope;
		templateLoader._scope5 = nameScope;
		templateLoader._scope6 = nameScope;
		templateLoader._scope7 = nameScope;
		templateLoader._scope8 = nameScope;
		templateLoader._scope9 = nameScope;
		templateLoader._scope10 = nameScope;
		templateLoader._scope11 = nameScope;
		templateLoader._scope12 = nameScope;
		templateLoader._scope13 = nameScope;
		templateLoader._scope14 = nameScope;
		templateLoader._scope15 = nameScope;
		templateLoader._scope16 = nameScope;
		templateLoader._scope17 = nameScope;
		templateLoader._scope18 = nameScope;
		templateLoader._scope19 = nameScope;
		templateLoader._scope20 = nameScope;
		templateLoader._scope21 = nameScope;
		templateLoader._scope22 = nameScope;
		templateLoader._scope23 = nameScope;
		templateLoader._scope24 = nameScope;
		templateLoader._scope25 = nameScope;
		templateLoader._scope26 = nameScope;
		templateLoader._scope27 = nameScope;
		templateLoader._scope28 = nameScope;
		templateLoader._scope29 = nameScope;
		templateLoader._scope30 = nameScope;
		templateLoader._scope31 = nameScope;
		templateLoader._scope32 = nameScope;
		templateLoader._scope33 = nameScope;
		templateLoader._scope34 = nameScope;
		templateLoader._scope35 = nameScope;
		templateLoader._scope36 = nameScope;
		templateLoader._scope37 = nameScope;
		templateLoader._scope38 = nameScope;
		templateLoader._scope39 = nameScope;
		templateLoader._scope40 = nameScope;
		templateLoader._scope41 = nameScope;
		templateLoader._scope42 = nameScope;
		templateLoader._scope43 = nameScope;
		templateLoader._scope44 = nameScope;
		templateLoader._scope45 = nameScope;
		templateLoader._scope46 = nameScope;
		templateLoader._scope47 = nameScope;
		templateLoader._scope48 = nameScope;
		templateLoader._scope49 = nameScope;
		templateLoader._scope50 = nameScope;
		templateLoader._scope51 = nameScope;
		templateLoader._scope52 = nameScope;
		templateLoader._scope53 = nameScope;
		templateLoader._scope54 = nameScope;
		templateLoader._scope55 = nameScope;
		templateLoader._scope56 = nameScope;
		templateLoader._scope57 = nameScope;
		templateLoader._scope58 = nameScope;
		templateLoader._scope59 = nameScope;
		templateLoader._scope60 = nameScope;
		templateLoader._scope61 = nameScope;
		templateLoader._scope62 = nameScope;
		templateLoader._scope63 = nameScope;
		templateLoader._scope64 = nameScope;
		templateLoader._scope65 = nameScope;
		templateLoader._scope66 = nameScope;
		templateLoader._scope67 = nameScope;
		templateLoader._scope68 = nameScope;
		templateLoader._scope69 = nameScope;
		templateLoader.parentValues = new object[] { itemTemplate, articleCarousel, root, this };
		templateLoader.root = this;
		itemTemplate.LoadTemplate = templateLoader.LoadDataTemplate;
		articleCarousel.ItemTemplate = itemTemplate;
		root.Children.Add(articleCarousel);

		Content = root;
	}
}
