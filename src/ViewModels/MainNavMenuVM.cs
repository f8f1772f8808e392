/*
 * Builds everything the flyout menu binds to and handles taps on its resource entries.
 * LoadContentAsync, started unawaited by the constructor, reads Dictionaries for labels,
 * MenuSections for section titles, MenuItems for the resources, membership and help entries, then
 * Topics and SocialMediaItems, assigning properties as it goes. The reads run in sequence inside
 * one try, so a failure in a later read leaves earlier values set and later ones at their initial
 * values (empty lists, null texts). ResourceItem maps a tapped resource title to a Shell route and
 * shows that resource's hint popup the first time only.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views;
using RENVIREL.Views.HintPages;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The flyout menu: its texts from Dictionaries, its sections from MenuSections/MenuItems,
    /// the topics, and the social media addresses.
    /// </summary>
    public partial class MainNavMenuVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty] private string settingsMenuItem;
        [ObservableProperty] private string favouritesMenuItem;
        [ObservableProperty] private string homeMenuItem;
        [ObservableProperty] private string resourcesMenuItems;
        [ObservableProperty] private string topicsMenuItems;
        [ObservableProperty] private string viewAllTopicsMenuItem;
        [ObservableProperty] private string membershipMenuItems;
        [ObservableProperty] private string helpMenuItems;
        [ObservableProperty] private string followMenuItems;

        [ObservableProperty] private string twitterMenuItem;
        [ObservableProperty] private string youtubeMenuItem;
        [ObservableProperty] private string facebookMenuItem;

        /// <summary>
        /// Each collection starts empty so the menu can bind before loading finishes;
        /// LoadContentAsync replaces each one whole rather than adding to it, raising a single
        /// change notification.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ResourceItems> resourceMenuItemList = new();
        [ObservableProperty] private ObservableCollection<Topics> topicsItemList = new();
        [ObservableProperty] private ObservableCollection<MenuItems> membershipMenuItemList = new();
        [ObservableProperty] private ObservableCollection<MenuItems> helpsupportMenuItemList = new();

        /// <summary>
        /// Rotation in degrees for the chevron beside "View all topics", kept in step with
        /// IsTopicsVisible by ToggleTopics.
        /// </summary>
        [ObservableProperty] private double chevronRotation;
        [ObservableProperty] private bool isTopicsVisible;

        public MainNavMenuVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            // Not awaited: the texts and lists fill in through change notification.
            _ = LoadContentAsync();
        }

        public async Task LoadContentAsync()
        {
            try
            {
                var dictionaries = await _contentRepo.GetAllDataAsync<Dictionaries>();
                // Takes the first row with the key, or an empty string when the key is absent, so
                // these labels never bind to null; with duplicate keys the first row wins, unlike
                // the ToDictionary reads elsewhere that throw.
                string Text(string key) => dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty;
                SettingsMenuItem = Text("settings");
                FavouritesMenuItem = Text("menufavourites");
                HomeMenuItem = Text("menuhome");
                TopicsMenuItems = Text("menutopics");
                ViewAllTopicsMenuItem = Text("menuviewalltopics");
                FollowMenuItems = Text("menufollow");

                // Both tables are read once and then filtered in memory by section key below.
                var sections = await _contentRepo.GetAllDataAsync<MenuSections>();
                var menuItems = await _contentRepo.GetAllDataAsync<MenuItems>();
                string SectionTitle(string key) => sections.FirstOrDefault(s => s.Key == key)?.Value ?? string.Empty;
                ResourcesMenuItems = SectionTitle("resources");
                MembershipMenuItems = SectionTitle("membership");
                HelpMenuItems = SectionTitle("helpsupport");

                // The resources section is one expandable entry whose header is the
                // "menuviewallresources" text and whose children are the MenuItems of section
                // "resources", each copied into a Resources object carrying only its title;
                // ResourceItem later switches on that title.
                ResourceMenuItemList = new ObservableCollection<ResourceItems>
                {
                    new ResourceItems
                    {
                        MenuItemName = Text("menuviewallresources"),
                        ResourcesItemList = new ObservableCollection<DataModels.Resources>(menuItems
                            .Where(m => m.MenuSectionKey == "resources")
                            .Select(m => new DataModels.Resources { ResourcesTitle = m.Value }))
                    }
                };
                // Membership and help entries bind directly to MenuItems rows, in the order the
                // repository returned them.
                MembershipMenuItemList = new ObservableCollection<MenuItems>(menuItems.Where(m => m.MenuSectionKey == "membership"));
                HelpsupportMenuItemList = new ObservableCollection<MenuItems>(menuItems.Where(m => m.MenuSectionKey == "helpsupport"));

                // Every stored topic is listed, unfiltered.
                TopicsItemList = new ObservableCollection<Topics>(await _contentRepo.GetAllDataAsync<Topics>());

                var socialMedia = await _contentRepo.GetAllDataAsync<SocialMediaItems>();
                // Titles match case-insensitively, so a row titled "youtube" still fills
                // YoutubeMenuItem; a missing title leaves the address null, whereas the text
                // lookups above fall back to an empty string.
                string Url(string title) => socialMedia.FirstOrDefault(s => string.Equals(s.Title, title, StringComparison.OrdinalIgnoreCase))?.Url;
                TwitterMenuItem = Url("Twitter");
                YoutubeMenuItem = Url("YouTube");
                FacebookMenuItem = Url("Facebook");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        /// <summary>
        /// Shows or hides the topics under "View all topics" and turns its chevron.
        /// </summary>
        [RelayCommand]
        private void ToggleTopics()
        {
            IsTopicsVisible = !IsTopicsVisible;
            // The chevron follows visibility: 90 degrees when shown, 0 when hidden, so two taps
            // return it to 0.
            ChevronRotation = IsTopicsVisible ? 90 : 0;
        }

        /// <summary>
        /// Opens the list of a resource type, then that type's hint the first time only.
        /// </summary>
        [RelayCommand]
        private async Task ResourceItem(DataModels.Resources resource)
        {
            try
            {
                // The flyout is closed before navigating so it does not stay open over the opened
                // page.
                Shell.Current.FlyoutIsPresented = false;
                // A null resource gives a null title, which falls to the default arm: navigation
                // to HomePage and no hint.
                string title = resource?.ResourcesTitle;
                (string route, Func<Popup> hint) = title switch
                {
                    "News" => ("ArticlesLandingPage?articleTypeName=News", (Func<Popup>)(() => new NewsHint())),
                    "Journals" => ("JournalMainLandingPage", () => new JournalHint()),
                    "Case studies" => ("ArticlesLandingPage?articleTypeName=Case Study", () => new CaseStudyHint()),
                    "FAQs" => ("ArticlesLandingPage?articleTypeName=FAQ", () => new FAQsHint()),
                    "Guides" => ("ArticlesLandingPage?articleTypeName=Guide", () => new GuideHint()),
                    "Podcasts and videos" => ("ArticlesLandingPage?articleTypeName=Video", () => new VideoHint()),
                    _ => ("HomePage", null)
                };
                // Navigation is awaited before the hint, so the popup opens over the destination
                // page.
                await Shell.Current.GoToAsync(route);

                // The same key the hint's own button sets, e.g. "PopupShownCase studies".
                string preferenceKey = $"PopupShown{title}";
                // The flag lives in Preferences and persists across launches; e.g. the first tap
                // on "News" shows NewsHint and sets "PopupShownNews" to true, and later taps only
                // navigate. Default-arm taps never set a flag because hint is null.
                if (hint != null && !Preferences.Get(preferenceKey, false))
                {
                    Application.Current.MainPage.ShowPopup(hint());
                    // Set after ShowPopup returns; if showing throws, the catch logs it, the flag
                    // stays false and the hint is tried again on the next tap.
                    Preferences.Set(preferenceKey, true);
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(ResourceItem));
            }
        }

        /// <summary>
        /// The "Favorites" swipe on a resource type opens the user's favourites.
        /// </summary>
        [RelayCommand]
        private async Task ResourceSwipeBar(DataModels.Resources resource)
        {
            // Any resource's swipe closes the flyout and leads to the same favourites page; unlike
            // ResourceItem there is no catch here.
            Shell.Current.FlyoutIsPresented = false;
            await Shell.Current.GoToAsync("EditFavouritesPage");
        }
    }
}
