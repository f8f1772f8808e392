/*
 * Lists the articles tied to one topic. The title passed in is matched against Topics to get topic
 * Ids. Those Ids select article Ids from TopicsArticleRelations, and that set filters the base
 * class's article load. The constructor does not await this, so the list fills in later.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>The articles related to one topic (by its title) through TopicsArticleRelations.</summary>
    public partial class TopicsArticlesVM : ArticleListingVM
    {
        [ObservableProperty]
        private string topicsArticleTitle;

        public TopicsArticlesVM(ICommonRepo commonRepo, ILogService errorLog, string topic, string visiblebackbtn)
            : base(commonRepo, errorLog, topic, visiblebackbtn)
        {
            // The title is shown as given, even if no topic matches it.
            TopicsArticleTitle = topic;
            // Not awaited: the list fills in when the data arrives.
            _ = LoadTopicArticles(topic);
        }

        private async Task LoadTopicArticles(string topic)
        {
            try
            {
                // Several topics may share the same title, and the Ids of all of them are kept. No
                // match gives an empty set and so an empty list.
                var topicIds = (await _commonRepo.GetAllDataAsync<Topics>()).Where(t => t.Title == topic).Select(t => t.Id).ToHashSet();
                var articleIds = (await _commonRepo.GetAllDataAsync<TopicsArticleRelations>())
                    .Where(r => topicIds.Contains(r.ObjectId)).Select(r => r.ArticleId).ToHashSet();
                // The filter runs inside the base ArticleListingVM, which receives only this
                // predicate.
                await LoadArticlesAsync(a => articleIds.Contains(a.Id));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadTopicArticles));
            }
        }
    }
}
