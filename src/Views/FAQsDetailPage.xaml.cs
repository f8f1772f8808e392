/*
 * Shows the FAQ detail page, with a view model taken from the app's services as its binding.
 */
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class FAQsDetailPage : ContentPage
{
	public FAQsDetailPage()
	{
		InitializeComponent();
		// Each new page builds a fresh app host; the binding is null if the view model isn't
		// registered.
		this.BindingContext = MauiProgram.CreateMauiApp().Services.GetService<FAQsDetailVM>();

    }
}
