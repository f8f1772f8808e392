using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The journals: every Journals article that is not itself part of another journal (an
    /// article whose ParentId is a journal's Id belongs to that journal's own page).
    /// </summary>
    public partial class JournalMainLandingVM : ArticleListingVM
    {
        public const string JournalsTypeName = "Journals";

        public JournalMainLandingVM(ICommonRepo commonRepo, ILogService errorLog, string visiblebackbtn)
            : base(commonRepo, errorLog, JournalsTypeName, visiblebackbtn)
        {
            // Not awaited: the list fills in when the data arrives.
            _ = LoadJournals();
        }

        private async Task LoadJournals()
        {
            try
            {
                var journalIds = (await _commonRepo.GetAllDataAsync<Articles>())
                    .Where(a => a.ArticleTypeName == JournalsTypeName).Select(a => a.Id).ToHashSet();
                await LoadArticlesAsync(a => a.ArticleTypeName == JournalsTypeName && !journalIds.Contains(a.ParentId));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadJournals));
            }
        }
    }
}
