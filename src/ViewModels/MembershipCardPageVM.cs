/*
 * Presents the signed-in member's card. The constructor starts LoadTextsAsync without awaiting it,
 * filling labels from Dictionaries; LoadCardAsync is public and separate, so a caller must invoke
 * it to fetch, store and show the card. Card fields, among them a days-left count and a progress
 * fraction of the membership period, are set only when a stored card exists, and only then does
 * DisplayContentPage turn true. BorderTappedCommand and CloseButtonCommand switch an overlay's
 * visibility and whether it takes input.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The member's card for MembershipCardPage (and the header of TheRenvirelWebsitePage): fetched
    /// from the backend, stored locally, and read back from the store when the fetch fails.
    /// </summary>
    public partial class MembershipCardPageVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        private readonly IApiService _apiService;
        private readonly IMembershipDataService _membershipDataService;

        [ObservableProperty] bool displayContentPage;
        [ObservableProperty] string title;
        [ObservableProperty] string name;
        [ObservableProperty] string cardName;
        [ObservableProperty] string membershipNo;
        [ObservableProperty] string userName;
        [ObservableProperty] string expirydate;
        [ObservableProperty] int daysLeft;
        [ObservableProperty] int maxDays;
        [ObservableProperty] double progress;
        [ObservableProperty] string membershipcardexpirydate;
        [ObservableProperty] string membershipcardmembership;
        [ObservableProperty] string membershipcardmembershiptel;
        [ObservableProperty] string membershipcardmembershipemail;
        [ObservableProperty] string membershipcardhelpline;
        [ObservableProperty] string membershipcardhelplinetel;
        [ObservableProperty] string membershipcardhelplineemail;
        [ObservableProperty] string membershipcardwebsiteaddress;
        [ObservableProperty] string membershipcardyourmembershipwillrenew;
        [ObservableProperty] bool overlayInputTransparent = true;
        [ObservableProperty] bool overlayIsVisible;
        [ObservableProperty] bool frontGridIsVisible = true;
        [ObservableProperty] bool backGridIsVisible;
        [ObservableProperty] string back;
        [ObservableProperty] string header;
        [ObservableProperty] string done;

        public ICommand BorderTappedCommand { get; }
        public ICommand CloseButtonCommand { get; }
        public ICommand ToWebsiteCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand DoneCommand { get; }

        public MembershipCardPageVM(ICommonRepo commonRepo, ILogService errorLog, IApiService apiService, IMembershipDataService membershipDataService)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _apiService = apiService;
            _membershipDataService = membershipDataService;
            // Tapping the card opens the overlay on its front grid; OverlayInputTransparent goes
            // false so the overlay receives touches instead of passing them to the page beneath.
            BorderTappedCommand = new RelayCommand(() => { FrontGridIsVisible = true; BackGridIsVisible = false; OverlayIsVisible = true; OverlayInputTransparent = false; });
            // Closing hides the overlay and makes it input-transparent again; the front and back
            // grid flags are left as they are.
            CloseButtonCommand = new RelayCommand(() => { OverlayIsVisible = false; OverlayInputTransparent = true; });
            ToWebsiteCommand = new AsyncRelayCommand(() => Shell.Current.GoToAsync("TheRenvirelWebsitePage"));
            // Back and Done are one command instance that pops one Shell level.
            BackCommand = DoneCommand = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
            // Not awaited; errors surface only through the log in its catch.
            LoadTextsAsync();
        }

        private async Task LoadTextsAsync()
        {
            try
            {
                // Takes keys with the "membershipcard" prefix plus two shared ones; ToDictionary
                // throws on a duplicate Key, and then every label stays unset.
                var texts = (await _commonRepo.GetListOfData<Dictionaries>(d => d.Key.StartsWith("membershipcard") || d.Key == "back" || d.Key == "donebutton"))
                    .ToDictionary(d => d.Key, d => d.Value);
                Membershipcardexpirydate = texts.GetValueOrDefault("membershipcardexpirydate");
                Membershipcardmembership = texts.GetValueOrDefault("membershipcardmembership");
                Membershipcardmembershiptel = texts.GetValueOrDefault("membershipcardmembershiptel");
                Membershipcardmembershipemail = texts.GetValueOrDefault("membershipcardmembershipemail");
                Membershipcardhelpline = texts.GetValueOrDefault("membershipcardhelpline");
                Membershipcardhelplinetel = texts.GetValueOrDefault("membershipcardhelplinetel");
                Membershipcardhelplineemail = texts.GetValueOrDefault("membershipcardhelplineemail");
                // The website address doubles as the page header.
                Membershipcardwebsiteaddress = Header = texts.GetValueOrDefault("membershipcardwebsiteaddress");
                Membershipcardyourmembershipwillrenew = texts.GetValueOrDefault("membershipcardyourmembershipwillrenew");
                Back = texts.GetValueOrDefault("back");
                Done = texts.GetValueOrDefault("donebutton");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadTextsAsync");
            }
        }

        /// <summary>
        /// Fetches the card and stores it; without a card from the backend (offline, say) the
        /// stored one is shown. A subscription with a balance due opens CustomMembershipCardPopup.
        /// </summary>
        public async Task LoadCardAsync()
        {
            try
            {
                // The data service replaces the stored card with a fetched one and keeps it when
                // the fetch fails.
                await _membershipDataService.DatabaseValidation(await _apiService.MembershipApiAsync());
                // The card is read back from the store rather than taken from the response, so
                // what shows is whatever the data service left there. If MembershipApiAsync itself
                // throws, the catch runs and nothing is read.
                var card = (await _commonRepo.GetAllDataAsync<MembershipCardInfo>()).FirstOrDefault();
                // With no stored card the method returns with DisplayContentPage still false and
                // no popup.
                if (card == null)
                    return;

                // Title and CardName both take the card's name.
                Title = CardName = card.CardName;
                Name = $"{card.Firstname} {card.Lastname}";
                MembershipNo = card.MembershipNumber;
                UserName = card.UserName;
                // In a custom format the '/' is the current culture's date separator, so the
                // separator can vary by device.
                Expirydate = card.ExpiryDate.ToString("dd/MM/yyyy");
                // Membership length in whole days, with times of day dropped by .Date on both
                // ends; it is floored at 0 when the expiry precedes the start.
                MaxDays = Math.Max(0, (card.ExpiryDate.Date - card.StartDate.Date).Days);
                // Days from today to expiry, clamped to the range 0 to MaxDays: an expired card
                // gives 0, and a start date still ahead cannot give more than the full length.
                DaysLeft = Math.Clamp((card.ExpiryDate.Date - DateTime.Today).Days, 0, MaxDays);
                // Fraction of the period used. E.g. MaxDays 365 and DaysLeft 73 give (365 - 73) /
                // 365 = 0.8. A zero-length period shows as fully used (1) instead of dividing by
                // zero.
                Progress = MaxDays == 0 ? 1 : (MaxDays - DaysLeft) / (double)MaxDays;
                // Reached only with a stored card; an exception earlier leaves it false.
                DisplayContentPage = true;

                // Any positive balance opens the popup on every LoadCardAsync call, over the card
                // already shown.
                if (card.TotalOutstandingBalance > 0)
                    Application.Current.MainPage.ShowPopup(new Views.Settings.CustomMembershipCardPopup());
            }
            catch (Exception ex)
            {
                // Logged only: a failed fetch, store or read leaves the page as it was, with no
                // message to the user.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadCardAsync");
            }
        }
    }
}
