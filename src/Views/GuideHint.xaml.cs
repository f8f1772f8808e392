/*
 * Popup that gets its view model from a newly built app's services; tapping it closes the popup
 * and stores a true preference flag.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class GuideHint : Popup
{
    public GuideHint()
    {
        InitializeComponent();

        // GetService returns null if HintVM isn't registered, leaving bindings empty.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    private async void GuideHintClick(object sender, EventArgs e)
    {
        Close();

        Preferences.Set("PopupShownGuides", true);
    }
}
