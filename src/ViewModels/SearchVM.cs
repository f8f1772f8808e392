/*
 * Searches the stored articles in memory. The constructor starts one load of the texts, the topics
 * and all articles. Each change of SearchText starts a search that waits for that load, keeps the
 * articles whose combined text contains every typed word, and groups them by article type. A
 * counter lets only the latest search publish. The full groups are kept so a tapped type can pass
 * all its results to the detail page or a view-all listing.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// Search page: the topics list before a search, then the stored articles whose text contains
    /// the typed words, grouped by article type (a few per group, "view all" for the rest).
    /// </summary>
    public partial class SearchVM : ObservableObject
    {
        const int GroupSize = 3;
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        /// <summary>
        /// Every search awaits this one initial load. LoadAsync catches its own errors, so this
        /// task still completes when loading fails, leaving the article list empty.
        /// </summary>
        private readonly Task _loading;
        private List<ArticleAuthor> _articles = new();
        private Dictionary<string, List<ArticleAuthor>> _resultsByType = new();
        /// <summary>
        /// Each search increments this; a search publishes only while it still holds the latest
        /// number.
        /// </summary>
        private int _searchNumber;
        private string _viewall = string.Empty;

        [ObservableProperty] private string searchText = string.Empty;
        [ObservableProperty] private bool isSearchPerformed;
        [ObservableProperty] private bool isSearchNotPerformed = true;
        [ObservableProperty] private string topicsMenuItems = string.Empty;
        [ObservableProperty] private string searchsupporttitle = string.Empty;
        [ObservableProperty] private string searchsupporttext = string.Empty;
        [ObservableProperty] private ObservableCollection<Topics> topicsDetails = new();
        [ObservableProperty] private ObservableCollection<SearchItems> searchListData = new();
        [ObservableProperty] private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        public SearchVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _loading = LoadAsync();
        }

        private async Task LoadAsync()
        {
            try
            {
                var texts = (await _commonRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                TopicsMenuItems = texts.GetValueOrDefault("filtertopicsheadertext");
                Searchsupporttitle = texts.GetValueOrDefault("searchsupporttitle");
                Searchsupporttext = texts.GetValueOrDefault("searchsupporttext");
                _viewall = texts.GetValueOrDefault("viewall");
                TopicsDetails = new ObservableCollection<Topics>((await _commonRepo.GetAllDataAsync<Topics>()).OrderBy(t => t.Order));
                _articles = await ArticleList.LoadAsync(_commonRepo, _ => true);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadAsync));
            }
        }

        /// <summary>
        /// Each change of the text starts a search without waiting for it.
        /// </summary>
        partial void OnSearchTextChanged(string value) => _ = SearchAsync(value);

        /// <summary>
        /// Runs on every change of the text; only the newest search writes its result, and an
        /// empty text shows the topics again.
        /// </summary>
        public async Task SearchAsync(string text)
        {
            // Example: typing "ca" then "cat" starts searches 1 and 2. If search 1 finishes last,
            // its number no longer matches and it returns without writing.
            int number = ++_searchNumber;
            try
            {
                await _loading;
                // Words are split on spaces and each must appear somewhere, ignoring case, so
                // "heat pump" finds articles containing both words in any order.
                var words = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // No words gives an empty dictionary, which clears the results and, below, shows
                // the topics again. Within a group articles stay newest first, and groups are
                // ordered by type name.
                var groups = words.Length == 0 ? new Dictionary<string, List<ArticleAuthor>>() : _articles
                    .Where(a => words.All(w => SearchableText(a).Contains(w, StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(a => a.PublishedDate)
                    .GroupBy(a => a.ArticleTypeName)
                    .OrderBy(g => g.Key)
                    .ToDictionary(g => g.Key, g => g.ToList());
                if (number != _searchNumber) return;
                _resultsByType = groups;
                // Each group shows its first GroupSize articles. A type with 5 matches shows 3
                // with IsViewall true; a type with 3 matches shows all 3 and no view all.
                SearchListData = new ObservableCollection<SearchItems>(groups.Select(g => new SearchItems
                {
                    ArticleTypeName = g.Key,
                    ArticleListData = new ObservableCollection<ArticleAuthor>(g.Value.Take(GroupSize)),
                    Viewall = _viewall,
                    IsViewall = g.Value.Count > GroupSize,
                }));
                IsSearchPerformed = words.Length > 0;
                IsSearchNotPerformed = !IsSearchPerformed;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(SearchAsync));
            }
        }

        /// <summary>
        /// HTML tags in the body are replaced by spaces before matching, so tag names and
        /// attributes are not searched. Fields are joined with spaces so words from neighbouring
        /// fields do not run together.
        /// </summary>
        private static string SearchableText(ArticleAuthor a) =>
            string.Join(" ", a.Title, a.Description, a.MetaKeyWords, a.AuthorName, Regex.Replace(a.Body ?? string.Empty, "<[^>]+>", " "));

        /// <summary>
        /// Keeps every result of the tapped article's type as the list the detail page swipes through.
        /// </summary>
        public Task StoreSelectedItems(string articleTypeName)
        {
            // A null type is looked up as an empty string, and a type missing from the last
            // results gives an empty list.
            ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(
                _resultsByType.GetValueOrDefault(articleTypeName ?? string.Empty) ?? new List<ArticleAuthor>());
            return Task.CompletedTask;
        }

        /// <summary>Opens the listing of one article type, with a back button to the search.</summary>
        [RelayCommand]
        private async Task Viewall(string articleTypeName)
        {
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "articleTypeName", articleTypeName },
                    { "visibleBackBtn", "Search" },
                };
                // Three article types have their own landing pages; every other type goes to
                // ArticlesLandingPage with the same parameters.
                string route = articleTypeName switch
                {
                    "Journals" => nameof(Views.JournalMainLandingPage),
                    "Membership guides" => nameof(Views.MembershipGuideLandingPage),
                    "Membership FAQs" => nameof(Views.MembershipFaqLandingPage),
                    _ => nameof(Views.ArticlesLandingPage),
                };
                await Shell.Current.GoToAsync(route, parameters);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(Viewall));
            }
        }

        /// <summary>The ✕ clears the typed text; with nothing typed it leaves the search.</summary>
        [RelayCommand]
        private async Task CloseSearch()
        {
            try
            {
                // Clearing the text raises OnSearchTextChanged, and the resulting empty search
                // brings the topics back.
                if (!string.IsNullOrEmpty(SearchText))
                    SearchText = string.Empty;
                else
                    await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(CloseSearch));
            }
        }
    }
}
