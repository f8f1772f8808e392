using CommunityToolkit.Maui.Core;
using RENVIREL;
using RENVIREL.Helper;
using RENVIREL.Services;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class MemberLoginPage : ContentPage
{
    /// <summary>
    /// Sign-in page; the view model is resolved here rather than injected, so the page takes no
    /// constructor arguments.
    /// </summary>
    public MemberLoginPage(           
        )
    {
        InitializeComponent();
        // Builds a fresh app host on each construction, so the view model comes from a new service
        // container.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<MemberLoginVM>();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Entries are cleared every time the page appears; clearing raises TextChanged, which
        // disables Continue again.
        UsernameEntry.Text = string.Empty;
        PasswordEntry.Text = string.Empty;
    }

    protected override bool OnBackButtonPressed()
    {
        // Check if the user is logged in
        bool isLoggedIn = Preferences.Get("IsLoggedIn", false);

        // When logged in, back kills the process instead of returning to earlier pages.
        if (isLoggedIn)
        {
            // Forcefully terminate the app by killing the process
#if ANDROID
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid()); // Use Android-specific API to kill the process
#endif
            return true; // Prevent further back button handling
        }
        // Otherwise, allow the default back button behavior
        return base.OnBackButtonPressed();
    }

    private async void OnPrivacyPolicyTapped(object? sender, TappedEventArgs e)
    {
        await Shell.Current.GoToAsync(nameof(PrivacyPolicyPage));
    }

    private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateContinueButtonState();
    }

    private void UpdateContinueButtonState()
    {
        // A null Text counts as empty.
        var usernameLength = UsernameEntry.Text?.Length ?? 0;
        var passwordLength = PasswordEntry.Text?.Length ?? 0;

        // Check if login is in progress
        var viewModel = (MemberLoginVM)BindingContext;

        // Enable the button only if neither entry is empty
        ContinueButton.IsEnabled = !viewModel.IsLoginInProgress && usernameLength > 0 && passwordLength > 0;
    }

    private async void OnPageTapped(object? sender, EventArgs e)
    {
        KeyboardHelper.HideKeyboard();
    }
}
