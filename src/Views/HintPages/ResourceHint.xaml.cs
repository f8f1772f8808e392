/*
 * Popup hint that closes on click and then, only the first time, opens the help-and-support hint.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views.HintPages;

public partial class ResourceHint : Popup
{
    public ResourceHint()
    {
        InitializeComponent();
        // Resolves HintVM from a newly built app's services; null if unregistered.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }
    private async void ResourceHintClick(object sender, EventArgs e)
    {
        await CloseAsync();
        // Flag defaults to false, so the follow-up shows only once.
        if (!Preferences.Get("IsHelpandSupportHintShown", false))
        {
            Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopup(new HelpandSupportHint());
            Preferences.Set("IsHelpandSupportHintShown", true);
        }
    }
}
