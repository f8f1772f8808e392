/*
 * Builds the My News feed from the stored choices. The chosen interest and topic Ids are matched
 * against their article relation tables, and the related article Ids are pooled. ArticleList then
 * loads those articles into one list, newest first. Loading starts from the constructor and
 * replaces the whole collection when it finishes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The My News feed: the articles related to any chosen interest (NewsInterests) or chosen
    /// topic (NewsTopicsItems), newest first.
    /// </summary>
    public partial class NewsArticleVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private ObservableCollection<ArticleAuthor> articleAuthorListData = new();

        public NewsArticleVM(ICommonRepo commonRepo, ILogService errorLog)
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
                var interests = await NewsChoices.ChosenIdsAsync<NewsInterests>(_commonRepo);
                var topics = await NewsChoices.ChosenIdsAsync<NewsTopicsItems>(_commonRepo);
                // The two relation queries are concatenated into one HashSet, so an article linked
                // through both an interest and a topic is kept once. For example, interest links
                // {1,2} and topic links {2,3} give {1,2,3}. With nothing chosen the set is empty
                // and the feed empties.
                var articleIds = (await _commonRepo.GetAllDataAsync<InterestsArticleRelations>())
                    .Where(r => interests.Contains(r.ObjectId)).Select(r => r.ArticleId)
                    .Concat((await _commonRepo.GetAllDataAsync<TopicsArticleRelations>())
                    .Where(r => topics.Contains(r.ObjectId)).Select(r => r.ArticleId)).ToHashSet();
                var items = await ArticleList.LoadAsync(_commonRepo, a => articleIds.Contains(a.Id));
                ArticleAuthorListData = new ObservableCollection<ArticleAuthor>(items.OrderByDescending(i => i.PublishedDate));
            }
            catch (Exception ex)
            {
                // A failure is logged and leaves the earlier list in place.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadArticleData));
            }
        }
    }
}
