using CommunityToolkit.Mvvm.ComponentModel;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// Texts of HandleGenericErrorPopup. It is shown when reading the stored data failed, so its
    /// texts are fixed here rather than read from that store.
    /// </summary>
    public partial class HandleGenericErrorPopupVM : ObservableObject
    {
        [ObservableProperty]
        string popupMessage = "Something went wrong. Please try again later.";

        [ObservableProperty]
        string okButtonText = "OK";
    }
}
