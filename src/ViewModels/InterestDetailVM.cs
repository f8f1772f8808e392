using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// InterestDetailPage's view model (a related article): the same reading jobs as ArticleDetailVM.
    /// </summary>
    public partial class InterestDetailVM : ArticleDetailVM
    {
        public InterestDetailVM(ICommonRepo commonRepo, ILogService logService) : base(commonRepo, logService)
        {
        }
    }
}
