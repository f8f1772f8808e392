using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>The articles of one type (News, Case Study, FAQ, Guide, Video).</summary>
    public partial class ArticlesLandingVM : ArticleListingVM
    {
        [ObservableProperty]
        private string articleTypeNameHeader;

        public ArticlesLandingVM(ICommonRepo commonRepo, ILogService errorLog, string articleTypeName, string visiblebackbtn)
            : base(commonRepo, errorLog, articleTypeName, visiblebackbtn)
        {
            ArticleTypeNameHeader = articleTypeName;
            // Not awaited: the list fills in when the data arrives.
            _ = LoadArticlesAsync(a => a.ArticleTypeName == articleTypeName);
        }
    }
}
