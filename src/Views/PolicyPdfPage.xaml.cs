/*
 * Builds the page and binds it to a PolicyPdfVM from a new MAUI app's services.
 */
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class PolicyPdfPage : ContentPage
{
	public PolicyPdfPage()
	{
		InitializeComponent();
		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<PolicyPdfVM>();
	}
}
