/*
 * Opens a detail page for the author matching a link once the given view model publishes its
 * author list.
 */
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using System.Linq;
namespace RENVIREL.Views;

public partial class InterestDetailPage : ContentPage
{
    public InterestDetailPage(string url, LinkArticlesVM viewModel, int selectedIndex)
    {
        InitializeComponent();
        // The page's own view model comes from the app's service container; the viewModel
        // parameter is only watched for changes.
        _viewModel = Application.Current.Handler.MauiContext.Services.GetService<InterestDetailVM>();
        viewModel.PropertyChanged += async (sender, args) =>
        {
            if (args.PropertyName == nameof(viewModel.ArticleAuthorListData) && viewModel.ArticleAuthorListData != null)
            {
                var author = viewModel.ArticleAuthorListData.FirstOrDefault(author => author.Url == url);
                // If no author's Url equals the link, no page is pushed.
                if (author == null)
                    return;
                var items = new ObservableCollection<Models.ArticleAuthor>{ author };
                await Navigation.PushAsync(new ArticleDetailPage(items, selectedIndex));
            }
        };
    }
}
