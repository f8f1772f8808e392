// The reading jobs (issue 5 jobs 8-9, issue 6 job 8): an article, a journal, a related article and a
// favourite read in the phone-host stand-in against the replacement backend, as a signed-in member.
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Xunit;

namespace RENVIREL.Tests;

/// <summary>
/// Each test's instance signs in during InitializeAsync and starts on the home page, with its own
/// new dataDir.
/// </summary>
public class ReadingDetailTests : IAsyncLifetime
{
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    HostSession session;

    public async Task InitializeAsync()
    {
        await BackendFixture.EnsureStartedAsync();
        // SignIn.OnTheLoginPage prepares the same dataDir before the session that uses it is
        // started.
        SignIn.OnTheLoginPage(dataDir);
        session = HostSession.Start(dataDir);                 // signed in: articles stored, home page
        // The alert is answered without checking, so every start is expected to raise it.
        session.Command("answer cancel");                     // the store's update alert
    }

    public Task DisposeAsync()
    {
        // Pooled connections are closed first so the database file in the folder is not held open.
        SQLite.SQLiteAsyncConnection.ResetPool();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Resolved from the running app's container; "as" gives null if the service is not there.
    /// </summary>
    ICommonRepo Repo => session.MauiApp.Services.GetService(typeof(ICommonRepo)) as ICommonRepo;

    /// <summary>
    /// Runs the async work on the UI thread and blocks until its task ends.
    /// </summary>
    T Run<T>(Func<Task<T>> f) => session.OnUi(f).GetAwaiter().GetResult();

    string Tap(string text) => OnScreen.Tap(session, text);

    string Swipe(string direction)
    {
        // The first line holding "Carousel:" gives the number between its brackets; First throws
        // if no carousel is on the screen.
        var line = session.Screen().Split('\n').First(l => l.Contains("Carousel:")).Trim();
        return session.Command($"swipe {line[1..line.IndexOf(']')]} {direction}");
    }

    /// <summary>The reader taps a link in the shown article's body.</summary>
    WebNavigatingEventArgs FollowLink(string url)
    {
        // A fresh item view is made from the carousel's template and bound to the item at
        // Position, so the body searched is the one shown now. It is attached under the carousel
        // before its WebViews are searched.
        var args = session.OnUi(() =>
        {
            var carousel = Descendants(session.CurrentPage).OfType<CarouselView>().First();
            var view = (View)carousel.ItemTemplate.CreateContent();
            view.BindingContext = carousel.ItemsSource.Cast<object>().ElementAt(carousel.Position);
            view.Parent = carousel;
            // The body is the first WebView with an HTML source, which skips WebViews that show an
            // address, such as a video.
            var body = Descendants(view).OfType<WebView>().First(w => w.Source is HtmlWebViewSource);
            // Raising Navigating lets the page decide what to do; the returned args show whether
            // it set Cancel.
            var e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, body.Source, url);
            ((IWebViewController)body).SendNavigating(e);
            return e;
        });
        // Settle lets any navigation or launcher call started by the event finish before the test
        // reads the screen.
        session.Settle();
        return args;
    }

    /// <summary>
    /// Walks depth-first: each child comes before its own descendants.
    /// </summary>
    static IEnumerable<Element> Descendants(Element e) =>
        ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));

    /// <summary>
    /// Gives a stored article a Url so that a body link to that address can be matched to it.
    /// </summary>
    void SetUrl(string articleId, string url)
    {
        var article = Run(() => Repo.GetSingleDataAsync<Articles>(articleId));
        article.Url = url;
        Run(() => Repo.UpdateDataAsync(article));
    }

    /// <summary>
    /// Null when the article has no favourites row; otherwise its IsFavArt flag.
    /// </summary>
    bool? Favourite(string articleId) => Run(() => Repo.GetSingleDataAsync<FavArticles>(articleId))?.IsFavArt;

    [Fact]
    public void An_article_shows_its_image_title_date_author_description_body_and_video()
    {
        var screen = Tap("A guide to record keeping");
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
        foreach (var part in new[] { "MediaFiles/guide.png", "A guide to record keeping", "11 March 2024", "Dr Anna Clarke",
                     "Medicolegal adviser", "What good records contain.", "WebView: Good records are clear" })
            Assert.Contains(part, screen);

        // The next item is a video, shown in a WebView at the local backend's embed address.
        screen = Swipe("next");
        Assert.Contains("WebView: http://127.0.0.1:5199/video/embed/v-consent", screen);
    }

    [Fact]
    public void Swiping_moves_to_the_next_and_previous_article_and_the_title_follows()
    {
        Tap("A guide to record keeping");
        var screen = Swipe("next");
        var vm = (ArticleDetailVM)session.CurrentPage.BindingContext;
        // The guide sits at item 4 of 8, so swiping to the next shows item 5.
        Assert.Contains("item 5 of 8", screen);
        Assert.Contains("Consent in five minutes", screen);
        // The view model's title and type name follow the position, and they return to the guide's
        // when swiped back.
        Assert.Equal(("Consent in five minutes", "Video"), (vm.SelectedTitle, vm.ArticleTypeName));

        Swipe("prev");
        Assert.Equal(("A guide to record keeping", "Guide"), (vm.SelectedTitle, vm.ArticleTypeName));
    }

    [Fact]
    public void Favourite_is_turned_on_and_off_and_stored()
    {
        Tap("A guide to record keeping");
        var screen = Tap("Add to favourites");
        Assert.Contains("Remove from favourites", screen);
        // The icon changes with the label: the filled one shows while the article is a favourite.
        Assert.Contains("savefilled_white.png", screen);
        Assert.True(Favourite("g-1"));

        screen = Tap("Remove from favourites");
        Assert.Contains("Add to favourites", screen);
        Assert.Contains("save_white.png", screen);
        Assert.False(Favourite("g-1"));
    }

    [Fact]
    public void Share_hands_the_article_address_to_the_share_sheet()
    {
        Tap("A guide to record keeping");
        Tap("Share this");
        // Shares are recorded with a "share:" prefix, and this one must carry the article's
        // address.
        Assert.Contains(DeviceServices.Opened, o => o.StartsWith("share:") && o.Contains("https://www.renvirel.example/advice/guides/g-1"));
    }

    [Fact]
    public void A_related_article_opens_in_InterestDetailPage_with_the_reading_jobs()
    {
        Tap("A guide to record keeping");
        var screen = Tap("A missed referral");
        // The related list holds two items, and the tapped one is the second.
        Assert.IsType<InterestDetailPage>(session.CurrentPage);
        Assert.Contains("item 2 of 2", screen);
        Assert.Contains("A missed referral", screen);
        Assert.Contains("Dr Anna Clarke", screen);

        Assert.Contains("Remove from favourites", Tap("Add to favourites"));
        Assert.True(Favourite("c-1"));
    }

    [Fact]
    public void A_body_link_to_another_article_opens_it_in_the_app_and_other_links_open_outside()
    {
        // Without this Url, the link below would match no stored article.
        SetUrl("g-2", "https://www.renvirel.example/advice/guides/g-2");
        Tap("A guide to record keeping");

        // Both links are cancelled. The first opens the article in the app in a list of its own
        // and opens nothing outside; the second goes to the launcher.
        Assert.True(FollowLink("https://www.renvirel.example/advice/guides/g-2").Cancel);
        var screen = session.Screen();
        Assert.Contains("Responding to a complaint", screen);
        Assert.Contains("item 1 of 1", screen);
        Assert.Empty(DeviceServices.Opened);

        Assert.True(FollowLink("https://www.example.org/consent").Cancel);
        Assert.Contains("launcher: https://www.example.org/consent", DeviceServices.Opened);
    }

    [Fact]
    public void A_link_of_an_article_type_that_no_article_has_opens_outside_once()
    {
        Tap("A guide to record keeping");
        FollowLink("https://www.renvirel.example/advice/case-studies/none");
        // Exactly one launcher record means the link is not opened twice, and the first article
        // stays on the screen.
        Assert.Equal(new[] { "launcher: https://www.renvirel.example/advice/case-studies/none" }, DeviceServices.Opened);
        Assert.Contains("A guide to record keeping", session.Screen());
    }

    [Fact]
    public void A_journal_link_is_told_by_its_host_and_opens_the_journal()
    {
        // The journal is matched by the link's host and opens inside the app, not outside.
        SetUrl("j-1", "https://library.publisher.example/winter-issue");
        Tap("A guide to record keeping");
        FollowLink("https://library.publisher.example/winter-issue");
        Assert.Contains("Journal: winter issue", session.Screen());
        Assert.Empty(DeviceServices.Opened);
    }

    [Fact]
    public void A_journal_opens_in_JournalDetailPage_with_the_reading_jobs()
    {
        session.OnUi(() => Shell.Current.GoToAsync("JournalMainLandingPage"));
        var screen = Tap("Journal: winter issue");
        Assert.IsType<JournalDetailPage>(session.CurrentPage);
        Assert.Contains("Dr Ben Okafor", screen);
        Assert.Contains("This issue covers remote consultations", screen);

        Assert.Contains("Remove from favourites", Tap("Add to favourites"));
        Assert.True(Favourite("j-1"));
        Assert.Contains("Journal: autumn issue", Swipe("next"));
        // The next issue has nothing in its CollectionView.
        Assert.Contains("CollectionView (0 items)", session.Screen());

        // A link in a journal opens an article the same way as a link in an article does.
        SetUrl("g-2", "https://www.renvirel.example/advice/guides/g-2");
        FollowLink("https://www.renvirel.example/advice/guides/g-2");
        Assert.Contains("Responding to a complaint", session.Screen());
    }

    [Fact]
    public void A_related_article_page_leaves_video_links_in_the_page_and_opens_web_links_outside()
    {
        Tap("A guide to record keeping");
        Tap("A missed referral");
        // A video link stays in the WebView with Cancel false; a web link is cancelled and opened
        // outside exactly once.
        Assert.False(FollowLink("https://www.youtube.com/embed/abc").Cancel);
        Assert.True(FollowLink("https://www.example.org/").Cancel);
        Assert.Equal(new[] { "launcher: https://www.example.org/" }, DeviceServices.Opened);
    }

    [Fact]
    public void The_reading_pages_open_by_their_routes()
    {
        // Errors are cleared first, so any raised while the pages open without parameters fail the
        // test.
        HostSession.Loop.Errors.Clear();
        foreach (var route in new[] { "EditFavouritesDetailPage", "JournalDetailPage", "InterestDetailPage" })
        {
            // Each route opens with no query, and the page type's name must equal the route.
            session.OnUi(() => Shell.Current.GoToAsync(route));
            session.Settle();
            Assert.Equal(route, session.CurrentPage.GetType().Name);
        }
        Assert.Empty(HostSession.Loop.Errors);
    }

    [Fact]
    public void A_favourite_opens_in_EditFavouritesDetailPage_and_can_be_turned_off()
    {
        Tap("A guide to record keeping");
        Tap("Add to favourites");
        // Back leaves the detail page, and the favourite stays stored.
        session.Command("back");
        session.OnUi(() => Shell.Current.GoToAsync("EditFavouritesPage"));
        var screen = Tap("A guide to record keeping");
        Assert.IsType<EditFavouritesDetailPage>(session.CurrentPage);
        Assert.Contains("What good records contain.", screen);
        Assert.Contains("A missed referral", screen);

        // Turning the favourite off on this page updates the stored row as well.
        Assert.Contains("Add to favourites", Tap("Remove from favourites"));
        Assert.False(Favourite("g-1"));
        Tap("Share this");
        Assert.Contains(DeviceServices.Opened, o => o.StartsWith("share:") && o.Contains("advice/guides/g-1"));

        SetUrl("g-2", "https://www.renvirel.example/advice/guides/g-2");
        FollowLink("https://www.renvirel.example/advice/guides/g-2");
        Assert.Contains("Responding to a complaint", session.Screen());
        // Back returns to the favourite's page, whose related article opens in InterestDetailPage.
        session.Command("back");
        Tap("A missed referral");
        Assert.IsType<InterestDetailPage>(session.CurrentPage);
    }
}
