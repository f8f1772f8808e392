/*
 * Code-behind for a search page that gets its SearchVM from the service container of a newly built
 * MAUI app and sends user actions to other pages. A topic button in the flyout opens the topic
 * landing page through a Shell route, passing the topic title. The support link opens the support
 * page. Picking an article opens a detail page with the whole list and the item's position. Each
 * handler hides the keyboard first.
 */
using Microsoft.Maui.Media;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.DataModels;
using RENVIREL.Models;
using RENVIREL.Helper;
using Microsoft.Maui.ApplicationModel;

namespace RENVIREL.Views;

public partial class SearchPage : ContentPage
{
    private string topics;
    private string Visiblebackbtn;

    public SearchVM searchVM { get; }
	public SearchPage()
	{
		InitializeComponent();
        BuildPage();
        // The handlers cast BindingContext back to SearchVM, so it must hold that type.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<SearchVM>();
    }

    private void OnEntryLoaded(object sender, EventArgs e)
    {
        (sender as Entry)?.Focus();
    }
    private async void TopicMenuItem_Clicked(object sender, EventArgs e)
    {

        KeyboardHelper.HideKeyboard();
        SearchEntry.Unfocus();
        SearchVM VM = BindingContext as SearchVM;

        Shell.Current.FlyoutIsPresented = false;
        var clickButton = sender as Button;
        if (clickButton!=null )

        {
            // A topic is matched by comparing the button text with each topic's Title, so two
            // topics with the same title would start navigation twice.
            foreach (var data in VM.TopicsDetails)
            {
                if (clickButton.Text == data.Title)
                {
                    topics = data.Title;
                    // The back-button value passed is always "Search" from this page.
                    Visiblebackbtn = "Search";
                    var parameters = new Dictionary<string, object>
                    {
                       { "topicsItems", topics } ,
                       {"visibleBackBtn", Visiblebackbtn }
                    };

                    await Shell.Current.GoToAsync(nameof(TopicsArticlesLandingPage), parameters);
                }
            }

           
           
        }
    }

    private async void GotoGetHelpandSupport(object sender, EventArgs e)
    {
        KeyboardHelper.HideKeyboard();
        await Shell.Current.GoToAsync(nameof(SupportMainLandingPage));
    }
    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            KeyboardHelper.HideKeyboard();
            if (e.CurrentSelection.FirstOrDefault() is ArticleAuthor selectedItem)
            {
                // Clear selection
                ((CollectionView)sender).SelectedItem = null;

                if (BindingContext is SearchVM viewModel)
                {
                    await viewModel.StoreSelectedItems(selectedItem.ArticleTypeName);

                    // Find the index of the selected item in the collection
                    var index = viewModel.ArticleAuthorListData?.ToList().FindIndex(item => item.Title == selectedItem.Title);

                    // Index is null when ArticleAuthorListData is null and -1 when no title
                    // matches, and both cases skip navigation. With duplicate titles, the detail
                    // page opens at the first match.
                    if (index >= 0 && index != null)
                    {
                        // Navigate to the detail page
                        await Navigation.PushAsync(new ArticleDetailPage(viewModel.ArticleAuthorListData, (int)index));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors from storing or navigating are only printed, so the user stays on this page.
            Console.WriteLine(ex.Message);
        }
    }
}
