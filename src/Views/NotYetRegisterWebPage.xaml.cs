/*
 * Builds the page and binds it to a MemberLoginVM from a new MAUI app's services, or to null if
 * that type is unregistered.
 */
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;


namespace RENVIREL.Views;

public partial class NotYetRegisterWebPage : ContentPage
{

	public NotYetRegisterWebPage()
	{
		InitializeComponent();
		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<MemberLoginVM>();

	}
}
