using Microsoft.Extensions.DependencyInjection;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

/// <summary>
/// Represents the landing page for the support section of the application.
/// </summary>
public partial class SupportMainLandingPage : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SupportMainLandingPage"/> class.
    /// </summary>
    public SupportMainLandingPage()
	{
		InitializeComponent();
		// Resolves the view model from a newly built app container; if SupportMainLandingVM is not
		// registered there, the context is null and every binding stays empty.
		this.BindingContext = MauiProgram.CreateMauiApp().Services.GetService<SupportMainLandingVM>();
	
	}

    /// <summary>
    /// Runs alongside ItemTappedCommand and only gives visual feedback.
    /// </summary>
    private void OnFrameTapped(object sender, EventArgs e)
    {
        if (sender is Frame frame)
        {
            frame.BackgroundColor = Color.FromArgb("#abc22b");
            
            Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
            {
                frame.BackgroundColor = Colors.Transparent;
                // Returning false stops the timer, so the reset runs once.
                return false;
            });
        }
    }
}
