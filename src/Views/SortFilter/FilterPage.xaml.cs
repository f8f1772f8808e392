/*
 * Shows the filter view for one article type, using a FilterVM built from the repository and log
 * services as its binding context.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.ViewModels;
using RENVIREL.ViewModels.Constants;

namespace RENVIREL.Views.SortFilter;

public partial class FilterPage : ContentView
{

    private readonly ILogService _errorLog;

    public FilterPage(string articleTypeName)
    {
        // Any failure, even in InitializeComponent, is only written to the console, so the view
        // can be left without a binding context.
        try
        {
            InitializeComponent();

            // Services come from a newly built app's provider; GetService returns null for any
            // unregistered service.
            var services = MauiProgram.CreateMauiApp().Services;
            var repo = services.GetService<ICommonRepo>();
            _errorLog = services.GetService<ILogService>();
            BindingContext = new FilterVM(repo, _errorLog, articleTypeName);

        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error initializing GetStartedPage: {ex}");
        }
    }

    private void Grid_Focused(object sender, FocusEventArgs e)
    {

    }
}
