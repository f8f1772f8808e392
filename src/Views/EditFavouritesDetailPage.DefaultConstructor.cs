/*
 * Builds the page's XAML controls, then takes its view model from the running application's
 * service container rather than receiving it through the constructor.
 */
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
        // GetService returns null when the view model type isn't registered, so _viewModel can end
        // up null here.
        _viewModel = Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<EditFavouritesDetailVM>();
    }

    private double _initialScrollPosition;
}
