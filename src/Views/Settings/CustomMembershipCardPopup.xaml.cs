using CommunityToolkit.Maui.Views;
using RENVIREL.ViewModels.Settings;

namespace RENVIREL.Views.Settings;

public partial class CustomMembershipCardPopup : Popup
{
    public CustomMembershipCardPopup()
    {
        InitializeComponent();
        var vm = MauiProgram.CreateMauiApp().Services.GetService<CustomMembershipCardPopupVM>();
        // Both buttons close the popup; Pay opens the pay address first.
        vm.ClosePopup = () => Close();
        BindingContext = vm;
    }
}
