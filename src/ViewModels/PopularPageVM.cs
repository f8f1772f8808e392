using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The Popular tab: the articles that have page views (Popular table), most viewed first.
    /// </summary>
    public partial class PopularPageVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        public PopularPageVM(ICommonRepo commonRepo, ILogService errorLog)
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
                // Popular has no primary key, so an article may have more than one row.
                var views = (await _commonRepo.GetAllDataAsync<Popular>())
                    .GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.Max(p => p.PageViews));
                var items = await ArticleList.LoadAsync(_commonRepo, a => views.ContainsKey(a.Id));
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(items.OrderByDescending(i => views[i.Id]));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticleData));
            }
        }
    }
}
