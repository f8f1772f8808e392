using CommunityToolkit.Mvvm.Messaging;
using RENVIREL.Models;
using RENVIREL.ViewModels;
namespace RENVIREL.Views;

public partial class HomePage : ContentPage
{
    public MainNavMenuPage mainNavMenuPage { get; set; }
    public AppShell appShell { get; set; }
    public HomePageVM HomePageViewModel { get; set; }
    public HomePage()
    {
        InitializeComponent(); ;
        // Builds a separate app host to resolve the view model, so it does not share the running
        // app's service instances.
        HomePageViewModel = MauiProgram.CreateMauiApp().Services.GetService<HomePageVM>();
        BindingContext = HomePageViewModel;
        // The cast throws if MainPage is not an AppShell.
        appShell = (AppShell)Application.Current.MainPage;
        if (appShell !=null)
            appShell.FlyoutContent = new MainNavMenuPage();
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            appShell.FlyoutBehavior = FlyoutBehavior.Flyout;
            appShell.FlyoutContent = new MainNavMenuPage();
        }
    }
    protected override bool OnBackButtonPressed()
    {
        bool IsLoggedIn = Preferences.Get("IsLoggedIn", true);
        if (IsLoggedIn)
        {
            // With no stored flag, the user counts as signed in, so back ends the whole process
            // instead of navigating.
#if ANDROID
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
#endif
            return true;
        }
        return base.OnBackButtonPressed();

    }
}
