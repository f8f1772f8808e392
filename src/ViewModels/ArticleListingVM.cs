using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views.SortFilter;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// What the type, topic and journal listings share: the cards, the header shown (menu header,
    /// or the back header when opened from Search), the empty-list message and Sort/Filter.
    /// </summary>
    public abstract partial class ArticleListingVM : ObservableObject
    {
        protected readonly ICommonRepo _commonRepo;
        protected readonly ILogService _errorLog;
        // The name the saved sort and filter choices are kept under: the article type or topic.
        private readonly string _sortFilterName;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        [ObservableProperty]
        private bool isvisibleMainPage;

        [ObservableProperty]
        private bool isVisibleBackPage;

        [ObservableProperty]
        private bool visiblefavouritedmessage;

        [ObservableProperty]
        private string noarticlesfavouritedmessage;

        protected ArticleListingVM(ICommonRepo commonRepo, ILogService errorLog, string sortFilterName, string visiblebackbtn)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _sortFilterName = sortFilterName;
            IsVisibleBackPage = visiblebackbtn == "Search";
            IsvisibleMainPage = !IsVisibleBackPage;
        }

        /// <summary>Fills the list with the matching articles, newest first, then applies the saved sort and filter.</summary>
        protected async Task LoadArticlesAsync(Func<Articles, bool> predicate)
        {
            try
            {
                var texts = (await _commonRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                Noarticlesfavouritedmessage = texts.GetValueOrDefault("noarticlesmessage");
                var items = (await ArticleList.LoadAsync(_commonRepo, predicate)).OrderByDescending(i => i.PublishedDate).ToList();
                if (_sortFilterName != null)
                    items = await ArticleList.ApplySortFilterAsync(_commonRepo, items, _sortFilterName);
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(items);
                Visiblefavouritedmessage = items.Count == 0;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticlesAsync));
            }
        }

        /// <summary>
        /// Opens the Sort or Filter pane (the parameter) of the sort and filter popup for this
        /// listing; a listing opened from Search is refreshed in place on Done.
        /// </summary>
        [RelayCommand]
        private void SortFilter(string sortFilterType)
        {
            Shell.Current.CurrentPage.ShowPopup(new SortFilterPage(sortFilterType, _sortFilterName, IsVisibleBackPage));
        }
    }
}
