using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class GetStartedPage : ContentPage
{
    public GetStartedPage()
    {
        // LogoImage exists only after InitializeComponent, so its Source is set afterwards.
        InitializeComponent();
        
        LogoImage.Source = "main_logo_white.png";
        //bind context
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<GetStartedVM>();
    }

    protected override bool OnBackButtonPressed()
    {
        //close on back button application not shown on getstarted page
        if (Preferences.Get("IsLoggedIn", true))
        {
            // KillProcess ends the whole app on back, so no earlier page is shown again;
            // IsLoggedIn defaults to true when unset, which also kills.
#if ANDROID
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
#endif

            return true;
        }

        return base.OnBackButtonPressed();
    }
}
