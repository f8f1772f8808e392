/*
 * Closes this popup on click, then shows the resource hint only once, tracked by a stored
 * preference flag.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class GetStartedPopup : Popup
{
    public GetStartedPopup()
    {
        InitializeComponent();

        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    async void GetStartedHintClick(object sender, EventArgs e)
    {
        await CloseAsync();

        // The flag is set after the hint is shown, so later clicks skip it.
        if (!Preferences.Get("IsResourceHintShown", false))
        {
            Application.Current.MainPage.ShowPopup(new ResourceHint());
            Preferences.Set("IsResourceHintShown", true);
        }
    }
}
