using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// Loads the stored articles of one type, so a link in an article's body can be matched to an
    /// article by its address. Isloading stays true until ArticleAuthorListData is filled.
    /// </summary>
    public partial class LinkArticlesVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData;
        [ObservableProperty]
        private bool isloading = true;

        public LinkArticlesVM(ICommonRepo commonRepo, ILogService logService, string articleTypeName)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;
            LoadArticlesAsync(articleTypeName);
        }

        private async void LoadArticlesAsync(string articleTypeName)
        {
            try
            {
                var cards = await ArticleList.LoadAsync(_commonRepo, a => a.ArticleTypeName == articleTypeName);
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(cards);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticlesAsync));
            }
            finally
            {
                Isloading = false;
            }
        }
    }
}
