using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class FAQsLandingPage : ContentPage
{
	public FAQsLandingPage()
	{
		InitializeComponent();
		// Resolves FAQsLandingVM from the built app's services as binding context; GetService
		// returns null if unregistered.
		this.BindingContext = MauiProgram.CreateMauiApp().Services.GetService<FAQsLandingVM>();
	}
}
