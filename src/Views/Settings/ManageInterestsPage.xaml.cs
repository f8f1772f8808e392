/*
 * Page code-behind whose binding context is the ManageInterestsVM resolved from a newly built
 * app's service container.
 */
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class ManageInterestsPage : ContentPage
{
    public ManageInterestsPage()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<ManageInterestsVM>();
    }
}
