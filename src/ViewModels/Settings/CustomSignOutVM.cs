using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Views;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// Ends the member's session (SettingsVM.SignOutCommand awaits SignOutAsync).
    /// </summary>
    public partial class CustomSignOutVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        public CustomSignOutVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
        }

        /// <summary>
        /// Removes what login stored (LoginRoot rows, LoginSessionGuid, loginflag; IsLoggedIn false), sets
        /// logoutflag and opens the landing page on the stack a first start builds (over the splash page).
        /// </summary>
        public async Task SignOutAsync()
        {
            try
            {
                await _commonRepo.TruncateTableAsync<LoginRoot>();
                SecureStorage.Default.Remove("LoginSessionGuid");
                Preferences.Remove("loginflag");
                Preferences.Set("IsLoggedIn", false);
                await SecureStorage.Default.SetAsync("logoutflag", "true");
                await Shell.Current.GoToAsync($"//{nameof(SplashPage)}/{nameof(LandingPage)}");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(SignOutAsync));
            }
        }
    }
}
