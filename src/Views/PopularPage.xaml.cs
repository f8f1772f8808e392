/*
 * Shows popular article-author entries and opens a detail page when one is tapped. The constructor
 * gets a log service and the view model from the app's services, and the view model becomes the
 * binding context. The tap handler finds the item's position in the view model's list and pushes
 * the detail page, logging any exception.
 */
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.Interfaces;
using RENVIREL.Models;

namespace RENVIREL.Views;

public partial class PopularPage : ContentView
{
    private readonly ILogService _errorLog;
    public PopularPage()
    {
        InitializeComponent();
        var services = MauiProgram.CreateMauiApp().Services;
        _errorLog = services.GetService<ILogService>();
        BindingContext = services.GetService<PopularPageVM>();
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (e.CurrentSelection.FirstOrDefault() is ArticleAuthor articleauthor)
            {
                ((CollectionView)sender).SelectedItem = null;
                var viewModel = this.BindingContext as PopularPageVM;
                var index = viewModel.ArticleAuthorListData.IndexOf(articleauthor);
                // The full list is passed with the tapped item's index, not just the item.
                await Navigation.PushAsync(new ArticleDetailPage(viewModel.ArticleAuthorListData, index));
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged));
        }
    }
}
