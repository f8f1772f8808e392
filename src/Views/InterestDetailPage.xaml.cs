/*
 * Shows ArticleAuthor items in a carousel, bound to an InterestDetailVM taken from the services of
 * a newly built MAUI app and initialized with the given collection and index. Tapping a related
 * article loads its sibling articles through the view model and pushes another instance of this
 * page. Scrolling shows a sticky title once past 200 units and hides it again when the carousel
 * moves to another item. Links tapped in a web view are intercepted: recognised categories and the
 * journal host open an ArticleDetailPage, while other web and mail links go to the system
 * launcher.
 */
namespace RENVIREL.Views;

using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.ObjectModel;
using System.Linq;

public partial class InterestDetailPage : ContentPage
{
    private readonly InterestDetailVM _viewModel;
    private readonly ILogService _errorLog;
    /// <summary>
    /// Last carousel item the scroll handler saw, used to detect that the item changed between
    /// scroll events.
    /// </summary>
    private ArticleAuthor _previousArticle = null;
    /// <summary>
    /// Category passed to LinkArticlesVM; it keeps its previous value, null at first, when no
    /// switch case matches.
    /// </summary>
    private string ArticleTypeName;
    private double _lastScrollY = 50;
    public InterestDetailPage(ObservableCollection<ArticleAuthor> items, int selectedIndex)
    {
        InitializeComponent();

        // Each construction builds a new app through MauiProgram.CreateMauiApp and resolves the
        // services from it.
        var services = MauiProgram.CreateMauiApp().Services;
        _viewModel = services.GetService<InterestDetailVM>();
        _errorLog = services.GetService<ILogService>();
        // Initialize runs before BindingContext is set, so bindings first read the initialized
        // items.
        _viewModel.Initialize(items, selectedIndex);
        BindingContext = _viewModel;
        StickyTitleLabel.IsVisible = false;
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.WaitForInitialization();
    }
    async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // A selection that is not an IntrestedArticle becomes null and is ignored. The
            // selection is then cleared, so tapping the same article again raises the event again.
            var selectedItem = e.CurrentSelection.FirstOrDefault() as IntrestedArticle;

            if (selectedItem != null)
            {
                ((CollectionView)sender).SelectedItem = null;

                var viewModel = this.BindingContext as InterestDetailVM;
                if (viewModel != null)
                {
                    // The first author whose related list contains the tapped article is used; if
                    // none contains it, nothing happens.
                    var relatedArticleAuthor = viewModel.Items.FirstOrDefault(a => a.IntrestedArticle.Contains(selectedItem));

                    if (relatedArticleAuthor != null)
                    {
                        // For example, tapping the third article in that list gives 2, which
                        // becomes the new page's selectedIndex.
                        int selectedIndex = relatedArticleAuthor.IntrestedArticle.IndexOf(selectedItem);

                        // A copy of the list is loaded, and after the await
                        // InterestedArticleAuthorListData supplies the new page's items.
                        var intrestedArticles = new ObservableCollection<IntrestedArticle>(relatedArticleAuthor.IntrestedArticle);
                        await viewModel.LoadRelatedArticleData(intrestedArticles);

                        var updatedItems = viewModel.InterestedArticleAuthorListData;
                        await Navigation.PushAsync(new InterestDetailPage(updatedItems, selectedIndex));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors here go only to the console, not to the error log.
            Console.WriteLine("Error: " + ex.Message);
        }
    }

    private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        var HeaderHeight = 200;
        var currentArticle = carouselView.CurrentItem as ArticleAuthor;
        if (currentArticle == null)
            return;
        // The first scroll after an item change always hides the title. After that, the same item
        // at ScrollY 250 shows it and at 150 hides it.
        if (_previousArticle != null && _previousArticle.Id != currentArticle.Id)
        {
            StickyTitleLabel.IsVisible = false;
        }
        else if (e.ScrollY >= HeaderHeight)
        {
            StickyTitleLabel.IsVisible = true;

        }
        else
        {
            StickyTitleLabel.IsVisible = false;
        }
        _previousArticle = currentArticle;

    }

    private void carouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {
        StickyTitleLabel.IsVisible = false;
        // The scroll view is looked up by name within the carousel; if it isn't found, no scroll
        // happens, and the scroll is not awaited.
        var scrollView = carouselView.FindByName<ScrollView>("scrollView");
        scrollView?.ScrollToAsync(0, 0, true);
    }
    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            string url = e.Url;

            var urlParts = url.Split('/');
            // Only the fifth path segment (index 4) of a slash-split URL is checked; a journal link
            // is matched by its host instead.
            if ((urlParts.Length > 4 && (urlParts[4].Contains("guides") || urlParts[4].Contains("case-studies") || urlParts[4].Contains("podcasts-and-videos"))) || url.Contains("periodical.example"))
            {
                // The journal host takes priority, and the cases need an exact segment match, so
                // "guides-old" matches the if but no case.
                switch (url.Contains("periodical.example") ? "periodical.example" : urlParts[4])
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
                    case "periodical.example":
                        ArticleTypeName = "Journals";
                        break;
                    default:
                        break;
                }
                // Navigation in the web view is cancelled for every matched link, even when no
                // article is found.
                e.Cancel = true;
                var viewModel = new LinkArticlesVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, ArticleTypeName);
                int selectedIndex = 0;

                // If the data is already loaded, the article with exactly this Url opens alone, at
                // index 0.
                if (viewModel.ArticleAuthorListData != null)
                {
                    var selected_article = viewModel.ArticleAuthorListData.FirstOrDefault(a => a.Url == url);
                    if (selected_article != null)
                    {
                        var newCollection = new ObservableCollection<ArticleAuthor> { selected_article };
                        await Navigation.PushAsync(new ArticleDetailPage(newCollection, selectedIndex));
                    }
                }
                // For data set later, the same lookup runs when ArticleAuthorListData changes. The
                // handler stays attached, so it reruns on each later change, and its PushAsync is
                // not awaited.
                viewModel.PropertyChanged += (sender, e) =>
                {

                    if (e.PropertyName == nameof(viewModel.ArticleAuthorListData))
                    {
                        if (viewModel.ArticleAuthorListData != null)
                        {
                            var selected_article = viewModel.ArticleAuthorListData.FirstOrDefault(a => a.Url == url);
                            if (selected_article != null)
                            {
                                var newCollection = new ObservableCollection<ArticleAuthor> { selected_article };
                                Navigation.PushAsync(new ArticleDetailPage(newCollection, selectedIndex));
                            }
                        }

                    }
                };
            }
            else if ((url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("mailto:")) && !url.StartsWith("https://www.youtube.com") && !url.StartsWith("//www.youtube.com"))
            {
                // Other http, https and mailto links, apart from the two YouTube prefixes, open in
                // the launcher; any other URL loads in the web view.
                e.Cancel = true;
                await Launcher.Default.OpenAsync(url); // This opens the link in the default browser
            }
        }
        catch (Exception ex)
        {
            // Failures are logged with the class and method names.
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnWebViewNavigating));
        }

    }
}
