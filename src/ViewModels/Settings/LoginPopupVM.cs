using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// Texts of LoginPopup: why a login failed (set by MemberLoginVM from the login response) and
    /// the button that closes it.
    /// </summary>
    public partial class LoginPopupVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        string popupTitle;
        [ObservableProperty]
        string popupMessage;
        [ObservableProperty]
        string okButtonText;

        public LoginPopupVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            _ = LoadContent();
        }

        async Task LoadContent()
        {
            try
            {
                var dict = (await _contentRepo.GetListOfData<Dictionaries>(d => d.Key.StartsWith("loginpopup")))
                    .ToDictionary(d => d.Key, d => d.Value);
                PopupTitle = dict.GetValueOrDefault("loginpopuptitle");
                // A message already given by the login response stays.
                PopupMessage ??= dict.GetValueOrDefault("loginpopupmessage");
                OkButtonText = dict.GetValueOrDefault("loginpopupokbutton");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContent));
            }
        }
    }
}
