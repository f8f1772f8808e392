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
            // Must run before BindingContext is set so the XAML bindings exist when the view model
            // attaches.
            InitializeComponent();

            // Builds a fresh MAUI app to resolve ICommonRepo; _errorLog is never assigned here, so
            // the view model receives null.
            BindingContext = new ViewModels.SortVM(MauiProgram.CreateMauiApp().Services.GetService<ICommonRepo>(), _errorLog, articleTypeName);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error initializing GetStartedPage: {ex}");
        }
    }
}
