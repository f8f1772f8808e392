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
    private ILogService _errorLog;
    private readonly string _sortfilterType;

    /// <summary>
    /// ArticleTypeName is the type of the listing that opens the popup (the name SortFilterVM's Done
    /// knows, e.g. "News", "Journals", "Favourites", "Membership FAQs", a topic title), given here or
    /// set right after construction; VisibleSearchTopics is true when that listing was opened from
    /// the search, so Done refreshes it in place.
    /// </summary>
    public SortFilterPage(string sortfilterType, string articleTypeName = null, bool visibleSearchTopics = false)
    {
        InitializeComponent();
        ArticleTypeName = articleTypeName;
        VisibleSearchTopics = visibleSearchTopics;
        _sortfilterType = sortfilterType;
        // The view model is built when the popup opens, so a type set after construction reaches it,
        // and the switch to the filter pane runs once the carousel exists.
        this.Opened += OnPopupOpened;
    }

    private void OnPopupOpened(object sender, EventArgs e)
    {
        var services = MauiProgram.CreateMauiApp().Services;
        _errorLog = services.GetService<ILogService>();
        BindingContext = new SortFilterVM(services.GetService<ICommonRepo>(), _errorLog, ArticleTypeName, VisibleSearchTopics);
        if (_sortfilterType == "Filter")
        {
            ((SortFilterVM)BindingContext).Filternavigation("Filter");
        }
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
