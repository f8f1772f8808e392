/*
 * Shows one journal's articles. The journal id and name arrive as Shell query parameters, which
 * Shell sets after the constructor has run. Loading is therefore done in OnAppearing, once only.
 * Tapping an article pushes JournalDetailPage with the whole list and the tapped article's
 * position.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

/// <summary>One journal's own articles, reached from JournalMainLandingPage with ?id=&amp;name=.</summary>
[QueryProperty(nameof(JournalId), "id")]
[QueryProperty(nameof(JournalTitle), "name")]
public partial class JournalSecLandingPage : ContentPage
{
    private readonly ILogService _errorLog;
    public string JournalId { get; set; }
    public string JournalTitle { get; set; }

    public JournalSecLandingPage()
    {
        InitializeComponent();
        // The logger and the view model are both resolved from the services of
        // MauiProgram.CreateMauiApp().
        var services = MauiProgram.CreateMauiApp().Services;
        _errorLog = services.GetService<ILogService>();
        BindingContext = services.GetService<JournalSecLandingVM>();
    }

    /// <summary>
    /// JournalId and JournalTitle are read here rather than in the constructor, because the query
    /// properties are not set yet when the constructor runs.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Loaded once; returning from an article keeps the list.
        if (BindingContext is JournalSecLandingVM vm && vm.JournalName == null)
            await vm.LoadJournalArticles(JournalId, JournalTitle);
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Clearing the selection raises this again with nothing selected, which is skipped.
            if (e.CurrentSelection.FirstOrDefault() is ArticleAuthor item)
            {
                ((CollectionView)sender).SelectedItem = null;
                var vm = (JournalSecLandingVM)BindingContext;
                // IndexOf makes the detail page open at the tapped article. For example, tapping
                // the third article passes index 2.
                await Navigation.PushAsync(new JournalDetailPage(vm.ArticleAuthorListData, vm.ArticleAuthorListData.IndexOf(item)));
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged));
        }
    }
}
