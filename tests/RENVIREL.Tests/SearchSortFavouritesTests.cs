// The search, sort/filter and favourites jobs (issue 6), each run in the app as the phone-host
// stand-in boots it for a signed-in member, against the replacement backend; then the sort/filter
// rules those jobs rest on.
using System.Text.RegularExpressions;
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Xunit;

namespace RENVIREL.Tests;

public class SearchSortFavouritesTests : IAsyncLifetime
{
    /// <summary>
    /// The signed-in data folder, made by the first InitializeAsync in the process and reused by
    /// every later test instance. DisposeAsync never deletes it, so it lasts for the whole run.
    /// </summary>
    static string signedIn;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own fresh folder under the
    /// temp path. The GUID keeps repeated or parallel runs apart.
    /// </summary>
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    HostSession session;

    public async Task InitializeAsync()
    {
        // The backend has to be up before the sign-in, because SignIn talks to it while it
        // downloads content.
        await BackendFixture.EnsureStartedAsync();
        // The sign-in runs only while the static field is null. Later tests skip it and copy the
        // stored result instead.
        signedIn ??= SignIn();
        // Every file, including those in subfolders, is copied with its relative path kept. Each
        // test then starts signed in but writes only into its own dataDir, so one test's
        // favourites or sort choices never reach another.
        foreach (var file in Directory.GetFiles(signedIn, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(dataDir, Path.GetRelativePath(signedIn, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
    }

    public Task DisposeAsync()
    {
        // Closes the pooled SQLite connections first, so no open connection keeps the database
        // under dataDir in use while the folder is deleted.
        SQLite.SQLiteAsyncConnection.ResetPool();
        // An IOException only leaves files behind in the temp folder, so it is swallowed rather
        // than failing the test.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>A first start and a sign-in on the login page, kept as the data folder each test starts from.</summary>
    static string SignIn()
    {
        // The different name prefix keeps this shared folder apart from the per-test GUID folders.
        var dir = Path.Combine(Path.GetTempPath(), "renvirel-tests", "search-signed-in-" + Guid.NewGuid().ToString("N"));
        Tests.SignIn.OnTheLoginPage(dir);
        // The pool is reset before InitializeAsync copies the folder, so the database file is
        // copied with no connection still using it.
        SQLite.SQLiteAsyncConnection.ResetPool();
        return dir;
    }

    /// <summary>Starts the app with the stored session: it downloads the articles and opens Home.</summary>
    HostSession StartAtHome()
    {
        // The session is kept in the field because every helper below reads it. Each pending
        // alert, such as an update prompt, is then answered with cancel until none is left.
        session = HostSession.Start(dataDir);
        while (session.Alerts.Count > 0) session.Command("answer cancel");
        Assert.IsType<HomePage>(session.CurrentPage);
        return session;
    }

    /// <summary>
    /// Resolves ICommonRepo from a newly built app, runs the call on the UI thread through the
    /// session, and blocks until the task completes. This lets a test read or write the stored
    /// tables between screen steps.
    /// </summary>
    T Repo<T>(Func<ICommonRepo, Task<T>> f) =>
        session.OnUi(() => f(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>())).GetAwaiter().GetResult();

    /// <summary>
    /// The skip value is passed straight to OnScreen.Tap, to pick a later match when the text
    /// appears more than once.
    /// </summary>
    string Tap(string text, int skip = 0) => OnScreen.Tap(session, text, skip);

    string Type(string text)
    {
        // Uses the first screen line that contains "Entry:" and takes its bracketed index. For
        // example, a line "[4] Entry: ..." with the text consent sends "type 4 consent". An empty
        // text sends "type 4 ", which clears the entry.
        var entry = session.Screen().Split('\n').First(l => l.Contains("Entry:"));
        return session.Command($"type {Regex.Match(entry, @"\[(\d+)\]").Groups[1].Value} {text}");
    }

    HostSession OpenSearch()
    {
        StartAtHome();
        Tap("ImageButton: search.png");
        Assert.IsType<SearchPage>(session.CurrentPage);
        return session;
    }

    /// <summary>
    /// Reads ArticleAuthorListData through dynamic, so the same helper works on any listing's view
    /// model. A null list, or one of another type, gives an empty list instead of an exception.
    /// </summary>
    List<string> Titles() => session.OnUi(() => ((dynamic)session.CurrentPage.BindingContext).ArticleAuthorListData is IEnumerable<ArticleAuthor> list
        ? list.Select(a => a.Title).ToList() : new List<string>());

    void OpenListing(string route, string articleTypeName = null)
    {
        // articleTypeName is always passed, as null for routes that need no type, such as the
        // favourites page.
        session.OnUi(() => Shell.Current.GoToAsync(route, new Dictionary<string, object> { { "articleTypeName", articleTypeName } }));
        // After the page settles, hint popups are tapped away while the top screen line is a popup
        // offering "Got it". That leaves the listing itself on screen.
        session.Settle();
        while (Popup().StartsWith("== popup") && Popup().Contains("Got it")) Tap("Got it");
    }

    /// <summary>
    /// Only the first screen line is returned, because that is where an open popup's "== popup"
    /// header shows.
    /// </summary>
    string Popup() => session.Screen().Split('\n')[0];

    // Job 1
    [Fact]
    public void Search_finds_articles_grouped_by_type_and_an_empty_text_shows_the_topics()
    {
        OpenSearch();
        // With no text typed, the page shows the topic buttons rather than results.
        Assert.Contains("Record keeping", session.Screen());

        var screen = Type("consent");
        Assert.Contains("Consent for a dental extraction", screen);
        Assert.Contains("Consent in five minutes", screen);
        var vm = (SearchVM)session.OnUi(() => session.CurrentPage.BindingContext);
        // Results are grouped by article type, and the groups come in this alphabetical order.
        Assert.Equal(new[] { "Case Study", "FAQ", "Journals", "News", "Video" }, vm.SearchListData.Select(g => g.ArticleTypeName));
        Assert.DoesNotContain("Record keeping", screen);

        // Clearing the text empties the groups and brings the topic buttons back.
        screen = Type("");
        Assert.Empty(vm.SearchListData);
        Assert.Contains("Record keeping", screen);
        Assert.DoesNotContain("Consent in five minutes", screen);

        // A text that matches nothing leaves no groups at all.
        Type("zzqx");
        Assert.Empty(vm.SearchListData);
    }

    // Job 2
    [Fact]
    public void A_search_result_opens_in_the_article_page_among_its_group()
    {
        OpenSearch();
        // A single letter matches broadly, so the wanted result is among those shown.
        Type("a");
        var screen = Tap("Writing good records");
        var page = Assert.IsType<ArticleDetailPage>(session.CurrentPage);
        var vm = (ArticleDetailVM)session.OnUi(() => page.BindingContext);
        // The detail page receives the whole group of the tapped result, v-1 to v-3, and its
        // CurrentIndex points at the tapped article.
        Assert.Equal(new[] { "v-1", "v-2", "v-3" }, vm.Items.Select(a => a.Id));
        Assert.Equal("Writing good records", vm.Items[vm.CurrentIndex].Title);
        Assert.Contains("A walk through a good record.", screen);
    }

    // Job 3
    [Fact]
    public void View_all_and_a_topic_button_open_their_listings()
    {
        OpenSearch();
        Type("referral");
        Tap("View all");
        Assert.IsType<ArticlesLandingPage>(session.CurrentPage);
        // The listing's order is not asserted here, so the titles are sorted before they are
        // compared.
        Assert.Equal(new[] { "A missed referral", "Consent for a dental extraction" }, Titles().OrderBy(t => t));

        // Back returns to the search with its text still typed. The first cross clears that text,
        // which shows the topic buttons again.
        session.Command("back");
        Tap("Button: ✕");
        Tap("Button: Complaints");
        Assert.IsType<TopicsArticlesLandingPage>(session.CurrentPage);
        Assert.Contains("Should I apologise?", Titles());
        Assert.DoesNotContain("Consent in five minutes", Titles());
    }

    // Job 4, and closing the search
    [Fact]
    public void Help_from_search_opens_support_and_the_cross_clears_then_closes()
    {
        OpenSearch();
        Type("records");
        Tap("Get help and support");
        Assert.IsType<SupportMainLandingPage>(session.CurrentPage);

        session.Command("back");
        // The cross clears the text first and stays on the search page, showing the placeholder
        // again. Only a second cross closes the search and returns to Home.
        Tap("Button: ✕");
        Assert.IsType<SearchPage>(session.CurrentPage);
        Assert.Contains("(Search....)", session.Screen());
        Tap("Button: ✕");
        Assert.IsType<HomePage>(session.CurrentPage);
    }

    // Job 5
    [Fact]
    public void Sort_done_reorders_the_listing_that_opened_it()
    {
        StartAtHome();
        OpenListing("ArticlesLandingPage", "News");
        Assert.Equal(new[] { "New guidance on remote consultations", "Subscription rates for the coming year" }, Titles());

        Tap("Button: Sort");
        Assert.Contains("popup SortFilterPage", Popup());
        Assert.Contains("News", session.Screen());
        // Alphabetical puts the titles Z to A here: S comes before N.
        Tap("Alphabetical");
        Tap("Button: Done");
        Assert.IsType<ArticlesLandingPage>(session.CurrentPage);
        Assert.Equal(new[] { "Subscription rates for the coming year", "New guidance on remote consultations" }, Titles());

        // Back goes straight to Home, so the sort popup left no page on the stack above the
        // listing.
        session.Command("back");
        Assert.IsType<HomePage>(session.CurrentPage);
    }

    [Fact]
    public void Sort_done_from_search_reorders_the_listing_on_screen_not_an_earlier_one()
    {
        StartAtHome();
        // The News listing stays on the stack under the search and its View all listing. Done must
        // reorder the listing on top, so the result here is the referral titles sorted Z to A,
        // with C before A.
        OpenListing("ArticlesLandingPage", "News");
        Tap("ImageButton: search.png");
        Type("referral");
        Tap("View all");
        Tap("Button: Sort");
        Tap("Alphabetical");
        Tap("Button: Done");
        Assert.Equal(new[] { "Consent for a dental extraction", "A missed referral" }, Titles());
    }

    // Job 6
    [Fact]
    public void Filter_shows_the_related_articles_and_clearing_it_shows_all()
    {
        StartAtHome();
        OpenListing("ArticlesLandingPage", "Case Study");
        Tap("Button: Filter");
        Tap("Dentistry");
        Tap("Button: Done");
        // Choosing Dentistry keeps only the case study related to it.
        Assert.Equal(new[] { "Consent for a dental extraction" }, Titles());

        Tap("Button: Filter");
        // Reopening the filter shows the saved choice ticked. Dentistry is then turned off and
        // Record keeping turned on, which leaves only the other case study.
        Assert.Contains("✓", session.Screen());
        Tap("Dentistry");
        Tap("Record keeping");
        Tap("Button: Done");
        Assert.Equal(new[] { "A missed referral" }, Titles());

        Tap("Button: Filter");
        Tap("Record keeping");
        Tap("Button: Done");
        // With no filter chosen, both case studies come back.
        Assert.Equal(2, Titles().Count);
    }

    // Job 7
    [Fact]
    public void Favourites_lists_sorts_and_removes_down_to_the_empty_message()
    {
        StartAtHome();
        OpenListing("ArticlesLandingPage", "FAQ");
        Tap("Should I apologise?");
        Tap("Add to favourites");
        session.Command("back");
        Tap("Can I share records with a relative?");
        Tap("Add to favourites");

        OpenListing("EditFavouritesPage");
        // The favourites order is not fixed before sorting, so it is compared sorted.
        Assert.Equal(new[] { "Can I share records with a relative?", "Should I apologise?" }, Titles().OrderBy(t => t));
        Tap("Button: Sort");
        Tap("Most popular");
        Tap("Button: Done");
        Assert.Equal(new[] { "Should I apologise?", "Can I share records with a relative?" }, Titles());

        // Each close icon removes the first card shown. Two taps empty the list, show the empty
        // message, and leave no stored row marked as favourite.
        Tap("ImageButton: close.png");
        Assert.Equal(new[] { "Can I share records with a relative?" }, Titles());
        var screen = Tap("ImageButton: close.png");
        Assert.Empty(Titles());
        Assert.Contains("You have no favourite articles yet.", screen);
        Assert.DoesNotContain(Repo(r => r.GetAllDataAsync<FavArticles>()), f => f.IsFavArt);
    }

    // The popup: the type reaches it, and reopening it keeps the saved choice until Done.
    [Fact]
    public void Reopening_the_popup_keeps_the_saved_choice_until_done_and_another_type_starts_afresh()
    {
        StartAtHome();
        OpenListing("ArticlesLandingPage", "News");
        Tap("Button: Sort");
        Tap("Most popular");
        Tap("Button: Done");

        Tap("Button: Sort");
        var screen = session.Screen();
        // Reopening the popup shows the saved choice ticked.
        Assert.Matches(@"Most popular\s+✓", screen);
        Tap("Most recent");
        // Tapping another option does not change the stored rows until Done: the most-popular row
        // is still the selected one.
        Assert.Contains(Repo(r => r.GetAllDataAsync<SortFilterItem>()), s => s.Key == "sortoptionmostpopular" && s.IsSelected);
        Tap("Button: Done");
        // After Done, the new choice replaces the old one, so exactly one selected key is left.
        Assert.Equal(new[] { "sortoptionmostrecent" }, Repo(r => r.GetListOfData<SortFilterItem>(s => s.IsSelected)).Select(s => s.Key));

        OpenListing("JournalMainLandingPage");
        Tap("Button: Sort");
        // The popup opened for another article type shows no tick, and the stored choice is
        // cleared.
        Assert.Contains("Journals", session.Screen());
        Assert.DoesNotContain("✓", session.Screen());
        Assert.Empty(Repo(r => r.GetListOfData<SortFilterItem>(s => s.IsSelected)));
    }

    /// <summary>The rules ApplySortFilterAsync applies for a listing, on the stored articles.</summary>
    [Fact]
    public void Sort_and_filter_rules_follow_the_saved_type_page_views_and_relations()
    {
        StartAtHome();
        // The FAQs go in as f-2 then f-1: f-1 is newer, f-2 has more page views and the later title.
        List<string> Apply(string type, params string[] chosen) => Repo(async r =>
        {
            // Each call replaces the saved choices with the given keys. It then loads the cards of
            // the type ordered by Id descending, so the FAQs go in as f-2 then f-1, and returns
            // the Ids in the order ApplySortFilterAsync gives.
            await r.TruncateTableAsync<SortFilterItem>();
            foreach (var key in chosen) await r.InsertDataAsync(new SortFilterItem { Key = key, IsSelected = true });
            var cards = (await ArticleList.LoadAsync(r, a => a.ArticleTypeName == type)).OrderByDescending(a => a.Id);
            return (await ArticleList.ApplySortFilterAsync(r, cards, type)).Select(a => a.Id).ToList();
        });
        void SavedFor(string type) => Repo(async r =>
        {
            // Keeps a single row naming the type the saved choices were made for.
            await r.TruncateTableAsync<TempArticleTypename>();
            return await r.InsertDataAsync(new TempArticleTypename { PreviousArticleTypeName = type });
        });

        SavedFor("News");
        // The choices were saved for News, so for the FAQ listing they are ignored and the input
        // order f-2, f-1 comes back unchanged.
        Assert.Equal(new[] { "f-2", "f-1" }, Apply("FAQ", "sortoptionmostrecent", "t-records"));

        SavedFor("FAQ");
        Assert.Equal(new[] { "f-1", "f-2" }, Apply("FAQ", "sortoptionmostrecent"));
        Assert.Equal(new[] { "f-2", "f-1" }, Apply("FAQ", "sortoptionmostpopular"));
        Assert.Equal(new[] { "f-2", "f-1" }, Apply("FAQ", "sortoptionalphabeticaldescending"));
        Assert.Equal(new[] { "f-2" }, Apply("FAQ", "t-complaints", "i-hospital"));          // interests count for Case Study only

        SavedFor("Case Study");
        // In Case Study, interests filter as well. Choices of different kinds combine so that a
        // card must match all of them: dental with complaints matches no card, while no choice
        // keeps both cards.
        Assert.Equal(new[] { "c-2" }, Apply("Case Study", "i-dental"));
        Assert.Equal(new[] { "c-1" }, Apply("Case Study", "i-gp", "t-complaints"));
        Assert.Empty(Apply("Case Study", "i-dental", "t-complaints"));
        Assert.Equal(2, Apply("Case Study").Count);
    }

    /// <summary>A FAQ saved as favourite keeps its own type, so the favourites filter and colours see it as a FAQ.</summary>
    [Fact]
    public void A_faq_favourite_is_stored_with_its_type()
    {
        StartAtHome();
        // The view model is built directly, with an Article that sets only Id and Title. The
        // stored favourite's type therefore comes from the view model, not from the article.
        var vm = session.OnUi(() => new FAQsDetailVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(),
            MauiProgram.CreateMauiApp().Services.GetService<ILogService>()) { Article = new Article { Id = "f-2", Title = "Should I apologise?" } });
        session.Settle();
        // ButtonCommand is the favourite toggle. The session then settles so the asynchronous
        // write completes before the table is read.
        session.OnUi(() => { vm.ButtonCommand.Execute(null); return 0; });
        session.Settle();
        Assert.Equal("FAQ", Repo(r => r.GetSingleDataAsync<FavArticles>("f-2")).ArticleTypeName);
    }
}
