using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace RENVIREL.Views.SortFilter;

[QueryProperty(nameof(ArticleTypeName), "articleTypeName")]
public partial class SortFilterPage : Popup
{
    public bool VisibleSearchTopics = false;
    public string ArticleTypeName { get; set; }
    private readonly ILogService _errorLog;

    public SortFilterPage(string sortfilterType)
    {
        InitializeComponent();
        // ArticleTypeName and VisibleSearchTopics are read here, before any query property is
        // applied, so the view model gets their initial values (null and false).
        BindingContext = new SortFilterVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, ArticleTypeName,VisibleSearchTopics);

        if (sortfilterType == "Filter")
        {
            // The switch to the filter pane waits for Opened so it runs once the carousel exists.
            this.Opened += OnPopupOpened;
        }
    }

    private void OnPopupOpened(object sender, EventArgs e)
    {
        ((SortFilterVM)BindingContext).Filternavigation("Filter");
    }

    private async void OnDoneButtonClicked(object sender, EventArgs e)
    {
        try
        {
            // Done also runs DoneNavigationCommand.
            Close();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

}
