/*
 * Builds the XAML-defined news view and binds it to a view model resolved through dependency
 * injection.
 */
using RENVIREL.ViewModels;

namespace RENVIREL.Views.News;

public partial class NewsGetStartedView : ContentView
{
    public NewsGetStartedView()
    {
        InitializeComponent();
        this.BindingContext = MauiProgram.CreateMauiApp().Services.GetService<NewsGetStartedVM>();
    }
}
