using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using RENVIREL.Models;
using RENVIREL.Utility;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
	public EditFavouritesDetailPage(EditFavouritesDetailVM editFavouritesDetailVM)
	{
		InitializeComponent();
		BindingContext = editFavouritesDetailVM;
		// Must follow InitializeComponent, which creates carouselView; earlier, the view model
		// would receive a null carousel.
		editFavouritesDetailVM.scrollView = carouselView;
	}

	private void InitializeComponent()
	{
		Title = "EditFavouritesDetailPage";
		BackgroundColor = Colors.White;
		Shell.SetNavBarIsVisible(this, false);

		var mainGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star }
			}
		};

		var contentBack = new MainContentBack();
		Grid.SetRow(contentBack, 0);
		mainGrid.Children.Add(contentBack);

		var titleGrid = new Grid
		{
			Style = (Style)Application.Current.Resources["ArticleDetailGrid"],
			ColumnDefinitions =
			{
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Star },
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Auto }
			}
		};
		Grid.SetRow(titleGrid, 1);

		StickyTitleLabel = new Label
		{
			StyleId = "StickyTitleLabel",
			Margin = new Thickness(10),
			BackgroundColor = (Color)Application.Current.Resources["RENVIRELTransparent"],
			FontAttributes = FontAttributes.Bold,
			FontSize = 15,
			TextColor = Colors.White,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		Grid.SetColumn(StickyTitleLabel, 1);
		Grid.SetColumnSpan(StickyTitleLabel, 3);
		StickyTitleLabel.SetBinding(Label.TextProperty, "SelectedTitle");
		titleGrid.Children.Add(StickyTitleLabel);

		var articleTypeLabel = new Label
		{
			Margin = new Thickness(10),
			BackgroundColor = (Color)Application.Current.Resources["RENVIRELTransparent"],
			FontAttributes = FontAttributes.Bold,
			FontSize = 15,
			HorizontalOptions = LayoutOptions.End,
			TextColor = Colors.White,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		Grid.SetColumn(articleTypeLabel, 4);
		articleTypeLabel.SetBinding(Label.TextProperty, "ArticleTypeName");
		titleGrid.Children.Add(articleTypeLabel);

		mainGrid.Children.Add(titleGrid);

		carouselView = new CarouselView
		{
			StyleId = "carouselView",
			Loop = false
		};
		carouselView.SetBinding(ItemsView.ItemsSourceProperty, "Items");
		carouselView.SetBinding(CarouselView.CurrentItemProperty, "SelectedArticle", BindingMode.TwoWay);
		carouselView.PositionChanged += carouselView_PositionChanged;
		carouselView.SetBinding(CarouselView.PositionProperty, "CurrentIndex");
		Grid.SetRow(carouselView, 2);
		carouselView.ItemTemplate = new DataTemplate(CreateArticleTemplate);
		mainGrid.Children.Add(carouselView);

		Content = mainGrid;
	}
}
