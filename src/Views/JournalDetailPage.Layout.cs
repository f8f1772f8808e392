/*
 * Builds the page's layout in code: a background row, a title bar showing the view model's
 * selected title and article type, and a carousel whose items, current item and position are bound
 * to the view model.
 */
using RENVIREL.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using RENVIREL.Models;
using RENVIREL.Utility;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using System.Runtime.CompilerServices;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
    public JournalDetailPage()
	{
		InitializeComponent();
		_viewModel = Application.Current.Handler.MauiContext.Services.GetService<JournalDetailVM>();
	}

    Label StickyTitleLabel;
    CarouselView carouselView;

    void InitializeComponent()
    {
        Title = "JournalDetailPage";
        BackgroundColor = Colors.White;
        Shell.SetNavBarIsVisible(this, false);

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
            }
        };

        var contentBack = new MainContentBack();
        Grid.SetRow(contentBack, 0);
        rootGrid.Children.Add(contentBack);

        var titleGrid = new Grid
        {
            Style = (Style)FindResource("ArticleDetailGrid"),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
            }
        };
        Grid.SetRow(titleGrid, 1);

        StickyTitleLabel = new Label
        {
            Margin = new Thickness(10),
            BackgroundColor = (Color)FindResource("RENVIRELTransparent"),
            FontAttributes = FontAttributes.Bold,
            FontSize = 15,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.CenterAndExpand,
        };
        Grid.SetColumn(StickyTitleLabel, 1);
        Grid.SetColumnSpan(StickyTitleLabel, 3);
        StickyTitleLabel.SetBinding(Label.TextProperty, nameof(JournalDetailVM.SelectedTitle));
        titleGrid.Children.Add(StickyTitleLabel);

        var articleTypeLabel = new Label
        {
            Margin = new Thickness(10),
            BackgroundColor = (Color)FindResource("RENVIRELTransparent"),
            FontAttributes = FontAttributes.Bold,
            FontSize = 15,
            HorizontalOptions = LayoutOptions.End,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.CenterAndExpand,
        };
        Grid.SetColumn(articleTypeLabel, 4);
        articleTypeLabel.SetBinding(Label.TextProperty, nameof(JournalDetailVM.ArticleTypeName));
        titleGrid.Children.Add(articleTypeLabel);

        rootGrid.Children.Add(titleGrid);

        carouselView = new CarouselView();
        Grid.SetRow(carouselView, 2);
        carouselView.SetBinding(CarouselView.CurrentItemProperty, nameof(JournalDetailVM.SelectedArticle), BindingMode.TwoWay);
        carouselView.SetBinding(ItemsView.ItemsSourceProperty, nameof(JournalDetailVM.Items));
        carouselView.Loop = false;
        carouselView.PositionChanged += carouselView_PositionChanged;
        carouselView.SetBinding(CarouselView.PositionProperty, nameof(JournalDetailVM.CurrentIndex), BindingMode.Default);
        carouselView.ItemTemplate = new DataTemplate(CreateArticleTemplate);
        rootGrid.Children.Add(carouselView);

        Content = rootGrid;
    }

    /// <summary>
    /// Returns null when there is no running application or the key is absent from its resources.
    /// </summary>
    static object FindResource(string key) =>
        Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
}
