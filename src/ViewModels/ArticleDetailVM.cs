/*
 * Runs the reading page. Initialize takes the listing's cards and a start index and starts
 * InitializeAsync, which reads the button and header texts from Dictionaries, marks each card's
 * favourite state from FavArticles, attaches its related articles from ArticleToArticleRelations
 * and sizes its body, then hands the collection to Items and picks the start card. CurrentIndex
 * and SelectedArticle keep each other in step, so a swipe or a direct choice both update the
 * header title and type. The favourite command flips a card and writes the change through the
 * repository. Callers that need the loaded state await WaitForInitialization.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The reading page's view model: the articles the carousel swipes through, the current one
    /// (its title and type in the header), the favourite, share and related-article texts, and the
    /// favourite and share commands.
    /// </summary>
    public partial class ArticleDetailVM : ObservableObject
    {
        protected readonly ICommonRepo _commonRepo;
        protected readonly ILogService _errorLog;
        /// <summary>
        /// Starts as a completed task, so WaitForInitialization can be awaited before Initialize
        /// runs and returns at once.
        /// </summary>
        private Task _initialization = Task.CompletedTask;

        [ObservableProperty]
        private string selectedTitle;
        [ObservableProperty]
        private string articleTypeName;
        [ObservableProperty]
        private ArticleAuthor selectedArticle;
        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> items = new ObservableCollection<ArticleAuthor>();
        [ObservableProperty]
        private int currentIndex;
        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> interestedArticleAuthorListData = new ObservableCollection<ArticleAuthor>();
        [ObservableProperty]
        private string shareArticle;
        [ObservableProperty]
        private string interestArticle;
        [ObservableProperty]
        private string addFavourites;
        [ObservableProperty]
        private string removeFavourites;

        public ICommand ButtonCommand { get; }

        public ArticleDetailVM(ICommonRepo commonRepo, ILogService logService)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;
            ButtonCommand = new Command<ArticleAuthor>(OnButtonClick);
        }

        /// <summary>
        /// For creation without injection: it builds the app with MauiProgram.CreateMauiApp and
        /// takes both services from that container, where GetService gives null for a service that
        /// isn't registered.
        /// </summary>
        public ArticleDetailVM() : this(MauiProgram.CreateMauiApp().Services)
        {
        }

        private ArticleDetailVM(IServiceProvider services) : this(services.GetService<ICommonRepo>(), services.GetService<ILogService>())
        {
        }

        /// <summary>
        /// Starts loading the page texts, each article's favourite state and related articles; the
        /// carousel gets the articles once they are ready. WaitForInitialization awaits it.
        /// </summary>
        public void Initialize(ObservableCollection<ArticleAuthor> items, int selectedIndex)
        {
            _initialization = InitializeAsync(items, selectedIndex);
        }

        public Task WaitForInitialization() => _initialization;

        private async Task InitializeAsync(ObservableCollection<ArticleAuthor> items, int selectedIndex)
        {
            try
            {
                // Grouping by key and taking the first value keeps a repeated Dictionaries key
                // from throwing in ToDictionary; a key with no row leaves its text null through
                // GetValueOrDefault.
                var texts = (await _commonRepo.GetListOfData<Dictionaries>(d => d.Key == "articleaddtofavouritesbuttontext" || d.Key == "articleremovefromfavouritesbuttontext" || d.Key == "sharethis" || d.Key == "relatedarticlesheadertitle"))
                    .GroupBy(d => d.Key).ToDictionary(g => g.Key, g => g.First().Value);
                AddFavourites = texts.GetValueOrDefault("articleaddtofavouritesbuttontext");
                RemoveFavourites = texts.GetValueOrDefault("articleremovefromfavouritesbuttontext");
                ShareArticle = texts.GetValueOrDefault("sharethis");
                InterestArticle = texts.GetValueOrDefault("relatedarticlesheadertitle");

                // The ids of favourite rows, as a set so each card's check is a single lookup.
                var favourites = (await _commonRepo.GetListOfData<FavArticles>(f => f.IsFavArt)).Select(f => f.Id).ToHashSet();
                var relations = await _commonRepo.GetAllDataAsync<ArticleToArticleRelations>();
                // Articles keyed by Id, keeping the first on duplicates; relations whose ObjectId
                // has no stored article are skipped below.
                var articles = (await _commonRepo.GetAllDataAsync<Articles>()).GroupBy(a => a.Id).ToDictionary(g => g.Key, g => g.First());
                string imageDirectory = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles");
                foreach (var item in items)
                {
                    item.IsFavArt = favourites.Contains(item.Id);
                    // Runs after the favourite texts are set above, so each card's label gets the
                    // loaded text rather than null.
                    ShowFavourite(item);
                    // Related articles come in the order of the relation rows, with image paths
                    // built in the same MediaFiles folder that ArticleList uses.
                    item.IntrestedArticle = relations.Where(r => r.ArticleId == item.Id && articles.ContainsKey(r.ObjectId))
                        .Select(r => articles[r.ObjectId])
                        .Select(a => new IntrestedArticle
                        {
                            IntrestedID = a.Id,
                            IntrestedTittle = a.Title,
                            ArticleTypeName = a.ArticleTypeName,
                            Url = a.Url,
                            MetaKeyWords = a.Metakeywords,
                            IntrestedImage = string.IsNullOrEmpty(a.Image) ? string.Empty : Path.Combine(imageDirectory, a.Image),
                            IsVisibleVideo = !string.IsNullOrEmpty(a.Video),
                            IsVisibleImage = !string.IsNullOrEmpty(a.Image),
                            IsNotVisibleImage = string.IsNullOrEmpty(a.Image),
                        }).ToList();
                    // Only cards without a height are measured, so a height already on the card is
                    // kept.
                    if (item.WebViewHeight <= 0)
                    {
                        // The body's WebView sits inside the page's ScrollView, so it gets a height
                        // for its text: about 45 characters a line, 24 units a line.
                        var body = new HtmlAgilityPack.HtmlDocument();
                        body.LoadHtml(item.Body ?? string.Empty);
                        // The height comes from the plain text length: 900 characters give 900 /
                        // 45 = 20, plus 2 is 22 lines, times 24 is 528; 100 characters give (2 +
                        // 2) * 24 = 96, raised to the floor of 200.
                        item.WebViewHeight = Math.Max(200, (body.DocumentNode.InnerText.Length / 45 + 2) * 24);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, and the carousel still gets the cards in whatever state
                // they reached.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(InitializeAsync));
            }
            // Set after all per-card work, so the carousel binds once to fully prepared cards.
            Items = items;
            if (items.Count > 0)
            {
                // Clamp keeps a bad start index on the list: index 7 with 5 cards gives 4, and -1
                // gives 0. With no cards, CurrentIndex and SelectedArticle are left as they were.
                CurrentIndex = Math.Clamp(selectedIndex, 0, items.Count - 1);
                SelectedArticle = items[CurrentIndex];
            }
        }

        partial void OnCurrentIndexChanged(int value)
        {
            // An index outside the list, such as -1 while the carousel clears, leaves the current
            // article unchanged.
            if (Items != null && value >= 0 && value < Items.Count)
            {
                SelectedArticle = Items[value];
            }
        }

        /// <summary>
        /// The two change handlers set each other, and the loop stops because the generated setters
        /// skip unchanged values: setting the same index or article again raises nothing.
        /// </summary>
        partial void OnSelectedArticleChanged(ArticleAuthor value)
        {
            if (value == null)
            {
                return;
            }
            SelectedTitle = value.Title;
            ArticleTypeName = value.ArticleTypeName;
            // An article that isn't in Items keeps the current index.
            int index = Items?.IndexOf(value) ?? -1;
            if (index >= 0)
            {
                CurrentIndex = index;
            }
        }

        /// <summary>
        /// Builds the cards for the related articles that were tapped, in the order of the related
        /// list, into InterestedArticleAuthorListData.
        /// </summary>
        public async Task LoadRelatedArticleData(ObservableCollection<IntrestedArticle> intrestedArticles)
        {
            try
            {
                // Kept as a list so its positions give the tapped order used below.
                var ids = intrestedArticles.Select(a => a.IntrestedID).ToList();
                var cards = await ArticleList.LoadAsync(_commonRepo, a => ids.Contains(a.Id));
                // Cards are ordered by their id's place in the tapped list: ids B, A turn cards A,
                // B into B, A. Ids with no stored article give no card.
                InterestedArticleAuthorListData = new ObservableCollection<ArticleAuthor>(cards.OrderBy(c => ids.IndexOf(c.Id)));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadRelatedArticleData));
            }
        }

        private void ShowFavourite(ArticleAuthor article)
        {
            // Uses the texts read during initialization; before they load the label is null.
            article.SelectionFavourites = article.IsFavArt ? RemoveFavourites : AddFavourites;
            article.IfStar = article.IsFavArt ? "savefilled_white.png" : "save_white.png";
        }

        /// <summary>
        /// Turns the article's favourite on or off: an existing FavArticles row gets the opposite
        /// flag, otherwise a new favourite row is stored.
        /// </summary>
        private async void OnButtonClick(ArticleAuthor article)
        {
            if (article == null)
            {
                return;
            }
            try
            {
                // The card and its label change first, so the button responds before the store is
                // written.
                article.IsFavArt = !article.IsFavArt;
                ShowFavourite(article);
                var stored = await _commonRepo.GetListOfData<FavArticles>(f => f.Id == article.Id);
                var favArticle = new FavArticles { Id = article.Id, ArticleTypeName = article.ArticleTypeName, IsFavArt = article.IsFavArt };
                // Any stored row for the id is updated, otherwise a row is added; either way it
                // carries the new flag and the article's type.
                if (stored.Count != 0)
                {
                    await _commonRepo.UpdateDataAsync(favArticle);
                }
                else
                {
                    await _commonRepo.InsertDataAsync(favArticle);
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnButtonClick));
            }
        }

        /// <summary>
        /// Opens the device's share sheet with the current article's address.
        /// </summary>
        [RelayCommand]
        private async Task ShareAsync()
        {
            try
            {
                if (SelectedArticle != null)
                {
                    // The share sheet gets the article's Url as its link and its Title as the
                    // sheet title; with no article selected nothing opens.
                    await Share.Default.RequestAsync(new ShareTextRequest { Uri = SelectedArticle.Url, Title = SelectedArticle.Title });
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(ShareAsync));
            }
        }
    }
}
