/*
 * Lists articles of one type and opens the detail page for a tapped item. The view model is built
 * by RefreshCollection, or on first appearance, which falls back to "News" when no type was set.
 * Selecting an item pushes ArticleDetailPage with the whole list and that item's index.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using RENVIREL.Utility;

namespace RENVIREL.Views;

[QueryProperty(nameof(ArticleTypeName), "articleTypeName")]
public partial class MembershipGuideLandingPage : ContentPage
{
    private readonly ILogService _errorLog;

    public string ArticleTypeName { get; set; }

    public MembershipGuideLandingPage()
    {
        InitializeComponent();
        // The log service is resolved once here and shared by every view model this page builds
        // and by the selection error handler.
        _errorLog = MauiProgram.CreateMauiApp().Services.GetService<ILogService>();
    }

    public void RefreshCollection(string articleTypeName)
    {
        this.ArticleTypeName = articleTypeName;
        if (!string.IsNullOrEmpty(this.ArticleTypeName))
        {
            // This replaces any existing view model, so each call reloads for the new type; a null
            // or empty name keeps the current one.
            this.BindingContext = new MembershipGuideLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, this.ArticleTypeName);
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A view model set earlier by RefreshCollection is kept, so appearing again does not
        // rebuild it.
        if (this.BindingContext == null)
        {
            if (!string.IsNullOrEmpty(this.ArticleTypeName))
            {
                this.BindingContext = new MembershipGuideLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, this.ArticleTypeName);
            }
            else
            {
                this.BindingContext = new MembershipGuideLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, "News");
            }
        }
    }
    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Clearing the selection below raises this handler again with no item, so article is
            // null and nothing happens.
            var article = e.CurrentSelection.FirstOrDefault() as ArticleAuthor;
            if (article != null)
            {
                ((CollectionView)sender).SelectedItem = null;
                var vm = this.BindingContext as MembershipGuideLandingVM;
                int index = vm.ArticleAuthorListData.IndexOf(article);
                await Navigation.PushAsync(new ArticleDetailPage(vm.ArticleAuthorListData, index));
            }

        }
        catch (Exception ex) { await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged)); }
    }

}
