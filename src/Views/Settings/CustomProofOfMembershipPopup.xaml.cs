using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class CustomProofOfMembershipPopup : Popup
{
    public CustomProofOfMembershipPopup()
    {
        InitializeComponent();
        var vm = MauiProgram.CreateMauiApp().Services.GetService<CustomProofOfMembershipPopupVM>();
        // Both buttons close the popup; Pay opens the pay address first.
        vm.ClosePopup = () => Close();
        BindingContext = vm;
    }
}
