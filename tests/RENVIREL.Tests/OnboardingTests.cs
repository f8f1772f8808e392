// Issue 4 (onboarding, sign in and sign out): each job run in the phone host from the splash page,
// against the replacement backend, as a new member goes through it; then the rules those jobs rest on.
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using Xunit;

namespace RENVIREL.Tests;

/// <summary>
/// xUnit builds a new instance for every test, so each test gets its own dataDir and HostSession,
/// and InitializeAsync and DisposeAsync run around each test body.
/// </summary>
public class OnboardingTests : IAsyncLifetime
{
    /// <summary>
    /// A fresh GUID folder for each instance keeps one test's database file and MediaFiles away
    /// from another; the "N" format gives 32 hex digits with no hyphens.
    /// </summary>
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Null until Start runs; each later Start replaces it with a new session over the same
    /// dataDir.
    /// </summary>
    HostSession app;

    /// <summary>
    /// Every test waits for BackendFixture.EnsureStartedAsync before its body runs; no app is
    /// started here.
    /// </summary>
    public Task InitializeAsync() => BackendFixture.EnsureStartedAsync();

    public Task DisposeAsync()
    {
        // Popups still open are closed on the UI thread first. ToList takes a copy, so closing
        // them does not change the sequence being walked; the 0 is only a result for OnUi.
        app?.OnUi(() => { foreach (var p in Popup.OpenPopups.ToList()) p.Close(null); return 0; });
        // Settle lets the closing finish before the connections are dropped.
        app?.Settle();
        // Pooled SQLite connections are closed so the database file in dataDir is no longer held
        // open when the folder is deleted.
        SQLiteAsyncConnection.ResetPool();
        // Only IOException is swallowed: a folder that can't be removed is left in the temp path
        // rather than failing the test.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>Starts the app as the phone does; the store's "Update Available" alert is put off.</summary>
    string Start()
    {
        // Each call starts a new session on the same dataDir, so what earlier starts stored there
        // is found again.
        app = HostSession.Start(dataDir);
        // Only the first alert is checked; any other alert is left standing.
        if (app.Alerts.FirstOrDefault()?.Title == "Update Available") app.Command("answer cancel");
        return app.Screen();
    }

    /// <summary>
    /// Always the first line holding the text, because OnScreen.Tap is called with occurrence 0.
    /// </summary>
    string Tap(string text) => OnScreen.Tap(app, text);

    /// <summary>Types into the n-th entry on the screen (1 = first).</summary>
    string Type(int entry, string text)
    {
        // Entry numbers are taken in screen order from lines such as "[12] Entry:", with any word
        // allowed before Entry. Entry 1 uses numbers[0], and an entry past the end throws.
        var numbers = Regex.Matches(app.Screen(), @"\[(\d+)\] \w*Entry:").Select(m => m.Groups[1].Value).ToList();
        return app.Command($"type {numbers[entry - 1]} {text}");
    }

    /// <summary>
    /// The first line starting with "== " gives the word after it; with no such line the result is
    /// the empty string.
    /// </summary>
    static string Page(string screen) => Regex.Match(screen, @"^== (\w+)", RegexOptions.Multiline).Groups[1].Value;

    /// <summary>
    /// Each call builds a new MauiApp and resolves T from its container, not from the running
    /// session; the checks that use it rely on it reading the same stored data.
    /// </summary>
    T Service<T>() => MauiProgram.CreateMauiApp().Services.GetRequiredService<T>();

    /// <summary>
    /// Blocks on SecureStorage; the tests expect null for a key that was never set or was removed.
    /// </summary>
    static string Secure(string key) => SecureStorage.Default.GetAsync(key).GetAwaiter().GetResult();

    /// <summary>A first start, then the member signs in from the landing page.</summary>
    string SignIn()
    {
        Start();
        return SignInFromTheLandingPage();
    }

    string SignInFromTheLandingPage()
    {
        // Goes from the landing page through country, Continue, user name and password, then the
        // sign-in button; the "Button: " prefix keeps the tap off other lines holding the same
        // words.
        Tap("Member sign in");
        Tap("United Kingdom");
        Tap("Continue");
        Type(1, "jsmith");
        Type(2, "Renvirel#2024");
        return Tap("Button: Sign in");
    }

    void SkipPastTheHints()
    {
        // The order is fixed: Skip leaves the slides and opens GetStartedPopup, Show me moves to
        // ResourceHint, each Next moves to the next hint, and Got it closes the last one, leaving
        // HomePage.
        Tap("Skip");
        Tap("Button: Show me");
        Tap("Button: Next");
        Tap("Button: Next");
        Tap("Got it");
    }

    [Fact]
    public void Landing_page_leads_to_join_member_login_privacy_and_terms()
    {
        var landing = Start();
        Assert.Equal("LandingPage", Page(landing));
        Assert.Contains("Welcome to RENVIREL", landing);

        var join = Tap("Join RENVIREL");
        Assert.Equal("ShowWebsitePage", Page(join));
        Assert.Contains("WebView: https://www.members-portal.example/join", join);
        // Back on the website page returns to the landing page it was opened from.
        Assert.Equal("LandingPage", Page(Tap("Back")));
        Assert.Equal("MemberCountryPage", Page(Tap("Member sign in")));   // privacy and terms: see below
    }

    [Fact]
    public void A_failed_content_check_is_tried_again_instead_of_leaving_the_splash_page_stuck()
    {
        // The folder and the database file are made before the first Start, so the app finds the
        // blocking view when it sets up its content.
        Directory.CreateDirectory(dataDir);
        using (var db = new SQLiteConnection(Path.Combine(dataDir, "RENVIREL.db3")))
            db.Execute("CREATE VIEW Regions AS SELECT 1 AS x");          // the content's Regions table can't be made
        // While the check keeps failing, the app stays on the splash page.
        Assert.Equal("SplashPage", Page(Start()));

        // Dropping the view lets the next try succeed.
        using (var db = new SQLiteConnection(Path.Combine(dataDir, "RENVIREL.db3")))
            db.Execute("DROP VIEW Regions");
        // Real time is given for the splash page to try again; Screen is then read without Settle.
        Thread.Sleep(6000);
        Assert.Equal("LandingPage", Page(app.Screen()));
    }

    [Fact]
    public void Choosing_a_country_stores_it_and_only_then_enables_continue()
    {
        Start();
        var countries = Tap("Member sign in");
        Assert.Contains("Button: Continue (disabled)", countries);

        var chosen = Tap("Ireland");
        Assert.DoesNotContain("(disabled)", chosen);
        // The choice is written to SecureStorage at once, as both the region code and the country
        // name.
        Assert.Equal("ie", Secure("RegionId"));
        Assert.Equal("Ireland", Secure("CountryName"));

        Assert.Contains("Button: Continue (disabled)", Tap("Ireland"));   // tapped again: deselected
        // Choosing another country overwrites the stored code.
        Tap("Hong Kong");
        Assert.Equal("hk", Secure("RegionId"));
        Assert.Equal("MemberLoginPage", Page(Tap("Continue")));
    }

    [Fact]
    public async Task Login_stores_the_session_starts_the_downloads_and_opens_getting_started()
    {
        Start();
        Tap("Member sign in");
        Tap("United Kingdom");
        Tap("Continue");
        Tap("Forgotten your details?");
        // The link goes to the device launcher, which DeviceServices records as "launcher: "
        // followed by the address; Last is the newest record.
        Assert.Equal("launcher: https://www.members-portal.example/forgotten-details", DeviceServices.Opened.Last());
        Assert.Equal("PrivacyPolicyPage", Page(Tap("Privacy policy")));
        // Back from the privacy page returns to the login page, and Back again reaches the country
        // page, where the earlier choice still enables Continue.
        Tap("Back");
        Assert.Equal("MemberCountryPage", Page(Tap("Back")));
        Tap("Continue");
        Assert.Contains("Button: Sign in (disabled)", Type(1, "jsmith"));       // password still empty

        // A wrong password opens LoginPopup over the login page and stores neither the login flag
        // nor a session GUID. An empty string from Preferences means the flag is absent or blank.
        Type(2, "wrong");
        var refused = Tap("Button: Sign in");
        Assert.Contains("== popup LoginPopup == (over MemberLoginPage)", refused);
        Assert.Contains("The user name or password is not correct.", refused);
        Assert.Equal("", Preferences.Get("loginflag", ""));
        Assert.Null(Secure("LoginSessionGuid"));
        Assert.Equal("MemberLoginPage", Page(Tap("Button: OK")));

        // The user name typed earlier is still in the first entry, so only the password is typed
        // again.
        Type(2, "Renvirel#2024");
        var next = Tap("Button: Sign in");
        Assert.Equal("GetStartedPage", Page(next));

        // Exactly one LoginRoot row must be stored, and its SessionGuid must match SecureStorage.
        // The non-empty tables and the MediaFiles folder show that the downloads ran.
        var repo = Service<ICommonRepo>();
        var session = Assert.Single(await repo.GetAllDataAsync<LoginRoot>());
        Assert.Equal("Jane", session.Firstname);
        Assert.Equal(session.SessionGuid, Secure("LoginSessionGuid"));
        Assert.Equal("jsmith", Preferences.Get("loginflag", ""));
        Assert.True(Preferences.Get("IsLoggedIn", false));
        Assert.NotEmpty(await repo.GetAllDataAsync<Articles>());
        Assert.NotEmpty(await repo.GetAllDataAsync<Popular>());
        Assert.NotEmpty(await repo.GetAllDataAsync<ProductList>());
        Assert.NotEmpty(await repo.GetAllDataAsync<Documents>());
        Assert.True(Directory.EnumerateFiles(Path.Combine(dataDir, "MediaFiles")).Any());
    }

    [Fact]
    public void Getting_started_shows_the_slides_then_home_and_each_first_run_hint()
    {
        var slides = SignIn();
        Assert.Contains("Advice when you need it", slides);
        // The carousel's number is read from its "[n] Carousel" line, and the carousel is swiped
        // once to the next slide.
        Assert.Contains("Your membership in your pocket", app.Command($"swipe {Regex.Match(slides, @"\[(\d+)\] Carousel").Groups[1].Value} next"));

        var welcome = Tap("Skip");
        Assert.Contains("== popup GetStartedPopup == (over HomePage)", welcome);
        Assert.Contains("== popup ResourceHint", Tap("Button: Show me"));
        Assert.Contains("== popup HelpandSupportHint", Tap("Button: Next"));
        Assert.Contains("== popup HomeHint", Tap("Button: Next"));
        var home = Tap("Got it");
        Assert.Equal("HomePage", Page(home));
        Assert.DoesNotContain("== popup", home);
        // All four flags must be set once the hints are done; the keys are read exactly as
        // written, including the doubled Hint in the last one.
        Assert.All(new[] { "IsPopupShown", "IsResourceHintShown", "IsHelpandSupportHintShown", "IsHomeHintHintShown" },
            flag => Assert.True(Preferences.Get(flag, false), flag));
    }

    [Fact]
    public void Each_first_run_hint_shows_only_once()
    {
        SignIn();
        SkipPastTheHints();

        // GetStartedPage is opened again by route; with the flags set, Skip goes straight to
        // HomePage and no popup appears.
        app.OnUi(() => Shell.Current.GoToAsync("GetStartedPage"));
        var again = Tap("Skip");
        Assert.Equal("HomePage", Page(again));
        Assert.DoesNotContain("== popup", again);
    }

    [Fact]
    public void A_returning_member_sent_to_login_by_the_splash_page_has_no_back()
    {
        Start();                                         // the first start stores the content
        // A stored login flag marks a returning member, so on the next start the splash page sends
        // the member to the login page.
        Preferences.Set("loginflag", "jsmith");
        var login = Start();
        Assert.Equal("MemberLoginPage", Page(login));
        Assert.Contains("Forgotten your details?", login);
        // No line of the login screen may hold the word Back at all.
        Assert.DoesNotContain("Back", login);
        Type(1, "jsmith");
        Type(2, "Renvirel#2024");
        Assert.Equal("GetStartedPage", Page(Tap("Button: Sign in")));
    }

    [Fact]
    public void Terms_and_privacy_show_the_content_and_open_links_outside_the_app()
    {
        Start();
        foreach (var (link, page, text) in new[] { ("Terms and conditions", "TermsAndConditionsPage", "general guidance for members"),
                                                   ("Privacy policy", "PrivacyPolicyPage", "favourites on this device") })
        {
            var screen = Tap(link);
            Assert.Equal(page, Page(screen));
            Assert.Contains(text, screen);

            // An outside address is raised as a NewPage navigation on the page's single WebView;
            // Single throws if the page has none or several.
            var args = app.OnUi(() =>
            {
                var web = ((ContentPage)app.CurrentPage).GetVisualTreeDescendants().OfType<WebView>().Single();
                var a = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, "https://www.renvirel.example/membership");
                ((IWebViewController)web).SendNavigating(a);
                return a;
            });
            // Settle lets any work started by the Navigating event finish before Cancel and Opened
            // are read.
            app.Settle();
            // Cancel set to true keeps the WebView on its content, and the address goes to the
            // launcher instead.
            Assert.True(args.Cancel);
            Assert.Equal("launcher: https://www.renvirel.example/membership", DeviceServices.Opened.Last());
            Assert.Equal("LandingPage", Page(Tap("Back")));
        }
    }

    [Fact]
    public void Terms_show_their_entities_as_text_and_privacy_shows_with_no_terms_stored()
    {
        Start();
        var repo = Service<ICommonRepo>();
        // The stored terms row is read and its Body is given an HTML entity; the page must show it
        // decoded to "&".
        var terms = repo.GetSingleDataAsync<Content>("termsandconditions").GetAwaiter().GetResult();
        terms.Body = "<p>Fees &amp; subscriptions</p>";
        repo.UpdateDataAsync(terms).GetAwaiter().GetResult();
        Assert.Contains("Fees & subscriptions", Tap("Terms and conditions"));

        Tap("Back");
        // With the terms row deleted, the privacy page still opens and shows its text.
        repo.DeleteDataAsync(terms).GetAwaiter().GetResult();
        Assert.Contains("favourites on this device", Tap("Privacy policy"));
    }

    [Fact]
    public void Web_pages_show_their_address_and_their_back_returns()
    {
        Start();                                          // ShowWebsitePage: see the landing page's test
        Tap("Member sign in");
        Tap("United Kingdom");
        Tap("Continue");
        var register = Tap("Not yet registered?");
        Assert.Equal("NotYetRegisterWebPage", Page(register));
        Assert.Contains("WebView: https://www.members-portal.example/register", register);
        Assert.Equal("MemberLoginPage", Page(Tap("Back")));

        // Opened by route on top of the login page, so Back returns there.
        app.OnUi(() => Shell.Current.GoToAsync("TheRenvirelWebsitePage"));
        var portal = app.Screen();
        Assert.Contains("WebView: https://www.members-portal.example", portal);
        Assert.Equal("MemberLoginPage", Page(Tap("Back")));
    }

    [Fact]
    public async Task Sign_out_ends_the_session_a_new_sign_in_goes_back_and_the_next_start_opens_the_landing_page()
    {
        SignIn();
        SkipPastTheHints();
        app.OnUi(() => Shell.Current.GoToAsync("SettingsPage"));
        Assert.Equal("LandingPage", Page(Tap("Sign out")));

        // The LoginRoot row, the session GUID and the login flag must all be removed, IsLoggedIn
        // must be false, and a logout flag must be stored.
        Assert.Empty(await Service<ICommonRepo>().GetAllDataAsync<LoginRoot>());
        Assert.Null(Secure("LoginSessionGuid"));
        Assert.Equal("", Preferences.Get("loginflag", ""));
        Assert.False(Preferences.Get("IsLoggedIn", false));
        Assert.NotNull(Secure("logoutflag"));

        var before = Page(SignInFromTheLandingPage());                   // a new sign-in, then Back from Settings
        app.OnUi(() => Shell.Current.GoToAsync("SettingsPage"));
        // Errors are cleared here so only those raised by this Back are checked.
        HostSession.Loop.Errors.Clear();
        Assert.Equal(before, Page(Tap("Back")));
        Assert.Empty(HostSession.Loop.Errors);

        app.OnUi(() => Shell.Current.GoToAsync("SettingsPage"));
        Tap("Sign out");
        // After a second sign-out, a new start opens the landing page even though the content is
        // still stored.
        Assert.Equal("LandingPage", Page(Start()));
    }
}
