/*
 * Popup bound to a HintVM taken from the app's service container; its click handler closes it and
 * saves "PopupShownFAQs" as true in preferences.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class FAQsHint : Popup
{
    public FAQsHint()
    {
        InitializeComponent();
        // GetService returns null if HintVM is not registered, leaving the binding context empty.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    private async void FAQHintClick(object sender, EventArgs e)
    {
        this.Close(null);
        Microsoft.Maui.Storage.Preferences.Set("PopupShownFAQs", true);
    }
}
