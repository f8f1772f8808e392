/*
 * Shows the logo and binds the page to LandingVM taken from the app's services.
 */
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class LandingPage : ContentPage
{
    public LandingPage()
    {
        InitializeComponent();
        LogoImage.Source = "main_logo_white.png";
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<LandingVM>();
    }
}
