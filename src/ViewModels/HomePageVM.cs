/*
 * Drives a three-page home carousel (Featured, MyNews, Popular) and the buttons that select it.
 * Navigation keys map to carousel positions. The MyNews key rebuilds every page so the MyNews slot
 * can move to a different onboarding step. The step shown is picked from three stored preference
 * flags plus three visibility flags, which arrive as messages from the news onboarding view
 * models; any change to a flag navigates to MyNews. Label texts are filled separately by
 * LoadContent, which the constructor does not call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Models.Common;
using RENVIREL.Views;
using RENVIREL.Views.News;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
namespace RENVIREL.ViewModels
{
    public partial class HomePageVM : ObservableObject
    {
        /// <summary>
        /// Source of the Dictionaries rows that LoadContent turns into the three label texts.
        /// </summary>
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;
        private string _selectedButton;
        private string _currentPage;// Track Current Page State
        [ObservableProperty]
        private string featured;

        [ObservableProperty]
        private string myNews;

        [ObservableProperty]
        private string popular;
        /// <summary>
        /// Indices match the item order built in InitializeDataAsync: 0 is Featured, 1 is MyNews
        /// and 2 is Popular.
        /// </summary>
        [ObservableProperty]
        private int? carouselPosition;

        [ObservableProperty]
        public CarouselItem currentCarouselItem;

        [ObservableProperty]
        public ObservableCollection<CarouselItem> carouselItems;

        public ICommand NavigateCommand { get; }
        /// <summary>
        /// Each flag is set only through the message handlers in the constructor, and each selects
        /// a later onboarding step in GetMyNewsPage.
        /// </summary>
        private bool visibleNews;
        private bool visibleInterest;
        private bool visibleTopics;
        public HomePageVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            NavigateCommand = new Command<string>(OnNavigate);
            // The carousel's pages are views, so they are built on the UI thread: at once when the
            // constructor runs there, as it does for HomePage.
            MainThread.BeginInvokeOnMainThread(() => InitializeDataAsync());
            CarouselPosition = 0;
            SelectedButton = "Featured";
            // All three senders share one message type, and the token (the sender type) tells them apart.
            // GetMyNewsPage is called here only for its preference writes; the returned page is
            // discarded.
            WeakReferenceMessenger.Default.Register<HomePageVM, BooleanMessage, string>(this, nameof(NewsGetStartedVM), (recipient, message) =>
            {
                // Setting the flag may already navigate to MyNews through the setter, which
                // rebuilds the carousel and calls GetMyNewsPage once; the next line then runs it a
                // second time.
                recipient.VisibleNews = message.Value;
                recipient.GetMyNewsPage();
            });
            WeakReferenceMessenger.Default.Register<HomePageVM, BooleanMessage, string>(this, nameof(NewsInterestVM), (recipient, message) =>
            {
                recipient.VisibleInterest = message.Value;
                recipient.GetMyNewsPage();
            });
            WeakReferenceMessenger.Default.Register<HomePageVM, BooleanMessage, string>(this, nameof(NewsConfigurationVM), (recipient, message) =>
            {
                recipient.VisibleTopics = message.Value;
                recipient.GetMyNewsPage();
            });
            _currentPage = "Featured";
        }
        private async Task InitializeDataAsync()
        {
            // Every call creates fresh instances of all three pages and replaces the whole
            // collection, so state held by the old pages is dropped and the current item resets to
            // Featured. The method contains no await, so it finishes synchronously even when
            // awaited.
            var items = new List<CarouselItem>
                {
                    new CarouselItem { Title = "Featured", Content = new FeaturedArticlePage() },
                    new CarouselItem { Title = "MyNews", Content =  GetMyNewsPage() },
                    new CarouselItem { Title = "Popular", Content = new PopularPage() }
                };

            // Assign to the observable collection
            CarouselItems = new ObservableCollection<CarouselItem>(items);
            CurrentCarouselItem = CarouselItems.FirstOrDefault();
        }

        public bool VisibleNews
        {
            get => visibleNews;
            set
            {
                // SetProperty returns false when the value is unchanged, so a repeated message
                // with the same value neither navigates nor rebuilds the carousel.
                if (SetProperty(ref visibleNews, value))
                {
                    OnNavigate("MyNews");
                }
            }
        }
        public bool VisibleInterest
        {
            get => visibleInterest;
            set
            {
                if (SetProperty(ref visibleInterest, value))
                {
                    OnNavigate("MyNews");
                }
            }
        }
        public string SelectedButton
        {
            get => _selectedButton;
            set => SetProperty(ref _selectedButton, value);
        }
        public bool VisibleTopics
        {
            get => visibleTopics;
            set
            {
                if (SetProperty(ref visibleTopics, value))
                {
                    OnNavigate("MyNews");
                }
            }
        }
        private ContentView GetMyNewsPage()
        {
            bool ShownGetStarted = Preferences.Get("IsNewsgetstartedShown", false);
            bool ShownInterest = Preferences.Get("IsNewsInterestShown", false);
            bool ShownNewsTopic = Preferences.Get("IsNewsTopicsShown", false);
            // Once all three steps are recorded, the article page is returned whatever the
            // visibility flags say.
            if (ShownGetStarted && ShownInterest && ShownNewsTopic)
            {
                return new NewsArticlePage();
            }
            else
            {
                // Flags are tested from the latest step backwards, so the furthest step reached
                // wins; each branch records its own step and returns the page for the next.
                // Example: with nothing stored and VisibleNews true, the call writes
                // IsNewsgetstartedShown and returns NewsInterestPage; a later call with all flags
                // false takes the ShownGetStarted-only branch and again returns NewsInterestPage.
                if (VisibleTopics)
                {
                    Preferences.Set("IsNewsTopicsShown", true);
                    return new NewsArticlePage();
                }
                else if (VisibleInterest)
                {
                    Preferences.Set("IsNewsInterestShown", true);
                    return new NewsConfigurationPage();
                }
                else if (VisibleNews)
                {
                    Preferences.Set("IsNewsgetstartedShown", true);
                    return new NewsInterestPage();
                }
                else if (ShownGetStarted && ShownInterest && !ShownNewsTopic)
                {
                    return new NewsConfigurationPage();
                }
                else if (ShownGetStarted && !ShownInterest && !ShownNewsTopic)
                {
                    return new NewsInterestPage();
                }
                else
                    return new NewsGetStartedView();
            }
        }
        public async Task LoadContent()
        {
            try
            {
                // ToDictionary throws on a duplicate Key, which lands in the catch, is logged, and
                // leaves all three labels as they were.
                var contentDictionary = (await _contentRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                // A missing key or an empty value falls back to the HybridTextKeys default, so no
                // label takes an empty string from the repository.
                Featured = contentDictionary.ContainsKey("featured") && !string.IsNullOrEmpty(contentDictionary["featured"]) ? contentDictionary["featured"] : HybridTextKeys.Featured;
                MyNews = contentDictionary.ContainsKey("mynews") && !string.IsNullOrEmpty(contentDictionary["mynews"]) ? contentDictionary["mynews"] : HybridTextKeys.MyNews;
                Popular = contentDictionary.ContainsKey("popular") && !string.IsNullOrEmpty(contentDictionary["popular"]) ? contentDictionary["popular"] : HybridTextKeys.Popular;
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown, so callers see LoadContent complete
                // normally.
                await _errorLog.InsertErrorLogAsync(ex, this.GetType().Name, nameof(LoadContent));
            }
        }
        private async Task UpdateMyNewsContent()
        {
            ContentView newContent;
            try
            {
                // Run GetMyNewsPage() on a background thread
                newContent = await Task.Run(() => GetMyNewsPage());

                // Find the MyNews item (assuming it's the second item in your CarouselItems)
                var myNewsItem = CarouselItems.FirstOrDefault(item => item.Title == "MyNews");

                // Only the Content of the existing item is swapped; the item itself stays in the
                // collection.
                if (myNewsItem != null)
                {
                    myNewsItem.Content = newContent;

                    // Ensure UI updates on main thread
                    MainThread.BeginInvokeOnMainThread(() =>
                    {

                        // Assigning the same object to the index still raises a Replace collection
                        // change, which makes the bound carousel pick up the new Content.
                        CarouselItems[1] = myNewsItem;
                    });
                }

            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, this.GetType().Name, nameof(UpdateMyNewsContent));
            }
        }
        /// <summary>
        /// Keys other than the three cases leave the position unchanged but are still stored as the
        /// selected button and current page.
        /// </summary>
        public async void OnNavigate(string pageKey)
        {
            switch (pageKey)
            {
                case "Featured":
                    CarouselPosition = 0;
                    break;
                case "Popular":
                    CarouselPosition = 2;
                    break;
                case "MyNews":
                    // Rebuilding first lets the MyNews slot reflect the latest flags before the
                    // carousel moves to it; the rebuild also resets CurrentCarouselItem to the
                    // first item.
                    await InitializeDataAsync();
                    CarouselPosition = 1;
                    break;
            }
            SelectedButton = pageKey;
            _currentPage = pageKey;
        }
    }
}
