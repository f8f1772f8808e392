/*
 * Parameterless constructor builds the page's XAML, then fetches its view model from the app's
 * service container.
 */
using Microsoft.Maui.Controls;

namespace RENVIREL.Views
{
    public partial class InterestDetailPage : ContentPage
    {
        public InterestDetailPage()
        {
            InitializeComponent();
            // Application.Current and its Handler must already exist here; an unregistered view
            // model leaves _viewModel null.
            _viewModel = Application.Current.Handler.MauiContext.Services.GetService<ViewModels.InterestDetailVM>();
        }
    }
}
