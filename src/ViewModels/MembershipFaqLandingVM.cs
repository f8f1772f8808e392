using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The cards of one article type for MembershipFaqLandingPage; the type is also the name the
    /// sort and filter choices are kept under, so Done refreshes this page in place.
    /// </summary>
    public partial class MembershipFaqLandingVM : ArticleListingVM
    {
        [ObservableProperty]
        private string articleTypeNameHeader;

        public MembershipFaqLandingVM(ICommonRepo commonRepo, ILogService errorLog, string articleTypeName)
            : base(commonRepo, errorLog, articleTypeName, null)
        {
            ArticleTypeNameHeader = articleTypeName;
            LoadArticlesAsync(a => a.ArticleTypeName == articleTypeName);
        }
    }
}
