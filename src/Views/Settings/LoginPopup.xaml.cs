using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

/// <summary>
/// Tells the member why a login failed; the button is the only way to close it.
/// </summary>
public partial class LoginPopup : Popup
{
    public LoginPopup()
    {
        InitializeComponent();
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<LoginPopupVM>();
    }

    private void OnOKButtonClicked(object sender, EventArgs e) => Close();
}
