/*
 * Code-behind for a page that shows ArticleAuthor items in a carousel, starting from a given
 * index, through an ArticleDetailVM that OnAppearing waits on until it is initialized. Tapping a
 * related article loads that parent's related data and opens an InterestDetailPage. Scroll events
 * show a sticky title past a fixed offset. Moving the carousel hides the title and scrolls back to
 * the top. Links tapped in the web view either open another ArticleDetailPage for a matching
 * article from a LinkArticlesVM, or open in the external launcher.
 */
using RENVIREL.Models;
using RENVIREL.ViewModels;
using System.Collections.ObjectModel;
using RENVIREL.Interfaces;

namespace RENVIREL.Views;
public partial class ArticleDetailPage : ContentPage
{
    private readonly ArticleDetailVM _viewModel;
    /// <summary>
    /// The carousel item seen on the previous scroll event, used to tell whether scrolling now
    /// belongs to a different item.
    /// </summary>
    private ArticleAuthor? _previousArticle;
    private readonly ILogService _errorLog;
    /// <summary>
    /// Set by the switch in OnWebViewNavigating and passed to LinkArticlesVM. It keeps its earlier
    /// value when no case matches.
    /// </summary>
    private string ArticleTypeName;
    private ArticleAuthor matchingArticleAuthor;
    private double _lastScrollY = 50;
    public ArticleDetailPage(ObservableCollection<ArticleAuthor> items, int selectedIndex)
	{
        InitializeComponent();
        // Services come from a newly built app instance, and the same approach is used again for
        // the repository in OnWebViewNavigating.
        var services = MauiProgram.CreateMauiApp().Services;
        _viewModel = services.GetService<ArticleDetailVM>();
        _errorLog = services.GetService<ILogService>();
        _viewModel.Initialize(items, selectedIndex);
        BindingContext = _viewModel;
        // Hidden until ScrollView_Scrolled sees the scroll offset reach the threshold.
        StickyTitleLabel.IsVisible = false;
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Only selections of IntrestedArticle are handled, and only the first selected item is
            // used.
            if (e.CurrentSelection.FirstOrDefault() is IntrestedArticle selectedItem)
            {
                // Unselect the item after clicking
                ((CollectionView)sender).SelectedItem = null;


                // Access the ViewModel to get the selected index
                if (BindingContext is ArticleDetailVM viewModel)
                {
                    // find the right parent
                    var correctArticleAuthor = viewModel.Items.FirstOrDefault(a => a.IntrestedArticle.Contains(selectedItem));
                    // The parent is the first entry in Items whose related list contains the
                    // tapped item. If there is none, nothing opens.
                    if (correctArticleAuthor != null)
                    {
                        // Zero-based position in the parent's list, so the third related article
                        // gives 2. It becomes the start index of the next page.
                        var selectedIndex = correctArticleAuthor.IntrestedArticle.IndexOf(selectedItem);
                        ObservableCollection<IntrestedArticle> relatedArticles = new ObservableCollection<IntrestedArticle>(correctArticleAuthor.IntrestedArticle);
                        await viewModel.LoadRelatedArticleData(relatedArticles);
                       
                        // The list filled by LoadRelatedArticleData is passed on together with the
                        // index taken from the parent's list.
                        var items = viewModel.InterestedArticleAuthorListData;

                        await Navigation.PushAsync(new InterestDetailPage(items, selectedIndex));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures here are only written to the console, not to _errorLog.
            Console.WriteLine("Error: " + ex.Message);
        }
    }

    private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
        double scrollThreshold = 200;
        // With no current item the method returns before _previousArticle is updated.
        var articleAuthor = carouselView.CurrentItem as ArticleAuthor;
        if (articleAuthor == null)
        {
            return;
        }
        // The first scroll event after the carousel changes item always hides the title. With
        // ScrollY at 250, the label stays hidden on that event and appears on the next one.
        if (_previousArticle != null && _previousArticle.Id != articleAuthor.Id)
        {
            StickyTitleLabel.IsVisible = false;
        }
        else if(e.ScrollY >= scrollThreshold)
        {
            StickyTitleLabel.IsVisible = true;              
        }
        else
        {
            StickyTitleLabel.IsVisible = false;
        }

        _previousArticle = articleAuthor;
    }

    private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {
        StickyTitleLabel.IsVisible = false;
        // Looks up an element named scrollView through the carousel's name scope. If none is
        // found, only the label is reset.
        var currentScrollView = carouselView.FindByName<ScrollView>("scrollView");
        if (currentScrollView != null)
        {
            // The scroll is started but not awaited.
            currentScrollView.ScrollToAsync(0, 0, true); // Smooth scrolling to the top
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.WaitForInitialization();

    }

    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            var url = e.Url;

            var urlParts = url.Split('/');

            if ((urlParts.Length > 4 && (urlParts[4].Contains("guides") || urlParts[4].Contains("case-studies") || urlParts[4].Contains("podcasts-and-videos"))) || url.Contains("library.publisher.example"))
            {
                // The library host takes precedence over the path segment. A segment that only
                // contains a keyword falls to default.
                switch (url.Contains("library.publisher.example") ? "library.publisher.example" : urlParts[4])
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

                    case "library.publisher.example":
                        ArticleTypeName = "Journals";
                        break;

                    default:
                        break;
                }

                // The web view does not follow any link that matched above, and the handling below
                // takes over.
                e.Cancel = true;
                var viewModel = new LinkArticlesVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, ArticleTypeName);
                int selectedIndex = 0;
                // If the list is already available, a one-item page opens at index 0 right away.
                matchingArticleAuthor = viewModel.ArticleAuthorListData?.FirstOrDefault(a => a.Url == url);
                if (matchingArticleAuthor != null)
                {
                    var entries = new ObservableCollection<ArticleAuthor> {matchingArticleAuthor};
                    //new list which has the selected item
                    await Navigation.PushAsync(new ArticleDetailPage(entries, selectedIndex));
                }

                // Once loading ends, the list is searched again by URL, and then either a detail
                // page opens or the browser does.
                viewModel.PropertyChanged += (s, ex) =>
                {
                    try
                    {
                        if (ex.PropertyName == nameof(LinkArticlesVM.Isloading))
                        {
                            if (!viewModel.Isloading)
                            {
                                matchingArticleAuthor = viewModel.ArticleAuthorListData?.FirstOrDefault(a => a.Url == url);
                                if (matchingArticleAuthor == null)
                                {
                                    Launcher.Default.OpenAsync(url);
                                }
                                else
                                {
                                    var entries = new ObservableCollection<ArticleAuthor> { matchingArticleAuthor };

                                    Navigation.PushAsync(new ArticleDetailPage(entries, selectedIndex));
                                }                               
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                };

                // The browser opens at once only when nothing matched and no load is in progress.
                if (matchingArticleAuthor == null && !viewModel.Isloading)
                {
                    await Launcher.Default.OpenAsync(url);
                }
               

               
            }
            else if ((url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("mailto:")) && !url.StartsWith("https://www.youtube.com") && !url.StartsWith("//www.youtube.com"))
            {
                // Other web and mail links, except the listed YouTube prefixes, leave the app. All
                // remaining URLs load in the web view.
                e.Cancel = true;
                await Launcher.Default.OpenAsync(url);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the page type and this method's name.
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnWebViewNavigating));
        }

    }
}
