/*
 * Binds a journal landing view to a JournalMainLandingVM and routes taps on its list.
 * RefreshCollection, or OnAppearing when no view model exists yet, builds that view model with a
 * repository from a newly built app container, the error log and the back-button flag. A tapped
 * item with an author opens a detail page over the whole list, and one without opens a section
 * page through Shell.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Repository;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using System;
using System.Linq;

namespace RENVIREL.Views;

[QueryProperty(nameof(Visiblebackbtn), "visibleBackBtn")]
public partial class JournalMainLandingPage : ContentPage
{
    private readonly ILogService? _errorLog;
    /// <summary>
    /// Filled from the "visibleBackBtn" navigation query parameter and handed to the view model.
    /// </summary>
    public string Visiblebackbtn { get; set; }
    public JournalMainLandingPage()
	{
        InitializeComponent();
        _errorLog = MauiProgram.CreateMauiApp().Services.GetService<ILogService>();
   
    }

    /// <summary>
    /// Replaces any current view model, so a later OnAppearing keeps this one rather than building
    /// its own.
    /// </summary>
    public void RefreshCollection(string visiblebackbtn)
    {

        BindingContext = new JournalMainLandingVM(
            MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(),
            _errorLog,visiblebackbtn
        );
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (BindingContext == null)
        {
            BindingContext = new JournalMainLandingVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog,Visiblebackbtn);
        }
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Clearing the selection below raises this handler again with an empty selection,
            // which this pattern test skips.
            if (e.CurrentSelection.FirstOrDefault() is ArticleAuthor item)
            {
                // Clear selection
                ((CollectionView)sender).SelectedItem = null;

                // Get ViewModel
                var vm = BindingContext as JournalMainLandingVM;

                // A blank author name marks a section entry rather than an article.
                if (!string.IsNullOrWhiteSpace(item.AuthorName))
                {
                    // Case 1 → Normal article
                    int index = vm.ArticleAuthorListData.IndexOf(item);

                    await Navigation.PushAsync(
                        new JournalDetailPage(vm.ArticleAuthorListData, index)
                    );
                }
                else
                {
                    // Case 2 → Section landing page

                    await Shell.Current.GoToAsync(
                        $"JournalSecLandingPage?id={item.Id}&name={Uri.EscapeDataString(item.Title)}"
                    );
                }
            }
        }
        catch (Exception ex)
        {

            // With no log service resolved, the exception is swallowed without a record.
            if (_errorLog != null)
                await _errorLog.InsertErrorLogAsync(ex,this.GetType().Name,nameof(OnSelectionChanged));
        }

    }

}
