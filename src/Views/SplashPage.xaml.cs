/*
 * Decides on startup whether the device is online and switches the splash screen to match. The
 * constructor starts the check without awaiting it and shows a loading indicator meanwhile. When
 * online, the content section is shown and the page is bound to a SplashVM built from ten services
 * resolved from MauiProgram.CreateMauiApp. When offline, the no-network section is shown and an
 * alert asks the user to reconnect. The Refresh handler runs the same check again.
 */
using RENVIREL.Interfaces;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class SplashPage : ContentPage
{
    public SplashPage()
    {
        InitializeComponent();
        CheckInternetConnection();
        SetLogoImage("main_logo.png");
    }
    /// <summary>
    /// Returns void, so callers cannot await it; the indicator is hidden only once
    /// PerformInternetCheck finishes, which on the offline path is after the alert is dismissed.
    /// </summary>
    private async void CheckInternetConnection()
    {
        LoadingIndicator.IsVisible = true;
        LoadingIndicator.IsRunning = true;

        await PerformInternetCheck();
        LoadingIndicator.IsRunning = false;
        LoadingIndicator.IsVisible = false;
    }
    private async Task PerformInternetCheck()
    {

        // Only NetworkAccess.Internet counts as online; states such as ConstrainedInternet or
        // Local take the offline branch.
        if (IsInternetAvailable())
        {
            NoInternetStack.IsVisible = false;
            ContentStack.IsVisible = true;
            // GetRequiredService throws InvalidOperationException if the service is not
            // registered, so a missing registration fails here.
            var _contentDataService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IContentDataService>();
            var _apiService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IApiService>();
            var _articleDataService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IArticleDataService>();
            var _popularDataService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IPopularDataService>();
            var _productDocDataService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IProdDocDataService>();
            var _logService = MauiProgram.CreateMauiApp().Services.GetRequiredService<ILogService>();
            var _customDataService = MauiProgram.CreateMauiApp().Services.GetRequiredService<ICustomDataService>();
            var _memberService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IMembershipDataService>();
            var commonRepo = MauiProgram.CreateMauiApp().Services.GetRequiredService<ICommonRepo>();
            var alertService = MauiProgram.CreateMauiApp().Services.GetRequiredService<IAlertDialog>();
            // Arguments go by position: the product-doc service comes before the log service, and
            // the popular service comes last.
            this.BindingContext = new SplashVM(_contentDataService, _apiService, _articleDataService, _productDocDataService, _logService, _customDataService, _memberService, commonRepo,alertService, _popularDataService);
        }
        else
        {
            // The two stacks are always set opposite to each other, so exactly one is visible.
            NoInternetStack.IsVisible = true;
            ContentStack.IsVisible = false;
            string title="No Network Connection";
            string message= "An active network connection is required when using the RENVIREL application for the first time." ;
            string subMessage= "Please reconnect and tap 'Refresh'.";
            string cancel = "OK";
            // Message and sub-message are joined with a single space into one alert body.
            await DisplayAlert(title, message + " " + subMessage, cancel);

        }
    }
    private void SetLogoImage(string imageName)
    {
        // Both images are looked up by name inside their stacks, so the XAML must define
        // NoInternetLogo and ContentLogo.
        NoInternetStack.FindByName<Image>("NoInternetLogo").Source = imageName;
        ContentStack.FindByName<Image>("ContentLogo").Source = imageName;
    }
    private bool IsInternetAvailable()
    {
        return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
    /// <summary>
    /// Refresh handler for the offline section; when the device is back online, it builds and binds
    /// a new SplashVM.
    /// </summary>
    private async void OnRefreshClicked(object sender, EventArgs e)
    {
        await CheckInternetConnectionAsync();
    }

    /// <summary>
    /// Starts the check and returns without waiting for it, because CheckInternetConnection returns
    /// void.
    /// </summary>
    private async Task CheckInternetConnectionAsync()
    {
        CheckInternetConnection();
    }
}
