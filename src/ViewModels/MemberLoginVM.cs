/*
 * Runs member sign-in from the login page. LoginAsync, bound through GoToNextPage, calls the login
 * API, keeps the returned LoginRoot as the only row of its table, saves the session guid in secure
 * storage and sets two preferences. It then downloads articles and popular data, starts the
 * remaining downloads on a background task and navigates to GetStartedPage. IsBusy guards the
 * sequence: it disables GoToNextPage while a login runs and is cleared in finally whatever the
 * outcome. Page texts come from Dictionaries through GetContentAsync, which the constructor starts
 * without awaiting.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ViewModels.Settings;
using RENVIREL.Views;
using RENVIREL.Views.Settings;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// Member sign-in (MemberLoginPage) and the "not yet registered" web page. A successful login
    /// stores the session the rest of the app reads and starts the member's downloads.
    /// </summary>
    public partial class MemberLoginVM : ObservableObject
    {
        private readonly IApiService _apiService;
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        private readonly IArticleDataService _articleDataService;
        private readonly IPopularDataService _popularDataService;
        private readonly IProdDocDataService _prodDocDataService;

        [ObservableProperty]
        private bool isVisibleBackbtn;
        [ObservableProperty]
        private string back;
        [ObservableProperty]
        private string memberloginheaderone;
        [ObservableProperty]
        private string memberloginheadertwo;
        [ObservableProperty]
        private string usernameHeader;
        [ObservableProperty]
        private string passwordHeader;
        [ObservableProperty]
        private string forgottenDetails;
        [ObservableProperty]
        private string notYetRegistered;
        [ObservableProperty]
        private string memberloginbutton;
        [ObservableProperty]
        private string privacyPolicyText;
        [ObservableProperty]
        private string memberloginnotyetregistereduri;
        [ObservableProperty]
        private string memberloginforgottendetailsuri;
        [ObservableProperty]
        private string header;
        [ObservableProperty]
        private string done;
        [ObservableProperty]
        private string username;
        [ObservableProperty]
        private string password;

        /// <summary>
        /// True while a login runs; the page's Continue button reads it as IsLoginInProgress.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsLoginInProgress))]
        private bool isBusy;

        /// <summary>
        /// A read-only alias of IsBusy; the NotifyPropertyChangedFor attribute above raises its
        /// change whenever IsBusy changes, so bindings to it update.
        /// </summary>
        public bool IsLoginInProgress => IsBusy;

        public ICommand BackCommand { get; }
        public ICommand DoneCommand { get; }
        public ICommand GoToNextPage { get; }

        public MemberLoginVM(IApiService apiService, ICommonRepo commonRepo, ILogService errorLog,
            IArticleDataService articleDataService, IPopularDataService popularDataService, IProdDocDataService prodDocDataService)
        {
            _apiService = apiService;
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _articleDataService = articleDataService;
            _popularDataService = popularDataService;
            _prodDocDataService = prodDocDataService;
            BackCommand = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
            DoneCommand = BackCommand;
            // The canExecute delegate reads IsBusy, but AsyncRelayCommand re-queries it only when
            // told, which OnIsBusyChanged does.
            GoToNextPage = new AsyncRelayCommand(LoginAsync, () => !IsBusy);
            // A returning member sent here by the splash page (login flag set) has nothing to go back to.
            IsVisibleBackbtn = string.IsNullOrEmpty(Preferences.Get("loginflag", string.Empty));
            _ = GetContentAsync();
        }

        public async Task GetContentAsync()
        {
            try
            {
                // One filtered read also takes the privacy text key shared with the landing page.
                // ToDictionary throws on a duplicate Key, and the catch then logs it before any
                // text is set.
                var dict = (await _commonRepo.GetListOfData<Dictionaries>(d => d.Key.StartsWith("memberlogin") ||
                        d.Key == "usernameheader" || d.Key == "passwordheader" || d.Key == "forgottendetails" ||
                        d.Key == "notyetregistered" || d.Key == "landingpageprivacypolicy" || d.Key == "back" || d.Key == "donebutton"))
                    .ToDictionary(d => d.Key, d => d.Value);
                Back = dict.GetValueOrDefault("back");
                Memberloginheaderone = dict.GetValueOrDefault("memberloginheaderone");
                Memberloginheadertwo = dict.GetValueOrDefault("memberloginheadertwo");
                UsernameHeader = dict.GetValueOrDefault("usernameheader");
                PasswordHeader = dict.GetValueOrDefault("passwordheader");
                ForgottenDetails = dict.GetValueOrDefault("forgottendetails");
                NotYetRegistered = dict.GetValueOrDefault("notyetregistered");
                Memberloginbutton = dict.GetValueOrDefault("memberloginbutton");
                PrivacyPolicyText = dict.GetValueOrDefault("landingpageprivacypolicy");
                Memberloginnotyetregistereduri = dict.GetValueOrDefault("memberloginnotyetregistereduri");
                Memberloginforgottendetailsuri = dict.GetValueOrDefault("memberloginforgottendetailsuri");
                // The header of the not-yet-registered web page reuses that link's text.
                Header = NotYetRegistered;
                Done = dict.GetValueOrDefault("donebutton");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(GetContentAsync));
            }
        }

        /// <summary>
        /// The toolkit calls this partial method after IsBusy changes; it re-evaluates canExecute
        /// so Continue disables as a login starts and re-enables in finally. The cast holds because
        /// the constructor creates GoToNextPage as an AsyncRelayCommand.
        /// </summary>
        partial void OnIsBusyChanged(bool value) => ((AsyncRelayCommand)GoToNextPage).NotifyCanExecuteChanged();

        private async Task LoginAsync()
        {
            // An empty field ends the command quietly, before IsBusy is set, so no request or
            // popup happens; a user name of only spaces passes this check and is trimmed to empty
            // in the request.
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                return;
            IsBusy = true;
            try
            {
                // Only the user name is trimmed; the password is sent as typed, so leading or
                // trailing spaces are part of it.
                var login = await _apiService.LoginApiAsync(Username.Trim(), Password);
                // Both a missing session guid and the empty Guid count as a rejected login:
                // nothing is stored, the response's description is shown, and finally still clears
                // IsBusy.
                if (string.IsNullOrEmpty(login.SessionGuid) || login.SessionGuid == Guid.Empty.ToString())
                {
                    ShowLoginPopup(login.ValidationDescription);
                    return;
                }

                // What SplashVM, ApiService and the pages read as the member's session.
                await _commonRepo.TruncateTableAsync<LoginRoot>();
                // Inserted after the table is emptied, so the table holds only this login's row.
                await _commonRepo.InsertDataAsync(login);
                // Order matters for failure: database row, then secure storage, then preferences;
                // an exception partway leaves the earlier steps in place and goes to the catch.
                await SecureStorage.Default.SetAsync("LoginSessionGuid", login.SessionGuid);
                // A non-empty "loginflag" is what makes the constructor hide the back button next
                // time; it holds the trimmed user name.
                Preferences.Set("loginflag", Username.Trim());
                Preferences.Set("IsLoggedIn", true);

                // The same downloads as the splash page's session route: articles and popular before
                // the next page, media, products and documents in the background.
                var articleRootData = await _apiService.ArticleApisAsync();
                // These two downloads are awaited, so a failure here stops the login before
                // navigation and shows the failure popup, though the session is already stored.
                await _articleDataService.DatabaseValidation(articleRootData);
                var popularRootData = await _apiService.PopularApisAsync();
                await _popularDataService.DatabaseValidation(popularRootData);
                // Runs on the thread pool and is not awaited: media, product and document
                // downloads continue after navigation, and their errors are only logged inside
                // DownloadMemberDataAsync.
                _ = Task.Run(DownloadMemberDataAsync);

                // Reached only when the session is stored and both awaited downloads succeeded.
                await Shell.Current.GoToAsync(nameof(GetStartedPage));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoginAsync));
                // A null message makes the popup keep its own text.
                ShowLoginPopup(null);
            }
            finally
            {
                // Runs on every path through the try, including the return after a rejected login,
                // re-enabling Continue.
                IsBusy = false;
            }
        }

        private async Task DownloadMemberDataAsync()
        {
            try
            {
                await _apiService.MediaApisAsync();
                var productRootData = await _apiService.ProductApisAsync();
                var today = DateTime.Today;
                // Today is a midnight value, so only expiries strictly after that midnight are
                // kept; an expiry exactly at today's midnight is excluded. The kept display
                // references choose which documents are downloaded.
                var displayRefNameList = productRootData.ProductList
                    .Where(p => p.expiryDate > today)
                    .Select(p => p.displayReference).ToList();
                var documentData = await _apiService.DocumentApisAsync(displayRefNameList);
                // Products and the fetched documents are handed to the data service together.
                await _prodDocDataService.DatabaseValidation(productRootData, documentData.ToList());
            }
            catch (Exception ex)
            {
                // The " Membership Task" suffix tells these background failures apart from
                // LoginAsync's in the log.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name + " Membership Task", nameof(DownloadMemberDataAsync));
            }
        }

        /// <summary>
        /// Says why the login failed: the response's description, else the popup's own text.
        /// </summary>
        private static void ShowLoginPopup(string message)
        {
            var popup = new LoginPopup();
            // The message is set only when the popup's BindingContext is a LoginPopupVM and the
            // message is non-empty; otherwise the popup shows unchanged.
            if (popup.BindingContext is LoginPopupVM popupVM && !string.IsNullOrEmpty(message))
                popupVM.PopupMessage = message;
            Application.Current.MainPage.ShowPopup(popup);
        }

        [RelayCommand]
        private async Task ForgotPass()
        {
            // A missing or relative address from the dictionary makes TryCreate fail, and the tap
            // does nothing.
            if (Uri.TryCreate(Memberloginforgottendetailsuri, UriKind.Absolute, out var uri))
                await Launcher.Default.OpenAsync(uri);
        }

        [RelayCommand]
        private Task ToWebsite() => Shell.Current.GoToAsync(nameof(NotYetRegisterWebPage));
    }
}
