// The menu, settings and hints jobs (issue 8), each run in the phone-host stand-in as a signed-in
// member would, against the replacement backend; then the rules those jobs rest on.
using System.Reflection;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using RENVIREL.Views.HintPages;
using RENVIREL.Views.Settings;
using Xunit;

namespace RENVIREL.Tests;

/// <summary>
/// Each test starts as a member who signed in earlier: the login state is written into a fresh
/// directory, the phone-host session starts, any alerts are answered with cancel, and HomePage must
/// be showing. Tests drive the app by tapping visible text through OnScreen.Tap, which returns the
/// screen text afterwards, and by host commands such as "back"; state is read on the UI thread
/// through OnUi. Popup.OpenPopups is static, so DisposeAsync closes every popup still open before
/// it resets the connection pool and deletes the directory, keeping one test's popups from showing
/// up in the next.
/// </summary>
public class MenuSettingsTests : IAsyncLifetime
{
    /// <summary>
    /// A GUID per test instance keeps each test's database and preferences apart.
    /// </summary>
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    HostSession app;

    /// <summary>A member who signed in earlier: the app starts on HomePage; the update alert is dismissed.</summary>
    public async Task InitializeAsync()
    {
        await BackendFixture.EnsureStartedAsync();
        await SignIn.KeptByTheLoginPageAsync(dataDir);
        app = HostSession.Start(dataDir);
        while (app.Alerts.Count > 0) app.Command("answer cancel");
        Assert.IsType<HomePage>(app.CurrentPage);
    }

    public Task DisposeAsync()
    {
        // The open popups are copied with ToList before closing, and each one is closed on the UI
        // thread.
        foreach (var popup in Popup.OpenPopups.ToList()) app.OnUi(() => { popup.Close(); return 0; });
        SQLite.SQLiteAsyncConnection.ResetPool();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>
    /// GetService returns null for an unregistered type, so this cast yields null rather than
    /// throwing.
    /// </summary>
    static T Get<T>(IServiceProvider services) => (T)services.GetService(typeof(T));
    ICommonRepo Repo => Get<ICommonRepo>(app.MauiApp.Services);
    /// <summary>
    /// Blocks the test thread until the task started on the UI thread has finished, then returns
    /// its result.
    /// </summary>
    T Ui<T>(Func<Task<T>> f) => app.OnUi(f).GetAwaiter().GetResult();

    string Tap(string text) => OnScreen.Tap(app, text);

    string OpenMenu()
    {
        var screen = Tap("ImageButton: menu.png");
        Assert.StartsWith("== menu ==", screen);
        return screen;
    }

    /// <summary>Opens the menu's resource folder (its chevron opens and closes it) and taps the type.</summary>
    void OpenResource(string type)
    {
        // The chevron toggles the folder, so it is tapped only when the type is not already on the
        // menu screen; tapping it while open would close the folder.
        if (!OpenMenu().Contains(type)) Tap("] >");
        Tap(type);
    }

    [Fact]
    public void Menu_opens_from_the_header_and_goes_to_settings_favourites_and_home()
    {
        var menu = OpenMenu();
        foreach (var text in new[] { "Settings", "Favourites", "Home", "Resources", "View all topics", "Membership", "Help and support", "Follow us" })
            Assert.Contains(text, menu);

        Tap("Settings");
        Assert.IsType<SettingsPage>(app.CurrentPage);
        app.Command("back");
        OpenMenu();
        Tap("Favourites");
        Assert.IsType<EditFavouritesPage>(app.CurrentPage);
        app.Command("back");
        OpenMenu();
        Tap("Home");
        Assert.IsType<HomePage>(app.CurrentPage);
        // Going Home also closes the flyout.
        Assert.False(app.OnUi(() => Shell.Current.FlyoutIsPresented));
    }

    [Fact]
    public void The_menu_view_model_holds_the_running_apps_services()
    {
        var vm = app.OnUi(() => Assert.IsType<MainNavMenuVM>(((View)Shell.Current.FlyoutContent).BindingContext));
        // Reads the private _contentRepo field by reflection; Assert.Same passes only if the view
        // model holds the very repository instance the app's container returns.
        Assert.Same(Repo, typeof(MainNavMenuVM).GetField("_contentRepo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm));
    }

    [Fact]
    public void A_resource_type_opens_its_list_with_its_hint_the_first_time_only()
    {
        OpenResource("News");
        Assert.Equal("News", Assert.IsType<ArticlesLandingPage>(app.CurrentPage).ArticleTypeName);
        var hint = app.Screen();
        // The hint popup shows only on the first visit to a resource type; after "Got it" a second
        // visit opens the list with no popup, while Journals still shows its own hint the first
        // time.
        Assert.StartsWith("== popup NewsHint ==", hint);
        Assert.Contains("Sort and filter the news here.", hint);
        Tap("Got it");
        Assert.Empty(Popup.OpenPopups);

        app.Command("back");
        OpenResource("News");
        Assert.IsType<ArticlesLandingPage>(app.CurrentPage);
        Assert.Empty(Popup.OpenPopups);

        app.Command("back");
        OpenResource("Journals");
        Assert.IsType<JournalMainLandingPage>(app.CurrentPage);
        Assert.IsType<JournalHint>(Assert.Single(Popup.OpenPopups));
    }

    [Fact]
    public void The_topics_toggle_and_a_topic_opens_its_articles()
    {
        // Topics stay hidden on the menu until "View all topics" is tapped.
        Assert.DoesNotContain("Record keeping", OpenMenu());
        Assert.Contains("Record keeping", Tap("View all topics"));
        Tap("Record keeping");
        var page = Assert.IsType<TopicsArticlesLandingPage>(app.CurrentPage);
        Assert.Equal("Record keeping", page.TopicsItems);
    }

    [Fact]
    public void Membership_and_help_items_open_their_pages()
    {
        foreach (var (item, page) in new[] { ("Membership card", typeof(MembershipCardPage)), ("Get help and support", typeof(SupportMainLandingPage)),
            ("Privacy policy", typeof(PrivacyPolicyPage)), ("Proof of membership", typeof(ProofOfMembershipPage)) })
        {
            OpenMenu();
            Tap(item);
            Assert.IsType(page, app.CurrentPage);
            // Going back before each OpenMenu makes every item start from the same screen.
            app.Command("back");
        }
    }

    [Fact]
    public void Social_links_open_their_addresses_from_the_content()
    {
        OpenMenu();
        Tap("twitter.png");
        Tap("youtube.png");
        Tap("facebook.png");
        // Opened records each address the app asked the device to open, in order; the regex takes
        // the https part of each entry.
        Assert.Equal(new[] { "https://social.example/renvirel", "https://video.example/renvirel", "https://friends.example/renvirel" },
            DeviceServices.Opened.Select(o => Regex.Match(o, @"https://\S+").Value));
    }

    [Fact]
    public void Settings_lists_lead_to_their_pages_and_back()
    {
        OpenMenu();
        Tap("Settings");
        foreach (var (item, page) in new[] { ("Manage your membership", typeof(ProfileMemberPage)), ("Manage interests", typeof(ManageInterestsPage)),
            ("Manage topics", typeof(ManageTopicsPage)), ("About", typeof(AboutPage)), ("Give feedback", typeof(GiveFeedbackPage)) })
        {
            Tap(item);
            Assert.IsType(page, app.CurrentPage);
            // The page's own Back button, not the host's back command.
            Tap("Back");
            Assert.IsType<SettingsPage>(app.CurrentPage);
        }
        Tap("Back");
        Assert.IsType<HomePage>(app.CurrentPage);
    }

    [Fact]
    public void About_shows_copyright_and_version_and_opens_the_terms()
    {
        OpenMenu();
        Tap("Settings");
        var about = Tap("About");
        Assert.Contains("Copyright RENVIREL", about);
        Assert.Contains(AppInfo.Current.VersionString, about);
        Tap("Terms and conditions");
        Assert.IsType<TermsAndConditionsPage>(app.CurrentPage);
    }

    [Fact]
    public void Give_feedback_shows_the_feedback_address_from_the_content()
    {
        OpenMenu();
        Tap("Settings");
        Assert.Contains("WebView: https://www.members-portal.example/feedback", Tap("Give feedback"));
    }

    [Fact]
    public void Profile_shows_the_member_and_its_links_open_the_account_page()
    {
        OpenMenu();
        Tap("Settings");
        var profile = Tap("Manage your membership");
        foreach (var text in new[] { "Jane Smith", "100234", "Role", "Doctor" })
            Assert.Contains(text, profile);
        Tap("Change your details");
        Tap("Log in to your account");
        // Both links open the account address, one each.
        Assert.Equal(2, DeviceServices.Opened.Count(o => o.Contains("https://www.members-portal.example/account")));
    }

    [Fact]
    public void Manage_interests_done_stores_the_choices_and_the_my_news_feed_follows_them()
    {
        OpenMenu();
        Tap("Settings");
        Tap("Manage interests");
        // Tapping an interest marks it with a check mark; Done stores it as a single NewsInterests
        // row.
        Assert.Contains("\u2713", Tap("General practice"));
        Tap("Done");
        Assert.IsType<SettingsPage>(app.CurrentPage);
        var chosen = Assert.Single(Ui(() => Repo.GetAllDataAsync<NewsInterests>()));
        Assert.Equal("General practice", chosen.Title);

        var feed = app.OnUi(() => Get<NewsArticleVM>(app.MauiApp.Services));
        // Settle lets pending UI work finish, so the feed has time to load articles for the stored
        // interest.
        app.Settle();
        Assert.NotEmpty(feed.ArticleAuthorListData);
        // Opened again, the page shows the stored choice.
        Assert.Matches("General practice\\s+\u2713", Tap("Manage interests"));
    }

    [Fact]
    public void Manage_topics_back_leaves_the_stored_choices_as_they_were()
    {
        OpenMenu();
        Tap("Settings");
        Tap("Manage topics");
        Tap("Consent");
        Tap("Back");
        // Back without Done stores nothing, so the topic tapped is not kept.
        Assert.Empty(Ui(() => Repo.GetAllDataAsync<NewsTopicsItems>()));
    }

    [Fact]
    public void A_landing_hint_already_closed_with_its_button_is_not_shown_from_the_menu()
    {
        var hint = app.OnUi(() => new CaseStudyHint());
        app.OnUi(() => { Application.Current.MainPage.ShowPopup(hint); return 0; });
        Tap("Got it");
        // The key is "PopupShownCase studies", the prefix followed directly by the type name;
        // closing the hint with its button sets it, and opening that resource afterwards shows no
        // popup.
        Assert.True(Preferences.Get("PopupShownCase studies", false));

        OpenResource("Case studies");
        Assert.IsType<ArticlesLandingPage>(app.CurrentPage);
        Assert.Empty(Popup.OpenPopups);
    }

    [Fact]
    public void The_header_shows_the_menu_button_only_where_the_page_has_the_flyout()
    {
        OpenMenu();
        Tap("Get help and support");                   // a top-level page without the flyout
        var screen = app.Screen();
        Assert.DoesNotContain("menu.png", screen);
        Assert.Contains("search.png", screen);
        Tap("search.png");
        // Search still works from the header on a page without the flyout.
        Assert.IsType<SearchPage>(app.CurrentPage);
    }

    [Fact]
    public void A_pushed_page_header_goes_back()
    {
        Tap("New guidance on remote consultations");
        Assert.IsType<ArticleDetailPage>(app.CurrentPage);
        // The "<" header button pops the article and returns to HomePage.
        Tap("Button: <");
        Assert.IsType<HomePage>(app.CurrentPage);
    }
}
