/*
 * Binds the page to a SettingsVM and briefly flashes a tapped frame's background before clearing
 * it.
 */
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class SettingsPage : ContentPage
{
	public SettingsPage()
    {
		InitializeComponent();

		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<SettingsVM>();
	}

	private void OnFrameTapped(object sender, EventArgs e)
	{
		if (sender is Frame frame)
		{
			frame.BackgroundColor = Color.FromArgb("#abc22b");
			Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
			{
				frame.BackgroundColor = Colors.Transparent;
			// Returning false stops the timer, so the reset runs only once.
			return false;
			});
		}
	}
}
