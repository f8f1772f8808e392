using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.ViewModels.Settings
{
    // PLACEHOLDER: replaced by the area that owns it.
    public partial class LoginPopupVM : ObservableObject
    {
    }
}
