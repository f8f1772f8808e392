// The start jobs (issue 3), each booting the app the way the phone-host stand-in does, against the
// replacement backend.
using Microsoft.Maui.Storage;
using PhoneHost;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using RENVIREL.Views;
using Xunit;

namespace RENVIREL.Tests;

/// <summary>
/// Unlike the other test classes, nothing is shared here. Each test boots from an empty dataDir, or
/// prepares that dataDir itself first.
/// </summary>
public class StartupTests : IAsyncLifetime
{
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));

    public Task InitializeAsync() => BackendFixture.EnsureStartedAsync();

    public Task DisposeAsync()
    {
        SQLite.SQLiteAsyncConnection.ResetPool();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Resolves the service from a newly built app. It throws if the service is missing, so a
    /// failed resolve does not surface later as a null.
    /// </summary>
    static T Service<T>() => MauiProgram.CreateMauiApp().Services.GetService(typeof(T)) is T t ? t : throw new InvalidOperationException();

    [Fact]
    public void Start_shows_the_update_alert_when_the_store_has_a_newer_version()
    {
        // A plain first start is enough to raise the update alert.
        var session = HostSession.Start(dataDir);
        Assert.Contains(session.Alerts, a => a.Title == "Update Available");
    }

    [Fact]
    public void First_start_stores_the_content_and_opens_the_landing_page()
    {
        var session = HostSession.Start(dataDir);
        Assert.IsType<LandingPage>(session.CurrentPage);
        // The terms row is stored during the first start, so it can be read straight from the
        // repository.
        var terms = session.OnUi(() => Service<ICommonRepo>().GetSingleDataAsync<Content>("termsandconditions")).GetAwaiter().GetResult();
        Assert.False(string.IsNullOrEmpty(terms?.Body));
    }

    [Fact]
    public void Offline_start_shows_the_notice_and_refresh_goes_on_once_online()
    {
        var session = HostSession.Start(dataDir, offline: true);
        Assert.Contains(session.Alerts, a => a.Title == "No Network Connection");
        // Accepting the offline notice leaves the page with its Refresh button.
        session.Command("answer accept");
        Assert.Contains("Refresh", session.Screen());

        session.Command("online");
        // Takes the bracketed index from the Refresh line. For example, "[7] Button: Refresh"
        // gives "tap 7".
        var refresh = session.Screen().Split('\n').First(l => l.Contains("Button: Refresh"));
        session.Command("tap " + refresh.Trim().Split(']')[0].TrimStart('['));
        Assert.IsType<LandingPage>(session.CurrentPage);
    }

    [Fact]
    public void Start_with_a_stored_session_downloads_articles_and_opens_home()
    {
        // The sign-in leaves its session in dataDir, so this second start goes to Home and
        // downloads the member content.
        SignIn.OnTheLoginPage(dataDir);

        var session = HostSession.Start(dataDir);
        Assert.IsType<HomePage>(session.CurrentPage);
        var repo = Service<ICommonRepo>();
        Assert.NotEmpty(session.OnUi(() => repo.GetAllDataAsync<Articles>()).GetAwaiter().GetResult());
        Assert.NotEmpty(session.OnUi(() => repo.GetAllDataAsync<Popular>()).GetAwaiter().GetResult());
        Assert.NotEmpty(session.OnUi(() => repo.GetAllDataAsync<ProductList>()).GetAwaiter().GetResult());
    }

    [Fact]
    public void Start_with_a_login_flag_but_no_session_opens_the_login_page()
    {
        // Only the login flag and the region are stored, with no session. The start opens the
        // login page but still downloads the articles.
        DeviceServices.Install(dataDir);
        Preferences.Set("loginflag", "jsmith");
        SecureStorage.SetAsync("RegionId", "uk").Wait();

        var session = HostSession.Start(dataDir);
        Assert.IsType<MemberLoginPage>(session.CurrentPage);
        var repo = Service<ICommonRepo>();
        Assert.NotEmpty(session.OnUi(() => repo.GetAllDataAsync<Articles>()).GetAwaiter().GetResult());
    }
}
