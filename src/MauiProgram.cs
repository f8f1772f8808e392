using RENVIREL.Database;
using RENVIREL.Interfaces;
#if ANDROID
using RENVIREL.Platforms.Android;
#endif
using RENVIREL.Repositories;
using RENVIREL.Services;
using RENVIREL.Utility;
using RENVIREL.ViewModels;
using RENVIREL.ViewModels.Settings;
using RENVIREL.Views;
using RENVIREL.Views.HintPages;
using RENVIREL.Views.News;
using RENVIREL.Views.Settings;
using RENVIREL.Views.SortFilter;
using CommunityToolkit.Maui;
using Maui.PDFView;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Reflection;

namespace RENVIREL
{
    /// <summary>
    /// Composition root for the app: builds the MauiApp with fonts, handlers, embedded
    /// configuration and every service, page and view model that the container resolves.
    /// </summary>
    public static class MauiProgram
    {
        /// <summary>
        /// Called once at startup. Throws before any service is registered if the embedded settings
        /// file is absent, so a missing resource stops the app rather than running without
        /// configuration.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias that XAML and styles use as FontFamily;
                    // renaming an alias breaks every reference to it, while the file name must
                    // match a font shipped in the app's resources.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("FreightSans-Pro-Medium.otf", "FreightSansProMedium");
                    fonts.AddFont("FreightSans-Pro-Semibold.otf", "FreightSansProSemibold");
                    fonts.AddFont("FreightText-Pro-Bold.otf", "FreightTextProBold");
                    fonts.AddFont("FreightText-Pro-Book.otf", "FreightTextProBook");
                    fonts.AddFont("FreightText-Pro-Medium.otf", "FreightTextProMedium");
                })
                .UseMauiPdfView()
                .ConfigureMauiHandlers(handlers =>
                {
#if ANDROID
                    // Every Entry in the app is rendered through CustomEntryHandler, not only
                    // selected ones, so changes to that handler affect all text inputs.
                    handlers.AddHandler<Microsoft.Maui.Controls.Entry, CustomEntryHandler>();
#endif
                })
                .UseSkiaSharp();

            
            
            // The resource name is the default namespace plus the file name; moving the file into
            // a folder or changing the root namespace changes this name and makes the lookup
            // return null.
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RENVIREL.appsettings.json");

            // GetManifestResourceStream returns null rather than throwing when the name does not
            // match, so this check turns a silent null into a clear startup failure.
            if (stream == null)
                throw new FileNotFoundException("Configuration file 'appsettings.json' not found in embedded resources.");

            // The stream is read here, while it is still open; the using declaration disposes it
            // only when CreateMauiApp returns.
            var config = new ConfigurationBuilder()
                .AddJsonStream(stream)
                .Build();

            // Added after the builder's own sources, so keys in the embedded JSON override keys
            // with the same name from earlier sources.
            builder.Configuration.AddConfiguration(config);

            // Scoped services are created once per scope. MAUI resolves pages from the root
            // provider, which gives one shared instance per service for the whole app run, so
            // these behave like singletons unless a scope is created explicitly.
            builder.Services.AddScoped<IApiService, ApiService>();
            builder.Services.AddScoped<IContentDataService, ContentDataService>();
            builder.Services.AddScoped<IArticleDataService, ArticleDataService>();
            builder.Services.AddScoped<ICustomDataService, CustomDataService>();
            builder.Services.AddScoped<IProdDocDataService, ProdDocDataService>();
            builder.Services.AddScoped<IMembershipDataService, MembershipDataService>();
            builder.Services.AddScoped<IGooglePassDataService, GooglePassDataService>();
            builder.Services.AddScoped<IAlertDialog, Utility.AlertDialog>();
            builder.Services.AddScoped<ILogService, LogService>();
            builder.Services.AddScoped<IVersionCheckService, VersionCheckService>();
            builder.Services.AddScoped<IApplePassDataService, ApplePassDataService>();
            builder.Services.AddScoped<IPopularDataService, PopularDataService>();

            // The database wrapper and the repository that uses it share the same lifetime, so a
            // repository never holds a database object that has already been disposed.
            builder.Services.AddScoped<ISQLiteDb, SQLiteDb>();
            builder.Services.AddScoped<ICommonRepo, CommonRepo>();

            //Views
            builder.Services.AddTransient<SplashPage>();
            // Pages are transient, so each navigation or resolution builds a new page and drops
            // any state left from the previous visit.
            builder.Services.AddTransient<LandingPage>();
            builder.Services.AddTransient<MemberLoginPage>();
            builder.Services.AddTransient<PrivacyPolicyPage>();
            builder.Services.AddTransient<TermsAndConditionsPage>();
            builder.Services.AddTransient<MemberCountryPage>();
            builder.Services.AddTransient<GetStartedPage>();
            builder.Services.AddTransient<ArticlesLandingPage>();
            builder.Services.AddTransient<ArticleDetailPage>();
            builder.Services.AddTransient<SupportMainLandingPage>();
            builder.Services.AddTransient<SupportDetailPage>();
            builder.Services.AddTransient<SupportMembershipLandingPage>();
            builder.Services.AddTransient<EditFavouritesPage>();
            builder.Services.AddTransient<FAQsLandingPage>();
            builder.Services.AddTransient<MainNavMenuPage>();
            builder.Services.AddTransient<HomePage>();
            builder.Services.AddTransient<FeaturedArticlePage>();
            builder.Services.AddTransient<PopularPage>();
            builder.Services.AddTransient<NewsGetStartedView>();
            builder.Services.AddTransient<MainContent>();
            builder.Services.AddTransient<MainContentBack>();
            builder.Services.AddTransient<SettingsPage>();
            builder.Services.AddTransient<AboutPage>();
            builder.Services.AddTransient<GiveFeedbackPage>();
            builder.Services.AddTransient<ProfileMemberPage>();
            builder.Services.AddTransient<ManageInterestsPage>();
            builder.Services.AddTransient<ManageTopicsPage>();
            builder.Services.AddTransient<SearchPage>();
            builder.Services.AddTransient<JournalMainLandingPage>();
            builder.Services.AddTransient<JournalSecLandingPage>();
            builder.Services.AddTransient<JournalDetailPage>();
            builder.Services.AddTransient<NewsInterestPage>();
            builder.Services.AddTransient<NewsConfigurationPage>();
            builder.Services.AddTransient<NewsArticlePage>();
            builder.Services.AddTransient<ProofOfMembershipPage>();
            builder.Services.AddTransient<PolicyPdfPage>();
            builder.Services.AddTransient<MembershipCardPage>();
            builder.Services.AddTransient<InterestDetailPage>();
            builder.Services.AddTransient<SortPage>();
            builder.Services.AddTransient<FilterPage>();
            builder.Services.AddTransient<SortFilterPage>();
            builder.Services.AddTransient<GetStartedPopup>();
            builder.Services.AddTransient<ResourceHint>();
            builder.Services.AddTransient<HelpandSupportHint>();
            builder.Services.AddTransient<HomeHint>();
            builder.Services.AddTransient<NewsHint>();
            builder.Services.AddTransient<CaseStudyHint>();
            builder.Services.AddTransient<GuideHint>();
            builder.Services.AddTransient<JournalHint>();
            builder.Services.AddTransient<VideoHint>();
            builder.Services.AddTransient<FAQsHint>();

            // This view model sits among the views, but its transient lifetime matches the other
            // view models, so its position in the list has no effect.
            builder.Services.AddTransient<EditFavouritesDetailVM>();
            builder.Services.AddTransient<EditFavouritesDetailPage>();
            builder.Services.AddTransient<TheRenvirelWebsitePage>();
            builder.Services.AddTransient<ShowWebsitePage>();
            builder.Services.AddTransient<MembershipGuideLandingPage>();
            builder.Services.AddTransient<MembershipFaqLandingPage>();
            builder.Services.AddTransient<NotYetRegisterWebPage>();

            // Popups are transient too, so each time one is shown it gets a fresh instance and a
            // fresh view model.
            builder.Services.AddTransient<CustomMembershipCardPopup>();
            builder.Services.AddTransient<CustomProofOfMembershipPopup>();
            builder.Services.AddTransient<LoginPopup>();
            builder.Services.AddTransient<HandleGenericErrorPopup>();

            //ViewModels
            builder.Services.AddTransient<RENVIREL.ViewModels.SplashVM>();
            // View models are transient, so a page and its view model are created together and a
            // view model never carries data from one page instance to the next.
            builder.Services.AddTransient<RENVIREL.ViewModels.LandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MemberLoginVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.TermsAndConditionVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MemberCountryVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.GetStartedVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.ArticlesLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.ArticleDetailVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SupportMainLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SupportDetailVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SupportMembershipLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.EditFavouritesVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.FAQsLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.FAQsDetailVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MainNavMenuVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.HomePageVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.FeaturedArticleVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.PopularPageVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.NewsGetStartedVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.SettingsVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.AboutVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.GiveFeedBackVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.ProfileMemberVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.ManageInterestsVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.ManageTopicsVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SearchVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.JournalMainLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.JournalSecLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.TopicsArticlesVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.JournalDetailVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.NewsInterestVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.NewsConfigurationVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.NewsArticleVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.ProofOfMembershipVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.PolicyPdfVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MembershipCardPageVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.InterestDetailVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SortVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.FilterVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.SortFilterVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.HintVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.CustomSignOutVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MembershipGuideLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.MembershipFaqLandingVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.CustomMembershipCardPopupVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.CustomProofOfMembershipPopupVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.LinkArticlesVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.LoginPopupVM>();
            builder.Services.AddTransient<RENVIREL.ViewModels.Settings.HandleGenericErrorPopupVM>();
            

            // Build freezes the service collection; any registration added after this line is
            // never seen by the container.
            return builder.Build();

        }

#if ANDROID
        /// <summary>
        /// Appends to the global WebView mapper, so it affects every WebView created afterwards and
        /// has no effect on WebViews that already exist. Calling it more than once re-registers
        /// under the same key.
        /// </summary>
        public static void ApplyGlobalWebViewCustomization()
        {
            Microsoft.Maui.Handlers.WebViewHandler.Mapper.AppendToMapping("GlobalSSLBypass", (handler, view) =>
            {
                // Replaces the default WebViewClient on each Android WebView, so any other client
                // set on the same view is replaced by this one.
                handler.PlatformView.SetWebViewClient(new CustomWebViewClient());
            });
        }

        private class CustomWebViewClient : Android.Webkit.WebViewClient
        {
            public override void OnReceivedSslError(Android.Webkit.WebView view, Android.Webkit.SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                // Only the error type is logged, not the URL or certificate.
                System.Console.WriteLine("SSL Error: " + error?.PrimaryError);
                // Cancel aborts the load that failed the certificate check, so the page stays
                // blank instead of showing the content.
                handler?.Cancel();
            }
        }
#endif
    }
}
