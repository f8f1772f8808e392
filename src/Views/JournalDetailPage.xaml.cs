/*
 * Shows a carousel of article items through JournalDetailVM, which is resolved from a newly built
 * app service provider along with a log service. Taps on links inside the web content are
 * intercepted. Known article-type URLs open the matching item in ArticleDetailPage, other http,
 * https and mailto links go to the system launcher, and any other URL loads in place. Selecting a
 * related item finds the article that owns it, loads related data through the view model and
 * pushes InterestDetailPage. Scroll events and carousel position changes together decide whether
 * the sticky title label is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RENVIREL.Common;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Maui.PDFView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class JournalDetailPage : ContentPage
{
    /// <summary>
    /// Set once in the constructor; it is both the BindingContext and the object OnAppearing waits
    /// on.
    /// </summary>
    private readonly JournalDetailVM _viewModel;
    /// <summary>
    /// Article that was current at the last scroll event; a change of Id between events hides the
    /// sticky title.
    /// </summary>
    private ArticleAuthor _previousArticle;
    /// <summary>
    /// Starts null and keeps its value between navigation events; it is passed to LinkArticlesVM to
    /// choose the kind of articles loaded.
    /// </summary>
    string ArticleTypeName;
    Interfaces.ILogService _errorLog;
    public JournalDetailPage(ObservableCollection<ArticleAuthor> items, int selectedIndex)
    {
        InitializeComponent();
        var services = MauiProgram.CreateMauiApp().Services;
        _viewModel = services.GetService<JournalDetailVM>();
        _errorLog = services.GetService<Interfaces.ILogService>();
        // Receives the whole list and the starting index before the page is bound.
        _viewModel.Initialize(items, selectedIndex);
        BindingContext = _viewModel;
        // Starts hidden; only scrolling past the threshold shows it.
        StickyTitleLabel.IsVisible = false;
    }

    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            var url = e.Url;

            string[] urlParts = url.Split('/');

            if ((urlParts.Length > 4 && (urlParts[4].Contains("guides") || urlParts[4].Contains("case-studies") || urlParts[4].Contains("podcasts-and-videos"))) || url.Contains("knowledge-hub.example"))
            {

                // The knowledge-hub host takes precedence over the path segment, so any hub URL
                // maps to "Journals". A segment that only contains one of the keywords matches no
                // case, and the previous ArticleTypeName is reused.
                switch (url.Contains("knowledge-hub.example") ? "knowledge-hub.example" : urlParts[4])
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
                    case "knowledge-hub.example":
                        ArticleTypeName = "Journals";
                        break;
                }

                // Cancelling keeps the WebView on its current content while the article opens
                // natively.
                e.Cancel = true;
                var viewModel = new LinkArticlesVM(
                    MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(),
                    _errorLog,
                    ArticleTypeName
                    );
                // Always 0, because the pushed collection holds only the single matched item.
                var selectedIndex = 0;
                if (viewModel.ArticleAuthorListData != null)
                {
                    // Matches the article whose address is the tapped URL. Only the first match is
                    // opened, as a one-item collection at index 0.
                    var selectedItem = viewModel.ArticleAuthorListData.FirstOrDefault(item => item.Url == url);

                    if (selectedItem != null)
                    {
                        var data = new ObservableCollection<ArticleAuthor> { selectedItem };
                        await Navigation.PushAsync(new ArticleDetailPage(data, selectedIndex));
                    }
                }
                // Subscribed after the immediate lookup, so a later change on this view model
                // still reaches HandleViewModelPropertyChanged with the same URL and index.
                viewModel.PropertyChanged += (senders, args) => HandleViewModelPropertyChanged(viewModel, url, selectedIndex, senders, args);

            }
            // Check for external links and open them with the Launcher
            else if ((url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("mailto:")) && !url.StartsWith("https://www.youtube.com") && !url.StartsWith("//www.youtube.com"))
            {
                // Cancel WebView navigation
                e.Cancel = true;
                // Open the external link in the default browser
                await Launcher.Default.OpenAsync(url);
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnWebViewNavigating));
        }
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {


            // Only IntrestedArticle selections are handled; an empty selection yields null and
            // falls through.
            if (e.CurrentSelection.FirstOrDefault() is IntrestedArticle selectedItem)
            {
                // Reset selection
                if (sender is CollectionView collectionView)
                {
                    // Clearing the selection raises SelectionChanged again with an empty
                    // selection, which the type check above ignores.
                    collectionView.SelectedItem = null;

                    if (BindingContext is JournalDetailVM viewModel)
                    {
                        // Takes the first article whose related list holds the tapped item; the
                        // index is its position in that list.
                        var authorArticle = viewModel.Items
                            .FirstOrDefault(a => a.IntrestedArticle.Contains(selectedItem));

                        if (authorArticle != null)
                        {
                            int selectedIndex = authorArticle.IntrestedArticle.IndexOf(selectedItem);

                            // Passes a copy of the related list; the loaded result is read
                            // afterwards from InterestedArticleAuthorListData.
                            var relatedArticles = new ObservableCollection<IntrestedArticle>(authorArticle.IntrestedArticle);
                            await viewModel.LoadRelatedArticleData(relatedArticles);
                            var itemList = viewModel.InterestedArticleAuthorListData;
                            await Navigation.PushAsync(new InterestDetailPage(itemList, selectedIndex));
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            // Errors here are written to the console rather than to the log service.
            Console.WriteLine($"Error: {ex.Message}");
        }
    }
    private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        // Scroll offset, in device units, at which the sticky title may appear.
        double viewTriggerScroll = 200;
        var currentArticle = carouselView.CurrentItem as ArticleAuthor;
        if (currentArticle == null)
        {
            return;
        }

        // When the carousel moved to another article, this event only hides the label; the next
        // event, with matching Ids, applies the threshold rule.
        if (_previousArticle != null && _previousArticle.Id != currentArticle.Id)
        {
            StickyTitleLabel.IsVisible = false;
        }
        else
        {
            if (e.ScrollY >= viewTriggerScroll)
            {
                // Example: ScrollY 250 is at least 200 and above _lastScrollY (50), so a hidden
                // label is shown; ScrollY 150 hides it.
                if (e.ScrollY > _lastScrollY && !StickyTitleLabel.IsVisible)
                {
                    // Scrolling down
                    StickyTitleLabel.IsVisible = true;

                }
            }
            else
            {
                StickyTitleLabel.IsVisible = false;

            }
        }
        _previousArticle = currentArticle;

    }
    /// <summary>
    /// Starts at 50 and is the value the downward-scroll check compares against.
    /// </summary>
    private double _lastScrollY = 50;

    private void carouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {
        try
        {
            StickyTitleLabel.IsVisible = false;
            // Looks up the element named "scrollView"; when it is not found, the scroll reset is
            // skipped.
            var scrollView = carouselView.FindByName<ScrollView>("scrollView");
            if (scrollView != null)
            {
                // Returns to the top with animation so the newly selected item starts unscrolled.
                scrollView.ScrollToAsync(0, 0, true);
            }
        }
        catch
        {

        }
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance and waits until the view model reports its initialization
        // finished.
        await _viewModel.WaitForInitialization();
    }


}
