/*
 * Sets up the about page's logo and view model, and gives tapped frames a brief highlight flash.
 */
namespace RENVIREL.Views.Settings;

public partial class AboutPage : ContentPage
{
	public AboutPage()
	{
		InitializeComponent();
		LogoImage.Source = "main_logo.png";
		BindingContext = MauiProgram.CreateMauiApp().Services.GetService<RENVIREL.ViewModels.Settings.AboutVM>();
	}
	private void OnFrameTapped(object sender, EventArgs e)
	{
		if (sender is Frame frame)
		{
			frame.BackgroundColor = Color.FromArgb("#abc22b");
			// Fires once after 0.1 seconds, so the highlight colour shows only that long before
			// reverting.
			Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
			{
				frame.BackgroundColor = Colors.Transparent; // Revert back to transparent
				return false; // Stop the timer
			});
		}
	}

}
