/*
 * Sort view that, when constructed, resolves services and binds to a SortVM for the given article
 * type name.
 */
using RENVIREL.Interfaces;
using RENVIREL.Models;

namespace RENVIREL.Views.SortFilter;

public partial class SortPage : ContentView
{
    readonly ILogService _errorLog;
    public SortPage(string articleTypeName)
    {
        try
        {
            InitializeComponent();

            // Builds a fresh MAUI app to resolve ICommonRepo and the error log.
            var services = MauiProgram.CreateMauiApp().Services;
            _errorLog = services.GetService<ILogService>();
            BindingContext = new ViewModels.SortVM(services.GetService<ICommonRepo>(), _errorLog, articleTypeName);
        }
        catch (Exception ex)
        {
            // Failures are only written to the console, so the view may end up with no binding
            // context.
            Console.WriteLine($"Error initializing GetStartedPage: {ex}");
        }
    }
}
