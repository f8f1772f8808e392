/*
 * Binds the topics settings page to a ManageTopicsVM resolved from a newly built app's services.
 */
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class ManageTopicsPage : ContentPage
{
    public ManageTopicsPage()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<ManageTopicsVM>();
    }
}
