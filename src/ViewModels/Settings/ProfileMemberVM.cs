/*
 * Shows the signed-in member's profile. The constructor starts LoadContentAsync without awaiting
 * it. That method first fills the header and link texts from Dictionaries, then takes the first
 * stored LoginRoot as the member, then looks up that member's role title in Roles. The account
 * address is read in the same pass and kept in a plain field. OpenLoginUrl does nothing until that
 * field holds a value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// The signed-in member's profile: name, member number and role, with links to the
    /// member's account page.
    /// </summary>
    public partial class ProfileMemberVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;
        /// <summary>
        /// This field is not observable because nothing binds to it. It is written only by
        /// LoadContentAsync and read by OpenLoginUrl.
        /// </summary>
        private string accountUrl;

        [ObservableProperty] private string username;
        [ObservableProperty] private string usernameid;
        [ObservableProperty] private string role;
        [ObservableProperty] private string userrolename;
        [ObservableProperty] private string profilememberchangedetails;
        [ObservableProperty] private string profilememberlogintoaccount;
        [ObservableProperty] private string back;
        [ObservableProperty] private string title;

        public ProfileMemberVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            _ = LoadContentAsync();
        }

        private async Task LoadContentAsync()
        {
            try
            {
                var dictionaries = await _contentRepo.GetAllDataAsync<Dictionaries>();
                string Text(string key) => dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty;
                Back = Text("back");
                Title = Text("supportbuttonmanageyourmembership");
                Role = Text("profilememberrole");
                Profilememberchangedetails = Text("profilememberchangedetails");
                Profilememberlogintoaccount = Text("profilememberlogintoaccount");
                accountUrl = Text("profilememberaccounturl");

                var member = (await _contentRepo.GetAllDataAsync<LoginRoot>()).FirstOrDefault();
                // When no member is stored, the texts are already set and the name, number and
                // role stay null.
                if (member == null)
                    return;
                // Trim removes the extra space when one name is missing. For example, Firstname
                // "Ann" with a null Lastname gives "Ann " and then "Ann".
                Username = $"{member.Firstname} {member.Lastname}".Trim();
                Usernameid = member.Membernumber;
                var roles = await _contentRepo.GetAllDataAsync<Roles>();
                // Role is turned into a string to compare it with the string Id. A null Role or an
                // Id that matches nothing leaves Userrolename null.
                Userrolename = roles.FirstOrDefault(r => r.Id == member.Role?.ToString())?.Title;
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        /// <summary>
        /// Both links open the member's account on the organisation's site.
        /// </summary>
        [RelayCommand]
        private async Task OpenLoginUrl()
        {
            // Does nothing before loading has finished or when the account URL key is missing.
            if (!string.IsNullOrEmpty(accountUrl))
                await Browser.OpenAsync(accountUrl, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>The header's back: one level up in Shell navigation.</summary>
        public IAsyncRelayCommand BackCommand { get; } = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
    }
}
