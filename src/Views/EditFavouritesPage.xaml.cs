/*
 * Opens a detail page for the author tapped in a list, passing the whole list and the tapped
 * item's position, and logs any failure. The view model and log service come from a freshly built
 * app each time the page appears.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace RENVIREL.Views;

public partial class EditFavouritesPage : ContentPage
{
    ILogService _errorLog;

    public EditFavouritesPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A new app is built on every appearance, so the binding context and log service are
        // replaced each time.
        var services = MauiProgram.CreateMauiApp().Services;
        _errorLog = services.GetService<ILogService>();
        BindingContext = services.GetService<EditFavouritesVM>();
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Clearing SelectedItem raises this handler again with an empty selection, which this
            // check skips.
            if (e.CurrentSelection.FirstOrDefault() is ArticleAuthor articleAuthor)
            {
                ((CollectionView)sender).SelectedItem = null;

                var viewModel = BindingContext as EditFavouritesVM;

                if (viewModel?.ArticleAuthorListData == null)
                {
                    throw new Exception("ArticleAuthorListData is null");
                }

                // An author not found in the list gives -1, which the range check rejects.
                int index = viewModel.ArticleAuthorListData.IndexOf(articleAuthor);
                if (index < 0 || index >= viewModel.ArticleAuthorListData.Count)
                {
                    throw new Exception("Selected index is out of range.");
                }
                await Navigation.PushAsync(new EditFavouritesDetailPage(viewModel.ArticleAuthorListData, index));
            }
        }
        catch (Exception er)
        {
            // The log service is null until OnAppearing has run.
            _errorLog?.InsertErrorLogAsync(er, GetType().Name, nameof(OnSelectionChanged));
        }
        finally
        {
            if (sender is CollectionView collectionView)
            {
                collectionView.SelectedItem = null;
            }
        }
    }
}
