/*
 * Loads its XAML layout, then binds it to a ProfileMemberVM taken from services.
 */
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class ProfileMemberPage : ContentPage
{
	public ProfileMemberPage()
	{
		InitializeComponent();

        // GetService returns null if the view model is unregistered.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<ProfileMemberVM>();

    }
}
