/*
 * Shows a popup bound to a HintVM from a newly built app's services; clicking closes it and saves
 * a flag.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels;

namespace RENVIREL.Views.HintPages;

public partial class CaseStudyHint : Popup
{
    public CaseStudyHint()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<HintVM>();
    }

    async void CaseStudyHintClick(object sender, EventArgs e)
    {
        Close();
        // Stores true under this exact key in the app's persistent preferences, after the popup
        // closes.
        Preferences.Set("PopupShownCase studies", true);
    }
}
