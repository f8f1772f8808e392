/*
 * Page code-behind that takes its view model from a service container and briefly flashes a tapped
 * frame's background as touch feedback.
 */
using System;
using RENVIREL.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views
{
    public partial class SupportMembershipLandingPage : ContentPage
    {
        public SupportMembershipLandingPage()
        {
            InitializeComponent();

            BindingContext = MauiProgram.CreateMauiApp().Services.GetService<SupportMembershipLandingVM>();
        }

        private void OnFrameTapped(object sender, EventArgs e)
        {
            if (sender is Frame frame)
            {
                frame.BackgroundColor = Color.FromArgb("#abc22b");
                // After 0.1 seconds the frame goes back to transparent, whatever background it had
                // before the tap.
                Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
                {
                    frame.BackgroundColor = Colors.Transparent;
                    // Returning false stops the timer, so the reset runs once per tap.
                    return false;
                });
            }
        }
    }
}
