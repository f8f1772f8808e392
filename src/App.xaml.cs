/*
 * Sets up the app with a light theme and its shell page, then starts a store version check without
 * waiting for it. An update alert is shown only when the version service's comparison of the
 * running version against the store version returns true.
 */
using RENVIREL.Interfaces;
using Microsoft.Extensions.Configuration;

namespace RENVIREL;

public partial class App : Application
{
	private readonly IVersionCheckService _versionCheckService;
	private readonly IConfiguration _configuration;

	/// <summary>True while the app shows its dark theme.</summary>
	public static bool IsDark => Current?.RequestedTheme == AppTheme.Dark;

	public App(IVersionCheckService versionCheckService)
	{
		InitializeComponent();
		Current.UserAppTheme = AppTheme.Light;
		MainPage = new AppShell();
		_versionCheckService = versionCheckService;
		// This runs after MainPage is assigned, because the alert is shown on MainPage. The
		// constructor returns before the check finishes.
		CheckAppVersionAsync();
	}

	private async void CheckAppVersionAsync()
	{
		string latestVersionAvailable = await _versionCheckService.GetLatestVersionAvailableOnStores();

		// Get the current app version (versionName from AndroidManifest or Info.plist).
		string currentAppVersion = GetCurrentAppVersion();
		// The argument order is current version first, then store version, and a true result
		// triggers the alert.
		if (_versionCheckService.CompareVersions(currentAppVersion, latestVersionAvailable))
		{
			await MainPage.DisplayAlert("Update Available", "A newer version of this app is available. Please update to the latest version.", "OK");
		}
	}

	private string GetCurrentAppVersion()
	{
		return Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion; // e.g., "1.0.0"
	}
}
