using RENVIREL.ViewModels;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.Xaml;

namespace RENVIREL.Views;

public partial class EditFavouritesDetailPage : ContentPage
{
    public EditFavouritesDetailPage()
    {
        InitializeComponent();
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }

    private void ScrollView_Scrolled(object? sender, ScrolledEventArgs e)
    {
        // The scroll position is pinned back to the stored offset only while the Shell flyout is
        // open.
        if (Shell.Current.FlyoutIsPresented)
        {
            var scrollView = sender as ScrollView;
            if (scrollView != null && e.ScrollY == _initialScrollPosition)
            {
                // Scroll to the desired position
                scrollView.ScrollToAsync(0, _initialScrollPosition, false);
            }
        }
    }

    private double _initialScrollPosition;

    private void OnWebViewNavigating(object? sender, WebNavigatingEventArgs e)
    {
        // Cancelling keeps the body WebView on its own HTML, and every link the reader taps opens
        // in the external browser instead.
        e.Cancel = true;
        // new Uri throws for a relative or malformed address.
        Launcher.Default.OpenAsync(new Uri(e.Url));
    }
}
