using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The Featured tab: the article that leads each article type (SortOrder 1), listed in
    /// article type order, newest first within a type.
    /// </summary>
    public partial class FeaturedArticleVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        public FeaturedArticleVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            // Not awaited: the list fills in when the data arrives.
            _ = LoadArticleData();
        }

        public async Task LoadArticleData()
        {
            try
            {
                var articles = (await _commonRepo.GetAllDataAsync<DataModels.Articles>())
                    .Where(a => a.SortOrder == 1).ToDictionary(a => a.Id);
                var items = await ArticleList.LoadAsync(_commonRepo, a => articles.ContainsKey(a.Id));
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(items
                    .OrderBy(i => articles[i.Id].ArticleType).ThenByDescending(i => i.PublishedDate));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticleData));
            }
        }
    }
}
