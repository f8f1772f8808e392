using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.ViewModels
{
    // PLACEHOLDER: replaced by the area that owns it.
    public partial class LandingVM : ObservableObject
    {
    }
}
