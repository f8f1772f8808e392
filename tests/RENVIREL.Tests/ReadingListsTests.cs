// The issue-5 reading jobs 1-7 (home tabs, Featured, Popular, My News, type, topic and journal
// listings), each run in the phone host as a signed-in member sees them, then the rules they rest on.
using System.Reflection;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Views;
using SQLite;
using Xunit;

namespace RENVIREL.Tests;

/// <summary>
/// Each test starts its own signed-in session on a fresh dataDir through StartSignedInAsync.
/// </summary>
public class ReadingListsTests : IAsyncLifetime
{
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    HostSession session;

    /// <summary>
    /// Only the backend is waited for here; the app is started inside each test, so a test can
    /// choose its region.
    /// </summary>
    public Task InitializeAsync() => BackendFixture.EnsureStartedAsync();

    public Task DisposeAsync()
    {
        SQLiteAsyncConnection.ResetPool();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>
    /// A member who signed in earlier (content, session and region stored) starts the app: the
    /// splash downloads the articles of the region and opens HomePage.
    /// </summary>
    async Task StartSignedInAsync(string region = "uk")
    {
        // Prepares dataDir as a sign-in for the region would leave it, before the app is launched.
        await SignIn.KeptByTheLoginPageAsync(dataDir, region);
        Launch();
        Assert.IsType<HomePage>(session.CurrentPage);
    }

    /// <summary>Starts the app in a new process, as far as one test process can: no recipients of the last app's messages.</summary>
    void Launch()
    {
        // Clearing the default messenger drops recipients that pages of an earlier session in the
        // same process still have registered.
        WeakReferenceMessenger.Default.Reset();
        session = HostSession.Start(dataDir);
        // The alert is answered only when one is shown.
        if (session.Alerts.Count > 0)
            session.Command("answer cancel"); // the store's newer version
    }

    /// <summary>
    /// The running session's repository, not one from a newly built app.
    /// </summary>
    ICommonRepo Repo => session.MauiApp.Services.GetRequiredService<ICommonRepo>();

    string Tap(string text, int occurrence = 0) => OnScreen.Tap(session, text, occurrence);

    /// <summary>Taps the "+"/"✓" mark that follows the title of a My News choice.</summary>
    string Toggle(string title)
    {
        // The search starts at the first line that equals the title once trimmed, and takes the
        // first numbered "+" or "✓" at or after it. This way a title's own mark is found even when
        // earlier choices have marks too.
        var lines = session.Screen().Split('\n').ToList();
        var mark = lines.Skip(lines.FindIndex(l => l.Trim() == title)).First(l => Regex.IsMatch(l, @"\[\d+\] [+✓]"));
        return session.Command($"tap {Regex.Match(mark, @"\[(\d+)\]").Groups[1].Value}");
    }

    void GoTo(string route, Dictionary<string, object> query = null)
    {
        // A null query navigates by route alone; otherwise the dictionary is passed as navigation
        // parameters.
        session.OnUi(() => query == null ? session.Shell.GoToAsync(route) : session.Shell.GoToAsync(route, query));
        // Settle lets the page load its list before the screen is read.
        session.Settle();
    }

    /// <summary>The titles of the cards in the list on screen, in order.</summary>
    static List<string> Titles(string screen, IEnumerable<string> known) =>
        screen.Split('\n').Select(l => l.Trim()).Where(known.Contains).ToList();

    /// <summary>
    /// Stored titles that pass the filter, in the repository's order.
    /// </summary>
    async Task<List<string>> ArticleTitles(Func<Articles, bool> where) =>
        (await Repo.GetAllDataAsync<Articles>()).Where(where).Select(a => a.Title).ToList();

    [Fact]
    public async Task Home_tabs_move_the_carousel_to_Featured_My_news_and_Popular()
    {
        await StartSignedInAsync();
        var home = (HomePage)session.CurrentPage;
        // The carousel opens at position 0, the Featured tab.
        Assert.Equal(0, session.OnUi(() => home.HomePageViewModel.CarouselPosition));

        Assert.Contains("Make the news yours", Tap("Button: My news"));
        Assert.Equal(1, session.OnUi(() => home.HomePageViewModel.CarouselPosition));
        Tap("Button: Popular");
        Assert.Equal(2, session.OnUi(() => home.HomePageViewModel.CarouselPosition));
        // Position 0 appears on the screen as item 1 of 3.
        Assert.Contains("Carousel: item 1 of 3", Tap("Button: Featured"));
    }

    [Fact]
    public async Task Home_view_model_holds_the_running_apps_services()
    {
        await StartSignedInAsync();
        var vm = ((HomePage)session.CurrentPage).HomePageViewModel;
        // Reads the private _contentRepo by reflection and checks that it is the very instance the
        // running app resolves; renaming the field breaks this test.
        Assert.Same(Repo, typeof(ViewModels.HomePageVM).GetField("_contentRepo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm));
    }

    [Fact]
    public async Task Featured_lists_each_types_lead_article_and_opens_it()
    {
        await StartSignedInAsync();
        var all = await Repo.GetAllDataAsync<Articles>();
        // Lead articles have SortOrder 1 and are ordered by ArticleType. More than one is needed
        // so the tap below can pick the second.
        var expected = all.Where(a => a.SortOrder == 1).OrderBy(a => a.ArticleType).Select(a => a.Title).ToList();
        Assert.True(expected.Count > 1);
        Assert.Equal(expected, Titles(session.Screen(), all.Select(a => a.Title)));

        var detail = Tap(expected[1]);
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
        // The detail page pages through the same featured list, so tapping the second title shows
        // item 2 of the count.
        Assert.Contains($"item 2 of {expected.Count}", detail);
    }

    [Fact]
    public async Task Popular_lists_articles_by_page_views_most_first_and_opens_one()
    {
        await StartSignedInAsync();
        var all = await Repo.GetAllDataAsync<Articles>();
        // ToDictionary throws on a repeated Popular Id, and articles with no Popular row are left
        // out of the expected list.
        var views = (await Repo.GetAllDataAsync<Popular>()).ToDictionary(p => p.Id, p => p.PageViews);
        var expected = all.Where(a => views.ContainsKey(a.Id)).OrderByDescending(a => views[a.Id]).Select(a => a.Title).ToList();

        var screen = Tap("Button: Popular");
        Assert.Equal(expected, Titles(screen, all.Select(a => a.Title)));
        Assert.Contains(expected[0], Tap(expected[0]));
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
    }

    [Fact]
    public async Task My_news_steps_store_the_choices_and_show_their_articles()
    {
        await StartSignedInAsync();
        Tap("Button: My news");
        Assert.Contains("Your interests", Tap("Choose my news"));
        // One interest and one topic are chosen, and each step is confirmed with Continue.
        Toggle("General practice");
        Assert.Contains("Your topics", Tap("Button: Continue"));
        Toggle("Prescribing");
        var feed = Tap("Button: Continue");

        // Only the chosen rows are marked IsSelected in the store.
        Assert.Equal(new[] { "i-gp" }, (await Repo.GetAllDataAsync<NewsInterests>()).Where(n => n.IsSelected).Select(n => n.Id));
        Assert.Equal(new[] { "t-prescribing" }, (await Repo.GetAllDataAsync<NewsTopicsItems>()).Where(n => n.IsSelected).Select(n => n.Id));
        // The feed holds articles related to the interest or to the topic, newest Date first;
        // Union keeps a single copy of an article related to both.
        var related = (await Repo.GetAllDataAsync<InterestsArticleRelations>()).Where(r => r.ObjectId == "i-gp").Select(r => r.ArticleId)
            .Union((await Repo.GetAllDataAsync<TopicsArticleRelations>()).Where(r => r.ObjectId == "t-prescribing").Select(r => r.ArticleId)).ToHashSet();
        var all = await Repo.GetAllDataAsync<Articles>();
        var expected = all.Where(a => related.Contains(a.Id)).OrderByDescending(a => a.Date).Select(a => a.Title).ToList();
        Assert.Equal(expected, Titles(feed, all.Select(a => a.Title)));

        Tap(expected[0]);
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
    }

    [Fact]
    public async Task Articles_of_a_type_list_that_type_and_open_sort_and_filter()
    {
        await StartSignedInAsync();
        // The type name is passed in the route's query string.
        GoTo("ArticlesLandingPage?articleTypeName=Case Study");
        var all = await Repo.GetAllDataAsync<Articles>();
        var expected = all.Where(a => a.ArticleTypeName == "Case Study").OrderByDescending(a => a.Date).Select(a => a.Title).ToList();
        var screen = session.Screen();
        Assert.Equal(expected, Titles(screen, all.Select(a => a.Title)));
        // The listing shows the image for its type.
        Assert.Contains("casestudy.png", screen);

        Tap("Button: Filter");
        // The filter popup is given the listing's type, and it is then closed on the UI thread.
        Assert.Equal("Case Study", session.OnUi(() => Popup.OpenPopups.OfType<Views.SortFilter.SortFilterPage>().Single().ArticleTypeName));
        session.OnUi(() => { Popup.OpenPopups.Single().Close(); return 0; });

        Tap(expected[1]);
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
    }

    [Fact]
    public async Task A_type_listing_refreshed_for_another_type_lists_that_type()
    {
        await StartSignedInAsync();
        GoTo("ArticlesLandingPage?articleTypeName=News");
        var page = (ArticlesLandingPage)session.CurrentPage;
        // The listing is refreshed directly on the UI thread for another type; Settle lets the new
        // list load.
        session.OnUi(() => { page.RefreshCollection("Case Study", "Search"); return 0; });
        session.Settle();
        var all = await Repo.GetAllDataAsync<Articles>();
        var expected = all.Where(a => a.ArticleTypeName == "Case Study").OrderByDescending(a => a.Date).Select(a => a.Title).ToList();
        Assert.Equal(expected, Titles(session.Screen(), all.Select(a => a.Title)));
    }

    [Fact]
    public async Task Articles_of_a_topic_list_those_related_to_it_and_open_one()
    {
        await StartSignedInAsync();
        // The topic is passed by its name, while its relations are stored under its Id.
        GoTo("TopicsArticlesLandingPage", new() { ["topicsItems"] = "Consent" });
        var ids = (await Repo.GetAllDataAsync<TopicsArticleRelations>()).Where(r => r.ObjectId == "t-consent").Select(r => r.ArticleId).ToHashSet();
        var all = await Repo.GetAllDataAsync<Articles>();
        var expected = all.Where(a => ids.Contains(a.Id)).OrderByDescending(a => a.Date).Select(a => a.Title).ToList();
        var screen = session.Screen();
        Assert.Contains("Consent", screen);
        // More than one article is needed for the order check to mean anything.
        Assert.True(expected.Count > 1);
        Assert.Equal(expected, Titles(screen, all.Select(a => a.Title)));

        Tap(expected[0]);
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
    }

    [Fact]
    public async Task Journals_open_an_authored_issue_or_an_issue_page_of_its_own_articles()
    {
        await StartSignedInAsync();
        GoTo("JournalMainLandingPage");
        var screen = session.Screen();
        // The issues are listed in this order: winter, autumn, then spring.
        Assert.Equal(new[] { "Journal: winter issue", "Journal: autumn issue", "Journal: spring issue" },
            Titles(screen, await ArticleTitles(a => true)));

        Tap("Journal: winter issue");
        Assert.IsType<JournalDetailPage>(session.CurrentPage);
        session.Command("back");

        // The spring issue has no author: it opens the page of its own articles (ParentId = its Id).
        var issue = Tap("Journal: spring issue");
        Assert.IsType<JournalSecLandingPage>(session.CurrentPage);
        // The issue page lists the issue itself first, then its articles.
        Assert.Equal(new[] { "Journal: spring issue", "Chaperones: what to record", "Working abroad for a season" },
            Titles(issue, await ArticleTitles(a => true)));
        Tap("Working abroad for a season");
        Assert.IsType<JournalDetailPage>(session.CurrentPage);
    }

    [Fact]
    public async Task My_news_resumes_at_the_step_reached_and_keeps_only_items_left_chosen()
    {
        await StartSignedInAsync();
        Tap("Button: My news");
        Tap("Choose my news");
        // Toggled twice, General practice ends up unchosen, so only Dentistry stays.
        Toggle("General practice");
        Toggle("General practice");
        Toggle("Dentistry");
        Assert.Contains("Your topics", Tap("Button: Continue"));

        // The app is closed on the topics step and started again.
        Launch();
        // My news opens again at the topics step, without choosing interests again.
        Assert.Contains("Your topics", Tap("Button: My news"));
        // Continue still shows the feed even with no topic chosen.
        var feed = Tap("Button: Continue");

        // Only items left chosen are stored: the deselected interest has no row, and no topic row
        // exists, so the feed comes from Dentistry's relations alone.
        Assert.Equal(new[] { "i-dental" }, (await Repo.GetAllDataAsync<NewsInterests>()).Select(n => n.Id));
        Assert.Empty(await Repo.GetAllDataAsync<NewsTopicsItems>());
        var related = (await Repo.GetAllDataAsync<InterestsArticleRelations>()).Where(r => r.ObjectId == "i-dental").Select(r => r.ArticleId).ToHashSet();
        var all = await Repo.GetAllDataAsync<Articles>();
        Assert.Equal(all.Where(a => related.Contains(a.Id)).OrderByDescending(a => a.Date).Select(a => a.Title),
            Titles(feed, all.Select(a => a.Title)));
    }

    [Fact]
    public async Task A_sort_chosen_in_the_popup_orders_the_listing()
    {
        await StartSignedInAsync();
        GoTo("ArticlesLandingPage?articleTypeName=News");
        Tap("Button: Sort");
        // The listing is then expected in descending title order, using the current culture and
        // ignoring case.
        Tap("Alphabetical (Z-A)");
        var listing = Tap("Button: Done");

        var news = await ArticleTitles(a => a.ArticleTypeName == "News");
        // At least two news titles are needed so the order is really checked.
        Assert.True(news.Count > 1);
        Assert.Equal(news.OrderByDescending(t => t, StringComparer.CurrentCultureIgnoreCase), Titles(listing, news));
    }

    [Fact]
    public async Task A_listing_with_no_articles_shows_the_empty_message()
    {
        await StartSignedInAsync("hk"); // no guide is published for Hong Kong
        GoTo("ArticlesLandingPage?articleTypeName=Guide");
        var screen = session.Screen();
        Assert.Contains("There are no articles here yet.", screen);
        // The empty message appears together with an empty CollectionView.
        Assert.Contains("CollectionView (0 items)", screen);

        // The message belongs only to the empty listing: the News listing for the same region does
        // not show it.
        GoTo("ArticlesLandingPage?articleTypeName=News");
        Assert.DoesNotContain("There are no articles here yet.", session.Screen());
    }
}
