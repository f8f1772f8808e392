using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// EditFavouritesDetailPage's view model (a favourite article): the same reading jobs as
    /// ArticleDetailVM. scrollView is the page's carousel.
    /// </summary>
    public partial class EditFavouritesDetailVM : ArticleDetailVM
    {
        public CarouselView scrollView;

        public EditFavouritesDetailVM(ICommonRepo commonRepo, ILogService logService) : base(commonRepo, logService)
        {
        }
    }
}
