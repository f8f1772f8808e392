/*
 * Tapping this hint popup closes it, then opens the home hint popup once, recording in preferences
 * that it was shown.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class HelpandSupportHint : Popup
{
    public HelpandSupportHint()
    {
        InitializeComponent();

        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    private async void HelpandSupportHintClick(object sender, EventArgs e)
    {
        await CloseAsync();

        // Defaults to false when the key is missing, so the home hint appears on first use only.
        if (!Preferences.Get("IsHomeHintHintShown", false))
        {
            Application.Current.MainPage.ShowPopup(new HomeHint());
            Preferences.Set("IsHomeHintHintShown", true);
        }
    }
}
