// The issue-2 jobs of the data layer, each run through ApiService and the data services as SplashVM
// calls them, against the replacement backend, then the storage rules those jobs rest on.
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using Xunit;

namespace RENVIREL.Tests;

public class DataLayerTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so every test gets its own GUID-named
    /// directory and never sees another test's database, preferences or media files.
    /// </summary>
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Null until InitializeAsync builds the app, so no test body may resolve services before that.
    /// </summary>
    IServiceProvider services;

    /// <summary>
    /// GetRequiredService throws for a type that is not registered, so a missing registration fails
    /// the test at the lookup rather than later with a null.
    /// </summary>
    T Get<T>() => services.GetRequiredService<T>();
    /// <summary>
    /// Api and Repo are resolved again on every use rather than cached, so they always come from
    /// the container of the current test's app.
    /// </summary>
    IApiService Api => Get<IApiService>();
    ICommonRepo Repo => Get<ICommonRepo>();

    public async Task InitializeAsync()
    {
        await BackendFixture.EnsureStartedAsync();
        PhoneHost.DeviceServices.Install(dataDir);
        services = MauiProgram.CreateMauiApp().Services;
        // SplashVM creates the app's own tables before anything else.
        await Get<ICustomDataService>().InitializeDatabaseAsync();
    }

    public Task DisposeAsync()
    {
        // Closes the pooled async connections first; an open handle on the database file could
        // otherwise stop the directory delete.
        SQLiteAsyncConnection.ResetPool();
        // An IOException from the delete is swallowed, so a leftover temporary folder never fails
        // the test.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>Signs in and keeps what the sign-in page keeps: the user name as loginflag, the session GUID.</summary>
    async Task<LoginRoot> SignInAsync(string userName, string password)
    {
        // The result is not checked here; a refused login still returns a LoginRoot, with an empty
        // SessionGuid.
        var login = await Api.LoginApiAsync(userName, password);
        Preferences.Set("loginflag", userName);
        await SecureStorage.SetAsync("LoginSessionGuid", login.SessionGuid);
        return login;
    }

    [Fact]
    public async Task First_run_content_is_downloaded_and_stored()
    {
        var content = await Api.ContentApisAsync();
        Assert.True(await Get<IContentDataService>().DatabaseValidation(content));

        Assert.Equal("Back", (await Repo.GetSingleDataAsync<Dictionaries>("back")).Value);
        Assert.Equal("Privacy policy", (await Repo.GetSingleDataAsync<Content>("privacypolicy")).Title);
        Assert.Equal("0800 000 0101", (await Repo.GetSingleDataAsync<ContactActions>("medicolegalteamphoneuk")).Detail);
        Assert.Equal(3, (await Repo.GetAllDataAsync<HintItems>()).Count(h => h.HintSectionKey == "homepagehints"));
        Assert.Contains(await Repo.GetAllDataAsync<MenuItems>(), m => m.Value == "Membership card" && m.MenuSectionKey == "membership");
        // Equal counts show every fetched region was stored once, with no duplicates and none
        // dropped.
        Assert.Equal(content.Regions.Count, (await Repo.GetAllDataAsync<Regions>()).Count);
    }

    [Fact]
    public async Task A_content_table_added_since_the_first_run_is_filled_without_storing_the_others_again()
    {
        var content = await Api.ContentApisAsync();
        await Get<IContentDataService>().DatabaseValidation(content);
        // A separate synchronous connection to the same file path the app uses; it is disposed
        // straight after the DROP, before the services run again.
        using (var db = new SQLiteConnection(Get<ISQLiteDb>().GetDatabasePath()))
            db.Execute("DROP TABLE Topics");                                  // as an older version left it

        // The second validation has to notice the missing table and fill it again; the
        // Dictionaries count still matching the fetched count shows that table was not written a
        // second time.
        Assert.True(await Get<IContentDataService>().DatabaseValidation(content));
        Assert.Equal(content.Topics.Count, (await Repo.GetAllDataAsync<Topics>()).Count);
        Assert.Equal(content.Dictionaries.Count, (await Repo.GetAllDataAsync<Dictionaries>()).Count);
    }

    [Fact]
    public async Task Articles_and_popular_for_the_stored_region_are_downloaded_and_stored()
    {
        // RegionId in SecureStorage picks the region, so every stored article should be one
        // related to "hk".
        await SecureStorage.SetAsync("RegionId", "hk");
        Assert.True(await Get<IArticleDataService>().DatabaseValidation(await Api.ArticleApisAsync()));
        await Get<IPopularDataService>().DatabaseValidation(await Api.PopularApisAsync());

        var articles = await Repo.GetAllDataAsync<Articles>();
        var inRegion = (await Repo.GetAllDataAsync<RegionsArticleRelations>()).Where(r => r.ObjectId == "hk").Select(r => r.ArticleId);
        // Both sides are sorted, so the check does not depend on the order rows come back from the
        // table.
        Assert.Equal(articles.Select(a => a.Id).Order(), inRegion.Order());
        Assert.DoesNotContain(articles, a => a.Id == "g-1"); // a guide for the UK and Ireland only
        var popular = await Repo.GetAllDataAsync<Popular>();
        // One popular row for each stored article; "f-1" has the most page views.
        Assert.Equal(articles.Count, popular.Count);
        Assert.Equal("f-1", popular.OrderByDescending(p => p.PageViews).First().Id);

        // Video lengths are looked up in the background from the video page the settings name.
        string length = null;
        // Polls up to 50 times at 100 ms apart (about five seconds), because the length is filled
        // in after DatabaseValidation has already returned; the loop stops as soon as a non-empty
        // value appears.
        for (var i = 0; i < 50 && string.IsNullOrEmpty(length); i++, await Task.Delay(100))
            length = (await Repo.GetSingleDataAsync<Articles>("v-1")).YouTubeVideoLength;
        Assert.Equal("00:05:12", length);
    }

    [Fact]
    public async Task A_video_length_that_cannot_be_looked_up_is_not_stored()
    {
        await SecureStorage.SetAsync("RegionId", "hk");
        var articles = await Api.ArticleApisAsync();
        // Going offline after the articles are fetched but before validation makes the background
        // length lookups fail, while the article rows themselves are still stored.
        PhoneHost.DeviceServices.Online = false;                              // the network goes before the lookups
        await Get<IArticleDataService>().DatabaseValidation(articles);

        string length = "";
        // Polls 20 times (about two seconds) while the value stays empty; a value appearing, or a
        // null, ends the loop early and fails the assert.
        for (var i = 0; i < 20 && length == ""; i++, await Task.Delay(100))
            length = (await Repo.GetSingleDataAsync<Articles>("v-1")).YouTubeVideoLength;
        Assert.Equal("", length);
    }

    [Fact]
    public async Task Login_gives_a_session_for_the_right_password_and_a_told_apart_failure_for_a_wrong_one_or_no_network()
    {
        var right = await Api.LoginApiAsync("jsmith", "Renvirel#2024");
        Assert.True(Guid.TryParse(right.SessionGuid, out _));
        Assert.Equal(("Jane", "100234"), (right.Firstname, right.Membernumber));

        // Differs from the right password only in the case of its first letter, so the password
        // check is case-sensitive; a refusal gives an empty GUID together with a validation
        // description.
        var wrong = await Api.LoginApiAsync("jsmith", "renvirel#2024");
        Assert.Equal("", wrong.SessionGuid);
        Assert.False(string.IsNullOrEmpty(wrong.ValidationDescription));

        PhoneHost.DeviceServices.Online = false;
        // With the network off, login also yields an empty SessionGuid instead of throwing.
        Assert.Equal("", (await Api.LoginApiAsync("jsmith", "Renvirel#2024")).SessionGuid);
    }

    [Fact]
    public async Task Products_of_the_member_are_filtered_by_status_and_date_and_their_statements_stored()
    {
        await SignInAsync("jsmith", "Renvirel#2024");
        var products = await Api.ProductApisAsync();
        // Only products whose expiry is after today have their statements requested, so a lapsed
        // product gets no document.
        var current = products.ProductList.Where(p => p.expiryDate > DateTime.Today).Select(p => p.displayReference).ToList();
        var documents = await Api.DocumentApisAsync(current);
        // DatabaseValidation takes products and documents together and reports success as a bool.
        Assert.True(await Get<IProdDocDataService>().DatabaseValidation(products, documents.ToList()));

        // -05 is cancelled, -08 starts at the next renewal; -06 has lapsed, so it has no statement.
        var stored = await Repo.GetAllDataAsync<ProductList>();
        Assert.Equal(new[] { "D-100234-06", "D-100234-07" }, stored.Select(p => p.displayReference).Order());
        // Two work circumstances belong to "D-100234-07".
        Assert.Equal(2, (await Repo.GetAllDataAsync<WorkCircumstance>()).Count(w => w.DisplayReference == "D-100234-07"));
        var statement = Assert.Single(await Repo.GetAllDataAsync<Documents>());
        Assert.Equal("D-100234-07", statement.DisplayReference);
        // PdfContent is kept as base64; its decoded bytes begin with the PDF file header.
        Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(Convert.FromBase64String(statement.PdfContent)));
    }

    [Fact]
    public async Task Membership_card_info_is_downloaded_and_stored()
    {
        await SignInAsync("rpatel", "Members-2025");
        Assert.True(await Get<IMembershipDataService>().DatabaseValidation(await Api.MembershipApiAsync()));

        var card = Assert.Single(await Repo.GetAllDataAsync<MembershipCardInfo>());
        Assert.Equal(("Ravi", "Dental membership", "200871", "rpatel"), (card.Firstname, card.CardName, card.MembershipNumber, card.UserName));
        // The card is current: it has started by today and expires after today.
        Assert.True(card.StartDate <= DateTime.Today && card.ExpiryDate > DateTime.Today);
    }

    [Fact]
    public async Task Media_zip_for_the_region_is_downloaded_and_unpacked_into_MediaFiles()
    {
        await SecureStorage.SetAsync("RegionId", "hk");
        await Api.MediaApisAsync();

        // The zip is unpacked into MediaFiles under AppDataDirectory and holds only the region's
        // pictures; the downloaded Output.zip is removed afterwards.
        var files = Directory.GetFiles(Path.Combine(FileSystem.AppDataDirectory, "MediaFiles")).Select(Path.GetFileName).ToList();
        Assert.Contains("news.png", files);
        Assert.DoesNotContain("guide.png", files);
        Assert.False(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "Output.zip")));

        // A picture changed on the server, with as many files as before, replaces the stored one.
        var news = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles", "news.png");
        var fetched = File.ReadAllBytes(news);
        // Overwriting the file keeps the file count the same, so the refresh has to compare file
        // contents, not just how many files there are.
        File.WriteAllText(news, "an older picture");
        await Api.MediaApisAsync();
        Assert.Equal(fetched, File.ReadAllBytes(news));
    }

    [Fact]
    public async Task Store_lookup_finds_a_newer_version()
    {
        var versions = Get<IVersionCheckService>();
        var latest = await versions.GetLatestVersionAvailableOnStores();
        Assert.Equal("1.2.0", latest);
        // CompareVersions returns true because the store's "1.2.0" is newer than the running app's
        // version.
        Assert.True(versions.CompareVersions(AppInfo.Current.VersionString, latest));
    }

    /// <summary>
    /// Parts are compared as numbers: "1.10" is newer than "1.2.9" because 10 &gt; 2; "1.2" and
    /// "1.2.0" count as equal; an empty remote version is never newer.
    /// </summary>
    [Theory]
    [InlineData("1.2.9", "1.10", true)]
    [InlineData("1.2", "1.2.0", false)]
    [InlineData("2.0.0", "1.9.9", false)]
    [InlineData("1.0.0", "", false)]
    public void CompareVersions_is_true_only_for_a_newer_remote_version(string current, string remote, bool newer) =>
        Assert.Equal(newer, Get<IVersionCheckService>().CompareVersions(current, remote));

    [Fact]
    public async Task Content_validation_reloads_tables_whose_row_count_changed_and_leaves_equal_ones()
    {
        var service = Get<IContentDataService>();
        var content = await Api.ContentApisAsync();
        await service.DatabaseValidation(content);

        // Adding a row changes the row counts of Dictionaries and HintItems, so those two tables
        // are reloaded.
        content.Dictionaries.Add(new Dictionaries { Id = "x", Key = "newkey", Value = "New" });
        content.HintSections[0].HintItems.Add(new HintItems { Key = "extrahint", Text = "Extra" });
        // A rename leaves the Regions row count as it was, so that table is left alone and the old
        // title stays stored.
        content.Regions[0].Title = "Renamed";
        Assert.True(await service.DatabaseValidation(content));

        Assert.Equal("New", (await Repo.GetSingleDataAsync<Dictionaries>("newkey")).Value);
        var hints = await Repo.GetAllDataAsync<HintItems>();
        Assert.Equal(content.HintSections.Sum(s => s.HintItems.Count), hints.Count);
        Assert.Contains(hints, h => h.Key == "extrahint" && h.HintSectionKey == content.HintSections[0].Key);
        // The HintSections count is unchanged, so adding a hint item does not add a section.
        Assert.Equal(content.HintSections.Count, (await Repo.GetAllDataAsync<HintSections>()).Count);
        Assert.DoesNotContain(await Repo.GetAllDataAsync<Regions>(), r => r.Title == "Renamed");
    }

    [Fact]
    public async Task Stored_products_and_statements_follow_each_fetch_and_outlive_a_failed_one()
    {
        await SignInAsync("rpatel", "Members-2025");
        var service = Get<IProdDocDataService>();
        var products = await Api.ProductApisAsync();
        var documents = await Api.DocumentApisAsync(products.ProductList.Select(p => p.displayReference).ToList());
        await service.DatabaseValidation(products, documents);

        products.ProductList[0].totalOutstandingBalance = 0; // the member has paid
        documents[0].Documents.PdfContent = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 reissued"));
        await service.DatabaseValidation(products, documents);
        // An empty root and a null product list both stand for a failed fetch; they return true
        // and leave the stored rows in place.
        await service.DatabaseValidation(new ProductRoot(), new List<DocumentRoot>()); // offline
        Assert.True(await service.DatabaseValidation(null, new List<DocumentRoot>()));
        // A store that fails (a trigger stands in for a full disk) is reported and keeps the stored rows.
        using (var db = new SQLiteConnection(Get<ISQLiteDb>().GetDatabasePath()))
            db.Execute("CREATE TRIGGER RefuseDocuments BEFORE UPDATE ON Documents BEGIN SELECT RAISE(ABORT, 'disk full'); END");
        // The trigger fires only on UPDATE, so the false result shows the statements are stored by
        // updating the existing row, and that the failure is reported.
        Assert.False(await service.DatabaseValidation(await Api.ProductApisAsync(), documents));

        Assert.True(Assert.Single(await Repo.GetAllDataAsync<ProductList>()).IsActive);
        Assert.Single(await Repo.GetAllDataAsync<WorkCircumstance>());
        // The stored statement is still the one reissued by the second validation, so neither the
        // empty fetches nor the failed store replaced it.
        Assert.Equal(documents[0].Documents.PdfContent, Assert.Single(await Repo.GetAllDataAsync<Documents>()).PdfContent);
    }

    [Fact]
    public async Task Card_and_passes_hold_the_latest_fetch_and_outlive_a_failed_one()
    {
        await SignInAsync("jsmith", "Renvirel#2024");
        var membership = Get<IMembershipDataService>();
        var card = await Api.MembershipApiAsync();
        await membership.DatabaseValidation(card);
        card.MembershipCardInfo.CardName = "Retired membership";
        await membership.DatabaseValidation(card);
        await membership.DatabaseValidation(new MembershipRoot());
        Assert.True(await membership.DatabaseValidation(null)); // nothing fetched, as a failed fetch

        var google = await Api.GooglePassDataAsync();
        var apple = await Api.ApplePassDataAsync();
        // Each pass is stored twice in a row, then given an empty root and a null; every call
        // returns true.
        foreach (var pass in new[] { google, google, new GooglePassRoot(), null }) Assert.True(await Get<IGooglePassDataService>().DatabaseValidation(pass));
        foreach (var pass in new[] { apple, apple, new ApplePassRoot(), null }) Assert.True(await Get<IApplePassDataService>().DatabaseValidation(pass));

        // A store that fails (a trigger stands in for a full disk) is reported and keeps the stored rows.
        using (var db = new SQLiteConnection(Get<ISQLiteDb>().GetDatabasePath()))
            foreach (var table in new[] { "MembershipCardInfo", "GooglePassRoot", "ApplePassRoot" })
                db.Execute($"CREATE TRIGGER Refuse{table} BEFORE INSERT ON {table} BEGIN SELECT RAISE(ABORT, 'disk full'); END");
        Assert.False(await membership.DatabaseValidation(await Api.MembershipApiAsync()));
        Assert.False(await Get<IGooglePassDataService>().DatabaseValidation(google));
        Assert.False(await Get<IApplePassDataService>().DatabaseValidation(apple));
        // One row remains, still holding the second fetch's card name, so a failed store does not
        // leave the table empty.
        Assert.Equal("Retired membership", Assert.Single(await Repo.GetAllDataAsync<MembershipCardInfo>()).CardName);
        Assert.Equal(google.Content, Assert.Single(await Repo.GetAllDataAsync<GooglePassRoot>()).Content);
        Assert.Equal(apple.FileContents, Assert.Single(await Repo.GetAllDataAsync<ApplePassRoot>()).FileContents);
    }
}
