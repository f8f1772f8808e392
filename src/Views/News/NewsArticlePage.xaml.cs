using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.News;

public partial class NewsArticlePage : ContentView
{
    #region Constructor
    private readonly ILogService _errorLog;
    public NewsArticlePage()
	{
		InitializeComponent();

		// Get VM from the MauiProgram.CreateMauiApp().Services
		var services = MauiProgram.CreateMauiApp().Services;
		_errorLog = services.GetService<ILogService>();
		BindingContext = services.GetService<NewsArticleVM>();
	}
    #endregion


    #region Default Event Handling
    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Get the selected item
            var selectedItem = e.CurrentSelection.FirstOrDefault() as Models.ArticleAuthor;

            // Null when the selection was cleared, which also raises this event.
            if (selectedItem != null)
            {
                // Clear the selection to allow selecting the same item multiple times.
                ((CollectionView)sender).SelectedItem = null;

                // The same list instance is passed on, so the detail page reads the current items.
                NewsArticleVM viewModel = BindingContext as NewsArticleVM;

                // Find the index of the tapped item
                var index = viewModel.ArticleAuthorListData.IndexOf(selectedItem);

                // Navigate to the ArticleDetailPage with the list and the starting index
                await Navigation.PushAsync(new ArticleDetailPage(viewModel.ArticleAuthorListData, index));
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "OnSelectionChanged");
        }
    }
    #endregion
}
