/*
 * Shows terms and conditions bound to a view model from the app's services, and hands web and mail
 * links from its web view to the system launcher.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
	public partial class TermsAndConditionsPage : ContentPage
	{
		public TermsAndConditionsPage()
		{
			InitializeComponent();
			BindingContext = MauiProgram.CreateMauiApp().Services.GetService<TermsAndConditionVM>();
		}

        private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                string url = e.Url;
                if (url.StartsWith("http://") ||
                    url.StartsWith("https://") ||
                    (url.StartsWith("mailto:") && !url.StartsWith("https://www.youtube.com")))
                {
                    // Cancel is set before the await so the web view sees it while the event is
                    // still being raised.
                    e.Cancel = true;
                    await Launcher.OpenAsync(url); 
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
