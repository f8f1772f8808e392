/*
 * Shows one FAQ article with its author, a favourite toggle and up to three related articles.
 * Navigation passes the article under the "ArticleItem" key. Setting Article starts two unawaited
 * loads. One copies the article fields and looks up the author. The other reads the button labels
 * from Dictionaries, picks the favourite label from FavArticles by Id, then fills the related list
 * from MetaKeyWords. Tapping a related article navigates to the same page with that article, so
 * its view model runs the same sequence.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels;

[QueryProperty(nameof(Article), "ArticleItem")]

public partial class FAQsDetailVM : ObservableObject
{
    /// <summary>
    /// All store reads and writes in this class go through this repository: Dictionaries labels,
    /// FavArticles, Articles, AuthorArticleRelations and Authors.
    /// </summary>
    private readonly ICommonRepo _commonRepo;
    /// <summary>
    /// Receives the exceptions caught by the load and navigation methods, tagged with the class and
    /// method name.
    /// </summary>
    private readonly ILogService _errorLog;

    [ObservableProperty]
    private ObservableCollection<Article> articleListData;
    [ObservableProperty]
    private string title;
    [ObservableProperty]
    private string id;
    [ObservableProperty]
    private string date;
    [ObservableProperty]
    private string authorName;
    [ObservableProperty]
    private string subtitle;
    [ObservableProperty]
    private string description;
    [ObservableProperty]
    private string body;
    /// <summary>
    /// Label shown when the article is not a favourite; SelectionFavourites holds whichever of this
    /// and RemoveFavourites is currently on the button.
    /// </summary>
    [ObservableProperty]
    private string addFavourites;
    [ObservableProperty]
    private string articleImage;
    [ObservableProperty]
    private string shareArticle;
    [ObservableProperty]
    private string interestArticle;
    [ObservableProperty]
    private string metaKeyWords;
    [ObservableProperty]
    private string articleTypeName;
    [ObservableProperty]
    private string removeFavourites;
    /// <summary>
    /// Current button text; OnButtonClick compares it with AddFavourites to decide the new state,
    /// so it must exactly equal one of the two labels.
    /// </summary>
    [ObservableProperty]
    private string selectionFavourites;

    /// <summary>
    /// Backing field for Article; it is written only through SetProperty, so the change
    /// notification and both loads fire together.
    /// </summary>
    private Article article;
    public ICommand ItemTappedCommand { get; }
    public ICommand ButtonCommand { get; }

    public FAQsDetailVM(ICommonRepo commonRepo, ILogService logService )
    {
        // Each related-article tap passes the tapped Article to OnItemTapped.
        ItemTappedCommand = new RelayCommand<Article>(OnItemTapped);
        ButtonCommand = new Command(OnButtonClick);
         _commonRepo = commonRepo;    
         _errorLog = logService;
        // Starts empty so the related-articles binding has a collection before LoadArticlesAsync
        // replaces it.
        ArticleListData = new ObservableCollection<Article>();
    }

    public Article Article
    {
        get => article;
        set
        {
            // SetProperty returns false when the same article is assigned again, so the author
            // lookup, favourite state and related list only rerun for a different article. The
            // article arrives through navigation after the constructor, and UpdateArticleDetailsAsync
            // sets Id and MetaKeyWords before its first await, so the loading below reads them.
            if (SetProperty(ref article, value))
            {
                UpdateArticleDetailsAsync();
                LoadContentDetailsAsync();
            }
        }
    }

    /// <summary>
    /// This runs when an article is passed in, without being awaited. Failures are logged here
    /// because async void lets nothing reach a caller.
    /// </summary>
    private async void LoadContentDetailsAsync()
    {
        try
        { 
            // Only these four label keys are read.
            var contentDetails = await _commonRepo.GetListOfData<Dictionaries>(d => d.Key == "articleaddtofavouritesbuttontext" || d.Key == "sharethis" || d.Key == "relatedarticlesheadertitle" || d.Key == "articleremovefromfavouritesbuttontext");
            // ToDictionary throws on a repeated key, and the indexers below throw when a key is
            // missing; either failure goes to the catch and leaves the labels and favourite state
            // unset.
            var detailsDictionary = contentDetails.ToDictionary(d => d.Key, d => d.Value);
            AddFavourites = detailsDictionary["articleaddtofavouritesbuttontext"];
            RemoveFavourites = detailsDictionary["articleremovefromfavouritesbuttontext"];
            ShareArticle = detailsDictionary["sharethis"];
            InterestArticle = detailsDictionary["relatedarticlesheadertitle"];

            var storedFavourites = await _commonRepo.GetListOfData<FavArticles>(d => d.Id == Id);
            // Only a stored row with IsFavArt true shows the remove label; no row, or any other
            // value, shows the add label.
            if ((storedFavourites.Count != 0) && (storedFavourites[0].IsFavArt == true))
            {
                SelectionFavourites = RemoveFavourites;
            }
            else
            {
                SelectionFavourites = AddFavourites;
            }
            // This runs after the labels are set, and the related list depends on MetaKeyWords.
            await LoadArticlesAsync();
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentDetailsAsync));
        }
    }

    private async Task LoadArticlesAsync()
    {
        try
        {
            // Reads articles of every type, since no type filter is applied, so related items are
            // not limited to FAQs.
            var allData = await _commonRepo.GetAllDataAsync<Articles>();
            string metaKeyWords = MetaKeyWords ?? string.Empty;
            // Example: "solar, wind,,tips" splits to "solar", "wind" and "tips"; a null or empty
            // MetaKeyWords gives no keywords, so nothing matches and the list ends up empty.
            List<string> keywordsList = metaKeyWords.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                                .Select(k => k.Trim())
                                                .ToList();

            // Image names are resolved against the MediaFiles folder under app data.
            string imageDirectory = Path.Combine(FileSystem.AppDataDirectory, "MediaFiles");
            // The match is an ordinal, case-sensitive substring test against any keyword. It keeps
            // the first three matches in store order, skips articles with no keywords and leaves a
            // null image as null.
            var likeData = allData.Where(item => keywordsList.Any(keyword => item.Metakeywords?.Contains(keyword, StringComparison.Ordinal) == true)).Take(3).Select(item => new Article
                {
                    Id = item.Id,
                    Title = item.Title,
                    MetaKeyWords = item.Metakeywords,
                    Description = item.Metadescription,
                    Body = item.Body,
                    PublishedDate = item.Date,
                    Image = item.Image != null ? Path.Combine(imageDirectory, item.Image) : null
                });
            // Replacing the whole collection raises one change for ArticleListData, so the bound
            // list refreshes at once.
            ArticleListData = new ObservableCollection<Article>(likeData);



        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticlesAsync));
        }
    }

    private async void UpdateArticleDetailsAsync()
    {
        try 
        { 
            // A null article leaves every displayed field as it was.
            if (Article != null)
            {
                Title = Article.Title;
                Id = Article.Id;
                Date = Article.FormattedPublishedDate;
                Description = Article.Description;
                Body = Article.Body;
                MetaKeyWords = Article.MetaKeyWords;
                ArticleImage = Article.Image;
                // Loads all relations and takes the first whose ArticleId equals this article's
                // Id; its ObjectId is the key passed to GetSingleDataAsync for the author.
                var authorRelations = await _commonRepo.GetAllDataAsync<AuthorArticleRelations>();
                string objectId = authorRelations.FirstOrDefault(x => x.ArticleId == Article.Id)?.ObjectId;
                if (objectId != null)
                {
                    var authorDetails = await _commonRepo.GetSingleDataAsync<Authors>(objectId);
                    AuthorName = authorDetails.Name;
                    Subtitle = authorDetails.Subtitle;
                }
                else
                {
                    // With no relation, the author fields are cleared rather than left over from a
                    // previous article.
                    AuthorName = "";
                    Subtitle = "";
                }
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(UpdateArticleDetailsAsync));
        }
    }

    private async void OnItemTapped(Article article)
    {
        try 
        { 
            // Pushes another FAQsDetailPage; the dictionary key must match the QueryProperty name
            // "ArticleItem" for the target view model's Article setter to run.
            await Shell.Current.GoToAsync("FAQsDetailPage", true, new Dictionary<string, object>
             {
                 { "ArticleItem", article }
            });
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnItemTapped));
        }
    }

    private async void OnButtonClick()
    {
        // _isClicked becomes true when the button currently shows the add label, meaning this tap
        // marks the article as a favourite.
        if (SelectionFavourites == AddFavourites)
        {
            _isClicked = true;
        }
        else
        {
            _isClicked = false;
        }
        // The label flips before the store is read, so the button changes at once.
        SelectionFavourites = _isClicked ? RemoveFavourites : AddFavourites;
        // The stored row, not the label, decides the value written: an existing row has IsFavArt
        // inverted, so a stored true is written back as false.
        var storedFavourites = await _commonRepo.GetListOfData<FavArticles>(d => d.Id == Id);
        if ((storedFavourites.Count != 0))
        {
            if (storedFavourites[0].IsFavArt == true)
            {
                // The update writes a fresh object with only Id, ArticleTypeName and IsFavArt set,
                // with ArticleTypeName fixed to "FAQ".
                FavArticles favArticle = new FavArticles
                {
                    Id = Id,
                    ArticleTypeName = "FAQ",
                    IsFavArt = false
                };
                await _commonRepo.UpdateDataAsync<FavArticles>(favArticle);
            }
            else
            {
                FavArticles favArticle = new FavArticles
                {
                    Id = Id,
                    ArticleTypeName = "FAQ",
                    IsFavArt = true
                };
                await _commonRepo.UpdateDataAsync<FavArticles>(favArticle);
            }
        }
        else
        {
            // The first tap on an article with no stored row inserts it as a favourite.
            FavArticles favArticle = new FavArticles
            {
                Id = Id,
                ArticleTypeName = "FAQ",
                IsFavArt = true
            };
            await _commonRepo.InsertDataAsync<FavArticles>(favArticle);
        }

    }

    /// <summary>
    /// Read only within OnButtonClick, right after it is set there.
    /// </summary>
    private bool _isClicked;

}
