/*
 * Popup for a news hint, bound to a HintVM; tapping it closes the popup and stores a flag in
 * preferences.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using RENVIREL.ViewModels;
using RENVIREL.Models;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views.HintPages;

public partial class NewsHint : Popup
{
    public NewsHint()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    async void NewsHintClick(object sender, EventArgs e)
    {
        Close();
        // Preferences persist across app launches, so the PopupShownNews flag stays true after a
        // restart.
        Preferences.Set("PopupShownNews", true);
    }
}
