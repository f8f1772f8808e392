#if ANDROID
using Android.Content;
using Android.Media;
using Android.Views;
#endif
using RENVIREL.ViewModels;
namespace RENVIREL.Views;

public partial class ArticleDetailPage : ContentPage
{
    public ArticleDetailPage()
	{
		InitializeComponent();
        BindingContext = _viewModel = new ArticleDetailVM();
    }

    private void TapGestureRecognizer_NavigatingFrom(object sender, NavigatingFromEventArgs e)
    {
    }
}
