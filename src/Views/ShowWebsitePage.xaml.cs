/*
 * Page code-behind that loads its XAML and binds it to a LandingVM taken from the services built
 * by MauiProgram.CreateMauiApp.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class ShowWebsitePage : ContentPage
{
	public ShowWebsitePage()
	{
		InitializeComponent();
		this.BindingContext = MauiProgram.CreateMauiApp().Services.GetService<LandingVM>();
	}
}
