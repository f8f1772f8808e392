/*
 * Loads all FAQ articles, newest first, and all authors into bindable collections for the FAQ
 * landing list. Loading starts from the constructor without being awaited. Each article body is
 * wrapped in a full HTML document with an inline style sheet so it can be rendered as a page.
 * Failures during loading are logged rather than thrown.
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
    public partial class FAQsLandingVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private ObservableCollection<Article> articleListData;
        [ObservableProperty]
        private ObservableCollection<Author> authorListData;

        public ICommand ItemTappedCommand { get; }

        public FAQsLandingVM(ICommonRepo commonRepo, ILogService logService)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;        
            // Not awaited: the method runs up to its first await here, and later assignments to
            // ArticleListData and AuthorListData reach the bindings through change notifications;
            // ItemTappedCommand is assigned only after this call.
            LoadArticleData();
            // AsyncRelayCommand passes the tapped Article to OnItemTapped.
            ItemTappedCommand = new AsyncRelayCommand<Article>(OnItemTapped);
        }

        public async Task LoadArticleData()
        {
            try 
            { 
                // Keeps only rows whose ArticleTypeName is exactly "FAQ", sorted by Date
                // descending so the newest comes first.
                var allData = (await _commonRepo.GetAllDataAsync<Articles>()).Where(x => x.ArticleTypeName == "FAQ").OrderByDescending(x => x.Date).ToList();
                // These sizes and colours apply to every body in the list, since each one gets the
                // same style block.
                var style = "<style>body{font-size:14px;font-family:'Arial',sans-serif;}" +
                "a{color:#17365d;}p,h2,h3{margin:0;padding-left:20px;text-indent:0;}" +
                "ol{margin:0;padding-left:25px;text-indent:0;}p{margin-bottom:15px;}ul li a{color:black;text-decoration:none;}" +
                "h2{color:#17365D;font-size:28px;margin-bottom:19px;}h3{color:#17365d;font-weight:700;font-size:24px;margin-bottom:19px;}" +
                "h4{color:#17365d;margin-bottom:19px;font-size:22px;}ol{list-style-type:decimal;}ol li::marker{color:#e1161f;}" +
                "li{font-family:'Arial',sans-serif;color:initial;margin-bottom:12px;}ul{list-style-type:disc;margin:10px;padding-left:10px;text-indent:0;}ul li::marker{color:#e1161f;}" +
                "strong{font-size:12px;font-weight:bold;}p strong a{color:black;font-weight:bold;text-decoration:none;}</style>";
                // Example: a body "<p>Hi</p>" becomes
                // "<html><head><style>…</style></head><body><p>Hi</p></body></html>".
                string htmlStart = @"<html><head>" + style + @"</head><body>";
                string htmlEnd = @"</body></html>";

                string imageDirectory = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles");
                // Image names are resolved against the MediaFiles folder under app data, and a
                // null image stays null; each call replaces the collection rather than adding to
                // it.
                ArticleListData = new ObservableCollection<Article>(allData.Select(item => new Article
                {
                    Id = item.Id,
                    ParentId = item.ParentId,
                    Title = item.Title,
                    MetaKeyWords = item.Metakeywords,
                    Body = htmlStart + item.Body + htmlEnd,
                    PublishedDate = item.Date,
                    Image = item.Image != null ? Path.Combine(imageDirectory, item.Image) : null
                }));
                // Authors load after the articles, unfiltered and in store order, so a failure
                // here leaves the already assigned articles in place.
                var allAuthorsData = await _commonRepo.GetAllDataAsync<Authors>();
                AuthorListData = new ObservableCollection<Author>(allAuthorsData.Select(item => new Author
                {
                    AuthorId = item.AuthorId,
                    Name = item.Name,
                    Subtitle = item.Subtitle
                }));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticleData));
            }
        }

        private async Task OnItemTapped(Article article)
        {

        }


    }
}
