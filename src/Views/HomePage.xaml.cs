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
        InitializeComponent();
        // Resolves the view model from the running app's services, so it shares their instances.
        HomePageViewModel = Application.Current.Handler.MauiContext.Services.GetService<HomePageVM>();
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
