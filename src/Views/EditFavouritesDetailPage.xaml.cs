using System.ComponentModel;
using System.Collections.ObjectModel;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
    readonly EditFavouritesDetailVM _viewModel;
    ArticleAuthor _previousArticle;
    readonly ILogService _errorLog;

    string ArticleTypeName;

    double _lastScrollY = 50;

    public EditFavouritesDetailPage(ObservableCollection<ArticleAuthor> items, int selectedIndex)
    {
        InitializeComponent();
        Resources["IntrestedArticleTemplate"] = new DataTemplate(LoadIntrestedArticleTemplate);
        var serviceProvider = MauiProgram.CreateMauiApp().Services;
        _viewModel = serviceProvider.GetService<EditFavouritesDetailVM>();
        _errorLog = serviceProvider.GetService<ILogService>();

        _viewModel.Initialize(items, selectedIndex);
        BindingContext = _viewModel;

        // Initialize the sticky header to be hidden
        StickyTitleLabel.IsVisible = false;
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Guard to check whether there are valid selection
            var selectedItem = e.CurrentSelection.FirstOrDefault() as IntrestedArticle;
            if (selectedItem is not null)
            {
                // Go back to blank after one selection
                ((CollectionView)sender).SelectedItem = null;

                if (this.BindingContext is EditFavouritesDetailVM viewModel)
                {
                    // The related item is found by reference in each article's list; the first
                    // article that holds it supplies the list used for navigation.
                    var parentArticle = viewModel.Items.FirstOrDefault(a => a.IntrestedArticle.Contains(selectedItem));
                    if (parentArticle is not null)
                    {
                        // The index is taken from the original list, and the copy keeps the same
                        // order, so it points to the same item in the detail page.
                        int selectedIndex = parentArticle.IntrestedArticle.IndexOf(selectedItem);
                        var relatedArticles = new ObservableCollection<IntrestedArticle>(parentArticle.IntrestedArticle);

                        await viewModel.LoadRelatedArticleData(relatedArticles);
                        var newData = viewModel.InterestedArticleAuthorListData;
                        await Navigation.PushAsync(new InterestDetailPage(newData, selectedIndex));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error: {ex.Message}");
        }
    }

    // Reference
    // https://learn.microsoft.com/en-us/dotnet/maui/user-interface/controls/scrollview?view=net-maui-8.0
    // https://learn.microsoft.com/en-us/dotnet/maui/user-interface/controls/scrollview?view=net-maui-8.0#handle-scroll-events
    private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        // Scroll offset, in device-independent units, past which the in-page title is treated as
        // scrolled out of view.
        double titleLabelHeight = 200;

        // Get the current article for the label in carousel page
        var currentArticle = carouselView.CurrentItem as ArticleAuthor;
        if (currentArticle == null)
        {
            return;
        }
        // If the article has changed, hide the sticky header
        if (_previousArticle != null && _previousArticle.Id != currentArticle.Id)
        {
            StickyTitleLabel.IsVisible = false;
        }
        // If the title label is not visible (|the user has scrolled past it)
        else if (e.ScrollY >= titleLabelHeight)
        {
            // Show the sticky header
            StickyTitleLabel.IsVisible = true;
        }
        else
        {
            // If the title label is visible, hide the sticky header
            StickyTitleLabel.IsVisible = false;
        }

        // Update the reference for the current article
        _previousArticle = currentArticle;
    }

    private void carouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {

        // Hide the sticky label immediately as you navigate to next carousel detail page
        StickyTitleLabel.IsVisible = false;
        var scrollView = carouselView.FindByName<ScrollView>("scrollView");
        // The scroll view is looked up by name, so when it is not found the scroll reset is
        // skipped and no error is raised.
        scrollView?.ScrollToAsync(0, 0, true);
    }

    // Since we use method Initialize(..) we have to add this as ViewModel is constructed not called from a service constructor
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Initialize runs in the constructor without being awaited, so the page waits here until
        // the view model has loaded its data.
        await _viewModel.WaitForInitialization();
    }

    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        var url = e.Url;
        try
        {
            var parts = url.Split('/');
            // Split on '/' puts the first path segment at index 4 for an absolute URL ("https:",
            // "", host, then two more segments), so only links with at least five parts are
            // checked by segment; journal links match on the host anywhere in the URL instead.
            if ((parts.Length > 4 && (parts[4].Contains("guides") || parts[4].Contains("case-studies") || parts[4].Contains("podcasts-and-videos"))) || url.Contains("articles.sample-union.example"))
            {
                // A journal link is told by its host, whatever its fifth part holds.
                switch (url.Contains("articles.sample-union.example") ? "articles.sample-union.example" : parts[4])
                {
                    case "guides":
                        ArticleTypeName = "Guide";
                        break;
                    case "case-studies":
                        ArticleTypeName = "Case Study";
                        break;
                    case "podcasts-and-videos":
                        ArticleTypeName = "Video";
                        break;
                    case "articles.sample-union.example":
                        ArticleTypeName = "Journals";
                        break;
                    default:
                        break;
                }
                // The in-app page replaces the WebView load, so navigation is cancelled before any
                // await.
                e.Cancel = true; // Cancel the navigation to internal page

                var viewModel = new LinkArticlesVM(MauiProgram.CreateMauiApp().Services.
                   GetService<ICommonRepo>(), _errorLog, ArticleTypeName);
                int selectedIndex = 0;

                // Ensure the data is loaded before accessing it
                if (viewModel.ArticleAuthorListData != null)
                {
                    // Matching is case-insensitive and on the end of the stored link, so a stored
                    // value with any prefix before the clicked URL still matches.
                    var data = viewModel.ArticleAuthorListData.FirstOrDefault(a => a.Url.ToLower().EndsWith(url.ToLower()));
                    if (data != null)
                    {
                        var selectedData = new ObservableCollection<ArticleAuthor>() { data };
                        await Navigation.PushAsync(new ArticleDetailPage(selectedData, selectedIndex));
                    }
                }
                // The handler is declared first so that the lambda can refer to itself and
                // unsubscribe after the first matching change, which keeps later updates from
                // pushing more pages.
                PropertyChangedEventHandler handler = null;
                handler = async (sender, e) =>
                {
                    if (e.PropertyName == nameof(viewModel.ArticleAuthorListData))
                    {
                        // Ensure the data is loaded before accessing it
                        if (viewModel.ArticleAuthorListData != null)
                        {
                            var data = viewModel.ArticleAuthorListData.FirstOrDefault(a => a.Url.ToLower().EndsWith(url.ToLower()));
                            if (data != null)
                            {
                                var selectedData = new ObservableCollection<ArticleAuthor>() { data };
                                await Navigation.PushAsync(new ArticleDetailPage(selectedData, selectedIndex));
                            }
                        }
                        // The handler unsubscribes on the first change of the list property even
                        // when no article matched, so the lookup runs at most once.
                        viewModel.PropertyChanged -= handler;
                    }
                };
                viewModel.PropertyChanged += handler;
            }
            else
            {
                // Web links that are not for in-app types open in the system browser; any other
                // scheme is left to the WebView.
                if ((url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("mailto:")) && !url.StartsWith("https://www.youtube.com") && !url.StartsWith("//www.youtube.com"))
                {
                    e.Cancel = true;
                    // Cancel the navigation to internal page and open it in the default web browser
                    await Launcher.Default.OpenAsync(url);
                }
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnWebViewNavigating));
        }
    }
}
