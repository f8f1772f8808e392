/*
 * Registers each page type that the app reaches by name in MAUI Shell's routing table, after the
 * Shell's XAML layout has been built. Each route string is the key that Shell navigation takes
 * later. When that route is visited, Shell creates an instance of the mapped page type. The pages
 * come from the Views, News, Settings and SortFilter namespaces imported below.
 */
using RENVIREL.Views;
using RENVIREL.Views.News;
using RENVIREL.Views.Settings;
using RENVIREL.Views.SortFilter;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace RENVIREL;

public partial class AppShell : Shell
{
    /// <summary>
    /// The registrations go into a static routing table that the whole app shares, not into this
    /// shell instance.
    /// </summary>
    public AppShell()
    {
        // Builds the shell hierarchy declared in XAML first, so its items exist before the extra
        // routes are added beside them.
        InitializeComponent();

        // Each route name is spelled the same as its page class, but they are linked only by this
        // string. Renaming a class leaves its route text unchanged, and navigation calls must use
        // these exact literals.
        Routing.RegisterRoute("LandingPage", typeof(LandingPage));
        Routing.RegisterRoute("MemberLoginPage", typeof(MemberLoginPage));
        Routing.RegisterRoute("PrivacyPolicyPage", typeof(PrivacyPolicyPage));
        Routing.RegisterRoute("TermsAndConditionsPage", typeof(TermsAndConditionsPage));
        Routing.RegisterRoute("MemberCountryPage", typeof(MemberCountryPage));
        Routing.RegisterRoute("GetStartedPage", typeof(GetStartedPage));
        Routing.RegisterRoute("ArticlesLandingPage", typeof(ArticlesLandingPage));
        Routing.RegisterRoute("ArticleDetailPage", typeof(ArticleDetailPage));
        Routing.RegisterRoute("SupportMainLandingPage", typeof(SupportMainLandingPage));
        Routing.RegisterRoute("SupportDetailPage", typeof(SupportDetailPage));
        Routing.RegisterRoute("SupportMembershipLandingPage", typeof(SupportMembershipLandingPage));
        Routing.RegisterRoute("EditFavouritesPage", typeof(EditFavouritesPage));
        Routing.RegisterRoute("FAQsLandingPage", typeof(FAQsLandingPage));
        Routing.RegisterRoute("EditFavouritesDetailPage", typeof(EditFavouritesDetailPage));
        Routing.RegisterRoute("TheRenvirelWebsitePage", typeof(TheRenvirelWebsitePage));
        Routing.RegisterRoute("ShowWebsitePage", typeof(ShowWebsitePage));
        Routing.RegisterRoute("NotYetRegisterWebPage", typeof(NotYetRegisterWebPage));
        Routing.RegisterRoute("MembershipGuideLandingPage", typeof(MembershipGuideLandingPage));
        Routing.RegisterRoute("MembershipFaqLandingPage", typeof(MembershipFaqLandingPage));
        Routing.RegisterRoute("HomePage", typeof(HomePage));
        Routing.RegisterRoute("FeaturedArticlePage", typeof(FeaturedArticlePage));
        Routing.RegisterRoute("PopularPage", typeof(PopularPage));
        Routing.RegisterRoute("NewsGetStartedView", typeof(NewsGetStartedView));
        Routing.RegisterRoute("NewsInterestPage", typeof(NewsInterestPage));
        Routing.RegisterRoute("NewsConfigurationPage", typeof(NewsConfigurationPage));
        Routing.RegisterRoute("NewsArticlePage", typeof(NewsArticlePage));
        // MainContent and MainContentBack are separate routes mapped to separate types, so
        // navigating to one never produces the other.
        Routing.RegisterRoute("MainContent", typeof(MainContent));
        Routing.RegisterRoute("MainContentBack", typeof(MainContentBack));
        Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));
        Routing.RegisterRoute("AboutPage", typeof(AboutPage));
        Routing.RegisterRoute("GiveFeedbackPage", typeof(GiveFeedbackPage));
        Routing.RegisterRoute("ProfileMemberPage", typeof(ProfileMemberPage));
        Routing.RegisterRoute("ManageInterestsPage", typeof(ManageInterestsPage));
        Routing.RegisterRoute("ManageTopicsPage", typeof(ManageTopicsPage));
        Routing.RegisterRoute("SearchPage", typeof(SearchPage));
        Routing.RegisterRoute("JournalMainLandingPage", typeof(JournalMainLandingPage));
        Routing.RegisterRoute("JournalSecLandingPage", typeof(JournalSecLandingPage));
        Routing.RegisterRoute("JournalDetailPage", typeof(JournalDetailPage));
        Routing.RegisterRoute("ProofOfMembershipPage", typeof(ProofOfMembershipPage));
        Routing.RegisterRoute("PolicyPdfPage", typeof(PolicyPdfPage));
        Routing.RegisterRoute("MembershipCardPage", typeof(MembershipCardPage));
        Routing.RegisterRoute("InterestDetailPage", typeof(InterestDetailPage));
        // SortPage, FilterPage and SortFilterPage come from the SortFilter namespace imported
        // above.
        Routing.RegisterRoute("SortPage", typeof(SortPage));
        Routing.RegisterRoute("FilterPage", typeof(FilterPage));
        Routing.RegisterRoute("SortFilterPage", typeof(SortFilterPage));
        // A page with no route here and none in the XAML hierarchy can't be reached by passing its
        // name to Shell navigation.
        Routing.RegisterRoute("TopicsArticlesLandingPage", typeof(TopicsArticlesLandingPage));
    }
}
