using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views.SortFilter;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The article cards of one type for MembershipFaqLandingPage, in the saved sort and filter.
    /// </summary>
    public partial class MembershipFaqLandingVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        private readonly string _articleTypeName;

        [ObservableProperty]
        private string articleTypeNameHeader;

        [ObservableProperty]
        private bool visiblefavouritedmessage;

        [ObservableProperty]
        private string noarticlesfavouritedmessage;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        public ICommand SortFilterCommand { get; }

        public MembershipFaqLandingVM(ICommonRepo commonRepo, ILogService errorLog, string articleTypeName)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _articleTypeName = articleTypeName;
            ArticleTypeNameHeader = articleTypeName;
            SortFilterCommand = new RelayCommand<string>(OnSortFilter);
            LoadArticlesAsync();
        }

        private async Task LoadArticlesAsync()
        {
            try
            {
                var cards = await ArticleList.LoadAsync(_commonRepo, a => a.ArticleTypeName == _articleTypeName);
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(await ArticleList.ApplySortFilterAsync(_commonRepo, cards, _articleTypeName));
                Visiblefavouritedmessage = ArticleAuthorListData.Count == 0;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadArticlesAsync");
            }
        }

        /// <summary>
        /// "Sort" or "Filter" opens the sort and filter popup on that tab for this list's type.
        /// </summary>
        private void OnSortFilter(string sortfilterType)
        {
            Application.Current.MainPage.ShowPopup(new SortFilterPage(sortfilterType) { ArticleTypeName = _articleTypeName });
        }
    }
}
