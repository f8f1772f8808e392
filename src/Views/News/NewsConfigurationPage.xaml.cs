/*
 * Content view whose XAML bindings read from a NewsConfigurationVM fetched from dependency
 * injection.
 */
using RENVIREL.ViewModels;

namespace RENVIREL.Views.News;

public partial class NewsConfigurationPage : ContentView
{
    public NewsConfigurationPage()
    {
        InitializeComponent();
        // Runs after InitializeComponent; GetService yields null if the view model is
        // unregistered.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<NewsConfigurationVM>();

    }
}
