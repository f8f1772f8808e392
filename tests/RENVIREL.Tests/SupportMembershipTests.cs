// The help-and-support and membership jobs (issue 7), each through the app as the phone-host
// stand-in boots it, against the replacement backend: jsmith is paid up, rpatel has a balance due.
using CommunityToolkit.Maui.Views;
using Maui.PDFView;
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

public class SupportMembershipTests : IAsyncLifetime
{
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "renvirel-tests", Guid.NewGuid().ToString("N"));
    HostSession session;

    public Task InitializeAsync() => BackendFixture.EnsureStartedAsync();

    public Task DisposeAsync()
    {
        // Any popup still open is closed on the UI thread before teardown. ToList copies the set,
        // because closing a popup can change OpenPopups during the loop. The session is null when
        // a test ended before Start.
        session?.OnUi(() => { foreach (var p in Popup.OpenPopups.ToList()) p.Close(); return 0; });
        SQLite.SQLiteAsyncConnection.ResetPool();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Resolved again on each use, from a newly built app.
    /// </summary>
    static ICommonRepo Repo => MauiProgram.CreateMauiApp().Services.GetService(typeof(ICommonRepo)) as ICommonRepo;

    /// <summary>A first start (content stored), or a member signed in on the login page and the app started again.</summary>
    void Start(string userName = null, string password = null)
    {
        // With a user, the member signs in on the login page first, and the app then starts again
        // from that stored session.
        if (userName != null)
            SignIn.OnTheLoginPage(dataDir, userName, password);
        session = HostSession.Start(dataDir);
        // Start-up alerts are dropped so they do not hold up the later steps.
        session.Alerts.Clear();
        if (userName != null)
            session.OnUi(() => { foreach (var p in Popup.OpenPopups.ToList()) p.Close(); return 0; });
    }

    void Go(string route)
    {
        session.OnUi(() => Shell.Current.GoToAsync(route));
        session.Settle();
    }

    string Tap(string text, int occurrence = 0) => OnScreen.Tap(session, text, occurrence);

    /// <summary>
    /// The most recently opened popup, or null when none is open.
    /// </summary>
    Popup TopPopup => session.OnUi(() => Popup.OpenPopups.LastOrDefault());

    T Vm<T>() => (T)session.OnUi(() => session.CurrentPage.BindingContext);

    [Fact]
    public void Support_topics_show_with_the_contacts_footer_that_dials_and_mails()
    {
        Start();
        Go("SupportMainLandingPage");
        var screen = session.Screen();
        foreach (var text in new[] { "Help and support", "Choose a topic or call us.", "I have received a complaint", "Membership", "Medicolegal advice", "membership@renvirel.example" })
            Assert.Contains(text, screen);

        Tap("+44 (0)20 7946 0101");
        Tap("advice@renvirel.example");
        // The shown number becomes a tel: URI without its spaces or its bracketed zero, and the
        // address becomes a mailto: URI. The two launches are the last two entries recorded.
        Assert.Equal(new[] { "launcher: tel:+442079460101", "launcher: mailto:advice@renvirel.example" }, DeviceServices.Opened.TakeLast(2));
    }

    [Fact]
    public void A_support_topic_arrives_whole_through_the_route()
    {
        Start();
        // The title and body hold plus signs, percent signs, quotes, an entity and an already
        // encoded %20, which route text can change. The row is inserted directly, so these exact
        // strings are what the page must show.
        const string title = "Fees + refunds: 100% \"covered\"";
        const string body = "<p>Call +44 20 7946 0101 &amp; ask for a%20b, 50% + more</p>";
        session.OnUi(() => Repo.InsertDataAsync(new Support { Key = "fees", Title = title, Body = body, Url = "" })).Wait();
        Go("SupportMainLandingPage");

        Tap(title);
        Assert.IsType<SupportDetailPage>(session.CurrentPage);
        var vm = Vm<SupportDetailVM>();
        Assert.Equal(title, vm.Title);
        // Contains is used because the view model's Body may add to the stored HTML.
        Assert.Contains(body, vm.Body);
        Assert.Contains("Medicolegal advice", session.Screen());
    }

    [Fact]
    public void Membership_hub_opens_manage_guides_and_faqs_with_each_hint_once()
    {
        Start("jsmith", "Renvirel#2024");
        Go("SupportMainLandingPage");
        Tap("Membership");
        Assert.IsType<SupportMembershipLandingPage>(session.CurrentPage);

        Tap("Membership guides");
        // On the first visit to the guides, a hint popup opens, and "tap 1" dismisses it before
        // the listing.
        Assert.IsType<GuideHint>(TopPopup);
        session.Command("tap 1");
        Assert.IsType<MembershipGuideLandingPage>(session.CurrentPage);
        var screen = session.Screen();
        Assert.Contains("Your membership benefits", screen);
        Assert.Contains("Using your membership card", screen);
        // The listing holds only membership guides, not the general guide articles.
        Assert.DoesNotContain("A guide to record keeping", screen);

        session.Command("back");
        Tap("Membership guides");
        // The hint shows only once: on a second visit no popup opens.
        Assert.Null(TopPopup);
        session.Command("back");
        Tap("Membership FAQs");
        Assert.IsType<FAQsHint>(TopPopup);
        session.Command("tap 1");
        Assert.IsType<MembershipFaqLandingPage>(session.CurrentPage);

        session.Command("back");
        Tap("Manage your membership");
        Assert.IsType<ProfileMemberPage>(session.CurrentPage);
    }

    [Fact]
    public void Membership_faqs_keep_their_type_after_sort_and_a_card_opens_the_article()
    {
        Start("jsmith", "Renvirel#2024");
        // The saved sort choices are cleared, and the FAQs hint is marked as shown, so Sort starts
        // fresh and no hint covers the listing.
        session.OnUi(() => Repo.TruncateTableAsync<SortFilterItem>()).Wait();
        Preferences.Set("PopupShownsupportbuttonmembershipfaqs", true);
        Go("SupportMembershipLandingPage");
        Tap("Membership FAQs");
        var before = Vm<MembershipFaqLandingVM>().ArticleAuthorListData.Select(a => a.Title).ToList();
        Assert.Equal(2, before.Count);

        Tap("Sort");
        Tap("Alphabetical");
        Tap("Done");
        Assert.Null(TopPopup);
        var vm = Vm<MembershipFaqLandingVM>();
        Assert.Equal("Membership FAQs", vm.ArticleTypeNameHeader);
        // The same titles remain after sorting, and the header and every card keep the membership
        // FAQ type instead of a generic one.
        Assert.Equal(before.OrderBy(t => t), vm.ArticleAuthorListData.Select(a => a.Title).OrderBy(t => t));
        Assert.All(vm.ArticleAuthorListData, a => Assert.Equal("Membership FAQs", a.ArticleTypeName));

        Tap("How do I update my work details?");
        Assert.IsType<ArticleDetailPage>(session.CurrentPage);
    }

    [Fact]
    public void Membership_listings_refreshed_for_another_type_show_that_type()
    {
        Start();
        Go("MembershipGuideLandingPage?articleTypeName=Membership guides");
        var guides = (MembershipGuideLandingPage)session.CurrentPage;
        // RefreshCollection is wrapped in a block on the guides page but passed directly on the
        // FAQs page. After either call, settling lets the header change to the new type.
        session.OnUi(() => { guides.RefreshCollection("Membership FAQs"); return 0; });
        session.Settle();
        Assert.Equal("Membership FAQs", Vm<MembershipGuideLandingVM>().ArticleTypeNameHeader);

        Go("MembershipFaqLandingPage?articleTypeName=Membership FAQs");
        var faqs = (MembershipFaqLandingPage)session.CurrentPage;
        session.OnUi(() => faqs.RefreshCollection("Membership guides"));
        session.Settle();
        Assert.Equal("Membership guides", Vm<MembershipFaqLandingVM>().ArticleTypeNameHeader);
    }

    [Fact]
    public void Membership_card_shows_the_member_turns_over_and_closes_also_after_the_website()
    {
        Start("jsmith", "Renvirel#2024");
        Go("MembershipCardPage");
        var vm = Vm<MembershipCardPageVM>();
        Assert.Equal(("Jane Smith", "Full membership", "100234", "jsmith"), (vm.Name, vm.CardName, vm.MembershipNo, vm.UserName));
        // The expiry is shown as today plus 245 days in dd/MM/yyyy form.
        Assert.Equal(DateTime.Today.AddDays(245).ToString("dd/MM/yyyy"), vm.Expirydate);
        Assert.Equal((245, 365), (vm.DaysLeft, vm.MaxDays));
        // Progress is the elapsed share of the year: 365 - 245 = 120, and 120 / 365 is about
        // 0.329, checked to three places.
        Assert.Equal(120 / 365.0, vm.Progress, 3);
        // Exactly one card row is stored.
        Assert.Single(session.OnUi(() => Repo.GetAllDataAsync<MembershipCardInfo>()).Result);
        Assert.Null(TopPopup);

        var page = (MembershipCardPage)session.CurrentPage;
        // Reads whether the card's front is showing.
        bool Front() => session.OnUi(() => page.FindByName<Grid>("FrontGrid").IsVisible);
        // "tap 1" opens the overlay with the front showing. Tapping the second "Expiry date" turns
        // the card to its back, and tapping the bare ContentView closes the overlay.
        session.Command("tap 1");
        Assert.True(vm.OverlayIsVisible && Front());
        Tap("Expiry date", 1);
        Assert.False(Front());
        Tap("(ContentView)");
        Assert.False(vm.OverlayIsVisible);

        session.Command("tap 1");
        Assert.True(Front());
        // The website link also works from the overlay, and after Back the overlay can be opened
        // again and closed with its close image.
        Tap("www.members-portal.example", 1);
        Assert.IsType<TheRenvirelWebsitePage>(session.CurrentPage);
        session.Command("back");
        session.Command("tap 1");
        session.Command("tap 3");   // the close image on the overlay
        Assert.False(vm.OverlayIsVisible);
    }

    [Fact]
    public void Membership_card_with_a_balance_due_offers_the_pay_link_and_both_buttons_close()
    {
        Start("rpatel", "Members-2025");
        Go("MembershipCardPage");
        // A member with a balance due gets a popup on top of the card page. Pay now launches the
        // pay link and closes the popup, and the card data still loads underneath.
        Assert.IsType<CustomMembershipCardPopup>(TopPopup);
        Assert.Contains("Subscription due", session.Screen());
        Tap("Button: Pay now");
        Assert.Equal("launcher: https://www.members-portal.example/pay", DeviceServices.Opened.Last());
        Assert.Null(TopPopup);
        Assert.Equal("Ravi Patel", Vm<MembershipCardPageVM>().Name);

        Go("ProofOfMembershipPage");
        // The proof page shows its own popup for this member, and Cancel closes it.
        Assert.IsType<CustomProofOfMembershipPopup>(TopPopup);
        Assert.Contains("Pay now to get your proof of membership.", session.Screen());
        Tap("Button: Cancel");
        Assert.Null(TopPopup);
    }

    [Fact]
    public void Proof_of_membership_lists_the_paid_up_product_and_shows_and_shares_its_statement()
    {
        Start("jsmith", "Renvirel#2024");
        Go("ProofOfMembershipPage");
        Assert.Null(TopPopup);
        var screen = session.Screen();
        Assert.Contains("Proof of membership", screen);
        Assert.Contains("D-100234-07", screen);
        // Only the paid-up product's statement is listed.
        Assert.DoesNotContain("D-100234-06", screen);

        Tap("D-100234-07");
        Assert.IsType<PolicyPdfPage>(session.CurrentPage);
        var file = session.OnUi(() => ((Layout)((ContentPage)session.CurrentPage).Content).OfType<PdfView>().Single().Uri);
        // The PdfView's Uri is a local file, and the file starts with the PDF header.
        Assert.StartsWith("%PDF-", File.ReadAllText(file));
        Tap("share.png");
        // Sharing sends that same file path to the device share.
        Assert.Equal($"share: file {file}", DeviceServices.Opened.Last());
        Tap("Back");
        Assert.IsType<ProofOfMembershipPage>(session.CurrentPage);
    }

    [Fact]
    public void Proof_of_membership_shows_the_error_popup_when_reading_fails_and_OK_closes_it()
    {
        Start("jsmith", "Renvirel#2024");
        // Dropping the WorkCircumstance table makes reading for the proof page fail, which shows
        // the error popup instead of the list.
        session.OnUi(() => Repo.DropTableAsync<WorkCircumstance>()).Wait();
        Go("ProofOfMembershipPage");
        Assert.IsType<HandleGenericErrorPopup>(TopPopup);
        Tap("Button: OK");
        Assert.Null(TopPopup);
    }

    [Fact]
    public void Membership_card_offline_shows_the_stored_card()
    {
        Start("jsmith", "Renvirel#2024");
        // The online visit stores the card. Offline, the stored card is shown, and visiting twice
        // still leaves a single row.
        Go("MembershipCardPage");
        session.Command("back");
        session.Command("offline");
        Go("MembershipCardPage");
        Assert.Equal("Jane Smith", Vm<MembershipCardPageVM>().Name);
        Assert.Single(session.OnUi(() => Repo.GetAllDataAsync<MembershipCardInfo>()).Result);
    }
}
