/*
 * Lists the favourite articles. The constructor starts LoadAsync without awaiting it; LoadAsync
 * reads the empty-list text, gathers the ids of FavArticles rows flagged favourite, builds their
 * cards through ArticleList and orders them by the sort and filter saved under "Favourites".
 * Delete clears a card's flag in the store and takes the card off the list. Both update the empty
 * message's visibility from the card count.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views.SortFilter;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// Favourites page: the articles marked favourite (FavArticles.IsFavArt) as cards, in the saved
    /// sort/filter order for "Favourites", with a remove button and a message when none are left.
    /// </summary>
    public partial class EditFavouritesVM : ObservableObject
    {
        /// <summary>
        /// The name the sort and filter choices for this page are saved under, given both to
        /// ApplySortFilterAsync and to the popup.
        /// </summary>
        public const string ArticleTypeName = "Favourites";
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty] private ObservableCollection<ArticleAuthor> articleAuthorListData = new();
        [ObservableProperty] private bool visiblefavouritedmessage;
        [ObservableProperty] private string noarticlesfavouritedmessage = string.Empty;

        public EditFavouritesVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _ = LoadAsync();
        }

        private async Task LoadAsync()
        {
            try
            {
                // ToDictionary throws on a repeated key, which goes to the log below and leaves
                // the list empty.
                var texts = (await _commonRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                Noarticlesfavouritedmessage = texts.GetValueOrDefault("noarticlesfavouritedmessage");
                var favourites = (await _commonRepo.GetListOfData<FavArticles>(f => f.IsFavArt)).Select(f => f.Id).ToHashSet();
                var cards = await ArticleList.LoadAsync(_commonRepo, a => favourites.Contains(a.Id));
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(await ArticleList.ApplySortFilterAsync(_commonRepo, cards, ArticleTypeName));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadAsync));
            }
            // Runs after the catch as well, so a failed load still shows the empty message.
            Visiblefavouritedmessage = ArticleAuthorListData.Count == 0;
        }

        /// <summary>Opens the sort/filter popup on its "Sort" or "Filter" tab for the favourites.</summary>
        [RelayCommand]
        private void SortFilter(string sortfilterType)
        {
            Shell.Current.CurrentPage.ShowPopup(new SortFilterPage(sortfilterType, ArticleTypeName));
        }

        /// <summary>Takes the article off the favourites (its FavArticles row is kept with IsFavArt false).</summary>
        [RelayCommand]
        private async Task Delete(ArticleAuthor article)
        {
            if (article == null) return;
            try
            {
                // Looked up by the article's id; with no stored row nothing is written, yet the
                // card is still removed.
                var favourite = await _commonRepo.GetSingleDataAsync<FavArticles>(article.Id);
                if (favourite != null)
                {
                    favourite.IsFavArt = false;
                    await _commonRepo.UpdateDataAsync(favourite);
                }
                ArticleAuthorListData.Remove(article);
                Visiblefavouritedmessage = ArticleAuthorListData.Count == 0;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(Delete));
            }
        }
    }
}
