/*
 * Shows the article authors for one article type, which arrives through the "articleTypeName"
 * query parameter or a call to RefreshCollection. Each path builds a MembershipFaqLandingVM from
 * services resolved via MauiProgram.CreateMauiApp(). Tapping an author opens ArticleDetailPage
 * with the view model's list and that author's position. Errors from the tap are written to the
 * log service.
 */
using RENVIREL.Handlers;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using System.Runtime.CompilerServices;

namespace RENVIREL.Views
{
    [QueryProperty(nameof(ArticleTypeName), "articleTypeName")]
    public partial class MembershipFaqLandingPage : ContentPage
    {
        private readonly ILogService _errorLog;
        public string ArticleTypeName { get; set; }
        public MembershipFaqLandingPage()
        {
            InitializeComponent();
            _errorLog = MauiProgram.CreateMauiApp().Services.GetService<ILogService>();
        }
        public async Task RefreshCollection(string articleTypeName)
        {
            ArticleTypeName = articleTypeName;
            // Ensure the page is bound to the correct ViewModel with the new collection
            if (!string.IsNullOrEmpty(ArticleTypeName))
            {
                // A null or empty name leaves the current binding context in place, though
                // ArticleTypeName is still overwritten.
                BindingContext = new MembershipFaqLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, ArticleTypeName);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A view model is built only while none is set, so coming back to the page keeps the
            // existing one; with no type name it falls back to "News".
            if (BindingContext == null)
            {
                if (!string.IsNullOrEmpty(ArticleTypeName))
                {
                    BindingContext = new MembershipFaqLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog,
                        ArticleTypeName);
                    return;
                }
                BindingContext = new MembershipFaqLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog,
                    "News");
            }
        }

        async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Get the selected item (assuming SelectionMode is set to Single)
                var selectedItem = e.CurrentSelection.FirstOrDefault() as ArticleAuthor;
   
                if (selectedItem != null)
                {
                    // Deselect the item to prevent it from staying selected
                   ((CollectionView)sender).SelectedItem = null;
                    // Handle navigation or any other logic
                    MembershipFaqLandingVM ViewModel = BindingContext as MembershipFaqLandingVM;
                    var filteredList = ViewModel.ArticleAuthorListData;
                    // The index is found in the view model's list so the detail page opens on the
                    // tapped author; the third item gives 2.
                    var selectedIndex = filteredList.IndexOf(selectedItem);
                    await Navigation.PushAsync(new ArticleDetailPage(filteredList, selectedIndex));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a binding context of another type, is logged here instead
                // of escaping this async void handler.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnSelectionChanged));
            }
        }
    }
}
