using Microsoft.Extensions.DependencyInjection;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
    /// <summary>
    /// Privacy Policy Page using WebView to display HTML content
    /// 
    /// HOW THIS PAGE WORKS:
    /// 
    /// The Privacy Policy content is stored in the ViewModel as a 
    /// bindable property called PrivacyPolicyBodyText
    /// 
    /// The page uses XAML binding to automatically get this text and display it as HTML in a WebView
    /// </summary>
    public partial class PrivacyPolicyPage : ContentPage
    {
        private bool _isInitialLoad = true; 

        public PrivacyPolicyPage()
        {
            InitializeComponent();

            // Use same ViewModel as Terms page (Privacy Policy content is shown in TermsAndConditionVM)
            // Binds the Terms view model, which also holds PrivacyPolicyBodyText.
            BindingContext = MauiProgram.CreateMauiApp().Services.GetService<TermsAndConditionVM>();
        }

        private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                string url = e.Url;

                if (url.StartsWith("http://") || (url.StartsWith("https://") && !url.StartsWith("https://www.youtube.com")))
                {
                    e.Cancel = true;
                    await Launcher.Default.OpenAsync(url);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
