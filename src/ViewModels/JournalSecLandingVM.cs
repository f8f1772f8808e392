/*
 * Lists one journal's articles: the caller passes the journal's Id and name, and the base listing
 * keeps articles whose ParentId equals that Id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>One journal's own articles: those whose ParentId is the journal's Id.</summary>
    public partial class JournalSecLandingVM : ArticleListingVM
    {
        [ObservableProperty]
        private string journalName;

        /// <summary>
        /// Both null arguments go to the base constructor; the filter is supplied later by
        /// LoadJournalArticles.
        /// </summary>
        public JournalSecLandingVM(ICommonRepo commonRepo, ILogService errorLog)
            : base(commonRepo, errorLog, null, null)
        {
        }

        public Task LoadJournalArticles(string id, string name)
        {
            // The name is set before the load starts.
            JournalName = name;
            return LoadArticlesAsync(a => a.ParentId == id);
        }
    }
}
