/*
 * Shows a list of articles of the type given by the Shell query parameters, and opens a detail
 * page when an article is tapped. The view model is set by RefreshCollection or, if none exists
 * yet, when the page first appears; "News" is used when no type name is given. Each time, the
 * repository is resolved from a newly built app service provider.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using System.Linq;

namespace RENVIREL.Views;

[QueryProperty(nameof(ArticleTypeName), "articleTypeName")]
[QueryProperty(nameof(Visiblebackbtn), "visibleBackBtn")]
public partial class ArticlesLandingPage : ContentPage
{
    ILogService _errorLog;
    public string ArticleTypeName { get; set; }
    public string Visiblebackbtn { get; set; }

    public ArticlesLandingPage()
    {
        InitializeComponent();
        _errorLog = MauiProgram.CreateMauiApp().Services.GetService<ILogService>();
    }

    public void RefreshCollection(string articleTypeName, string visiblebackbtn)
    {
        ArticleTypeName = articleTypeName;
        // A null or empty name leaves the current view model unchanged. The visiblebackbtn
        // argument goes to the view model but is not stored in Visiblebackbtn.
        if (!string.IsNullOrEmpty(this.ArticleTypeName))
        {
            BindingContext = new ArticlesLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(),
                      _errorLog, this.ArticleTypeName, visiblebackbtn);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs only while no view model exists, so later query values take effect only through
        // RefreshCollection.
        if (this.BindingContext == null)
        {
            if (!string.IsNullOrEmpty(this.ArticleTypeName))
            {
                BindingContext = new ArticlesLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, this.ArticleTypeName, Visiblebackbtn);
            }
            else
            {
                BindingContext = new ArticlesLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, "News", Visiblebackbtn);
            }
        }
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Guards against pushing a second detail page when one is already on top.
            if (!(Shell.Current.CurrentPage is ArticleDetailPage))
            {
                var selectedItem = e.CurrentSelection.FirstOrDefault() as ArticleAuthor;

                if (selectedItem != null)
                {
                    ((CollectionView)sender).SelectedItem = null;
                    var viewModel = this.BindingContext as ArticlesLandingVM;
                    // The detail page gets the whole list plus this position, so it starts at the
                    // tapped article.
                    var currentIndex = viewModel.ArticleAuthorListData.IndexOf(selectedItem);

                    await Navigation.PushAsync(new ArticleDetailPage(viewModel.ArticleAuthorListData, currentIndex)).ConfigureAwait(false);

                }
            }
        }
        catch(Exception ex)
        {
            // This method is async void, so errors are logged here rather than rethrown.
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged));
        }
        
    }
}
