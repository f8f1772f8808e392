/*
 * Content view whose markup binds to a view model resolved from services.
 */
using RENVIREL.ViewModels;

namespace RENVIREL.Views.News;

public partial class NewsInterestPage : ContentView
{
	public NewsInterestPage()
	{
		InitializeComponent();
        // GetService returns null when the view model isn't registered.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<NewsInterestVM>();
    }
}
