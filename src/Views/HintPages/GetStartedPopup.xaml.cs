using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class GetStartedPopup : Popup
{
    public GetStartedPopup()
    {
        InitializeComponent();

        var services = MauiProgram.CreateMauiApp().Services;
        BindingContext = services.GetService<HintVM>();
    }

    async void GetStartedHintClick(object sender, EventArgs e)
    {
        // Closes this popup first so the resource hint is not layered over it.
        await CloseAsync();

        // The resource hint opens only while this flag is unset; the flag is set right after, so
        // later presses skip the hint.
        var showHint = Preferences.Get("IsResourceHintShown", false);


        if (!showHint)
        {
            var popup = new ResourceHint();
            Application.Current.MainPage.ShowPopup(popup);
            Preferences.Set("IsResourceHintShown", true);
        }
    }
}
