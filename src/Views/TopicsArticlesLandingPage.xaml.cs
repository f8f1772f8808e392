/*
 * Builds a TopicsArticlesVM from a topic string and opens article details when an item is tapped.
 * The view model is created either by RefreshCollection or on the first appearance that finds no
 * binding context. The topic comes from navigation query values, and a non-null ArticleTypeName
 * replaces TopicsItems. Selection errors are logged, not rethrown.
 */
using RENVIREL.CustomControls;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Services;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

[QueryProperty(nameof(ArticleTypeName), "articleTypeName")]
[QueryProperty(nameof(TopicsItems), "topicsItems")]
[QueryProperty(nameof(Visiblebackbtn), "visibleBackBtn")]

public partial class TopicsArticlesLandingPage : ContentPage
{
    /// <summary>
    /// Resolved once in the constructor and shared by view-model creation and error logging.
    /// </summary>
    private readonly ILogService _errorLog;
    public string TopicsItems { get; set; }
    public string ArticleTypeName { get; set; }
    public string Visiblebackbtn { get; set; }
    public TopicsArticlesLandingPage()
	{
		InitializeComponent();
		_errorLog = MauiProgram.CreateMauiApp().Services.GetService<ILogService>();
     }
    public void RefreshCollection(string articleTypeName, string visiblebackbtn)
    {
        ArticleTypeName = articleTypeName;
        Visiblebackbtn = visiblebackbtn;
        // A non-null article type name overwrites the topicsItems query value, so it takes
        // priority.
        if (ArticleTypeName != null)
            TopicsItems = ArticleTypeName;
        if (!string.IsNullOrEmpty(TopicsItems))
        {
            var _commonRepo = MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>();

            BindingContext = new TopicsArticlesVM(_commonRepo, _errorLog, TopicsItems, Visiblebackbtn);
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Builds the view model only once, so a context already set by RefreshCollection or an
        // earlier appearance is kept.
        if (BindingContext == null)
        {
            if (ArticleTypeName != null)
                TopicsItems = ArticleTypeName;
            if (!string.IsNullOrEmpty(TopicsItems))
            {
                var _commonRepo = MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>();

                BindingContext = new TopicsArticlesVM(_commonRepo, _errorLog, TopicsItems, Visiblebackbtn);
            }

        }
       
    }
    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // The pattern check also skips the second event raised when the selection is cleared
            // below, because CurrentSelection is then empty.
            if(e.CurrentSelection.FirstOrDefault() is ArticleAuthor article)
            {
                ((CollectionView)sender).SelectedItem = null;
                var vm = this.BindingContext as TopicsArticlesVM;
                
                // Passes the whole list together with the tapped item's position to the detail
                // page.
                int selectedIndex = vm.ArticleAuthorListData.IndexOf(article);
                await Navigation.PushAsync(new ArticleDetailPage(vm.ArticleAuthorListData,selectedIndex));

            }
        }
        catch (Exception ex)
        {
            // The page's type name and the handler name are logged with the exception.
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged));
        }
    }
}
