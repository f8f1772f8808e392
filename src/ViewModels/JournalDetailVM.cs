using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// JournalDetailPage's view model: the same reading jobs as ArticleDetailVM.
    /// </summary>
    public partial class JournalDetailVM : ArticleDetailVM
    {
        public JournalDetailVM(ICommonRepo commonRepo, ILogService logService) : base(commonRepo, logService)
        {
        }
    }
}
