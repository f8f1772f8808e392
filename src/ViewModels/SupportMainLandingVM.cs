/*
 * A view model for the support landing page: it loads content from the repository and turns taps
 * on support items into Shell navigation. The constructor starts loading without waiting, so the
 * bound properties fill in only as the loads finish. Each support record becomes a SupportItem
 * with an estimated web-view height, and one extra button item is added at the end. Header, footer
 * and contact text are looked up by fixed keys. Tapping an item titled "Membership" opens the
 * membership page; any other item is sent as JSON to the detail page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Services;
using RENVIREL.Views;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DataModel = RENVIREL.DataModels;

namespace RENVIREL.ViewModels
{
    public partial class SupportMainLandingVM : ObservableObject
    {
        /// <summary>
        /// Every piece of content comes from _commonRepo. Exceptions from both loading and
        /// navigation go to _errorLog.
        /// </summary>
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        #region Observed activities
        /// <summary>
        /// Loading assigns a new collection instead of changing the old one, so the property's
        /// change notification is what tells bindings to show the items.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SupportItem> supportOption;

        [ObservableProperty]
        private string headerTitle;

        [ObservableProperty]
        private string headerDescriptionOne;

        [ObservableProperty]
        private string headerDescriptionTwo;

        [ObservableProperty]
        private string supportFooterMedicoLegalTeamTitle;

        [ObservableProperty]
        private string supportFooterMembershipTeamTitle;

        [ObservableProperty]
        private string medicoLegalTeamPhoneUk;

        [ObservableProperty]
        private string membershipTeamPhoneUk;

        [ObservableProperty]
        private string medicoLegalDetails;

        [ObservableProperty]
        private string membershipDetails;

        [ObservableProperty]
        private string medicoLegalInternational;

        [ObservableProperty]
        private string membershipInternational;

        [ObservableProperty]
        private string membershipInternationalDetail;

        [ObservableProperty]
        private string membershipInternationalTitle;

        [ObservableProperty]
        private string membershipEmailTitleDetail;

        [ObservableProperty]
        private string medicoLegalInternationalDetail;

        [ObservableProperty]
        private string medicoLegalInternationalEmail;

        [ObservableProperty]
        private string medicoLegalEmailTitle;

        [ObservableProperty]
        private string medicoLegalEmail;

        [ObservableProperty]
        private string membershipEmailTitle;
        #endregion

        /// <summary>
        /// The tapped SupportItem arrives as the command parameter and is passed straight to
        /// OnItemTapped.
        /// </summary>
        public ICommand ItemTappedCommand { get; }

        public SupportMainLandingVM(ICommonRepo commonRepo, ILogService logService)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;
            ItemTappedCommand = new RelayCommand<SupportItem>(OnItemTapped);

            // This task is not awaited, so the constructor returns before any content exists.
            // Because GetContentAsync catches its own exceptions, a failed load shows up only as
            // properties left unset.
            GetContentAsync();
        }

        private async Task GetContentAsync()
        {
            try
            {
                List<DataModel.Support> supportItems = await _commonRepo.GetAllDataAsync<DataModel.Support>();

                // The Value of this record becomes the title of the extra button. If the call
                // returns null, reading Value throws, and the catch logs it before any property is
                // set.
                DataModel.Dictionaries membershipButtonContent = await _commonRepo.GetSingleDataAsync<DataModel.Dictionaries>("supportbuttonmembership");

                // Update ObservableCollection
                SupportOption = new ObservableCollection<SupportItem>(
                    supportItems.Select(item => new SupportItem
                    {
                        Title = item.Title,
                        Body = item.Body,
                        Key = item.Key,
                        Url = item.Url,
                        WebViewHeight = CalculateWebViewHeight(item.Body) // Initialize height dynamically
                    })
                )
                {
                    // The collection initializer adds this item after the mapped records, so the
                    // button always comes last. Its Body, Key and Url are empty, and its
                    // WebViewHeight keeps the default 0.
                    new SupportItem
                    {
                        Title = membershipButtonContent.Value,
                        Body = "",
                        Key = "",
                        Url = ""
                    }
                };

                // ToDictionary throws on a duplicate Key, and each indexer lookup below throws
                // KeyNotFoundException for a missing key. Either one stops the remaining
                // assignments, leaving only the properties set before it.
                List<DataModel.Dictionaries> contentDetails = await _commonRepo.GetAllDataAsync<DataModel.Dictionaries>();

                List<DataModel.ContactActions> contactDetails = await _commonRepo.GetAllDataAsync<DataModel.ContactActions>();

                // Make dictionaries for faster access
                Dictionary<string, string> contentDetailsDic = contentDetails.ToDictionary(d => d.Key, d => d.Value);

                // Make dictionaries for faster access
                Dictionary<string, (string Title, string Detail)> contactDetailsDictionary = contactDetails.ToDictionary(d => d.Key, d => (d.Title, d.Detail));

                // Set header and footer content
                HeaderTitle = contentDetailsDic["supportheadertitle"];
                HeaderDescriptionOne = contentDetailsDic["supportheaderdescriptionone"];
                HeaderDescriptionTwo = contentDetailsDic["supportheaderdescriptiontwo"];
                SupportFooterMedicoLegalTeamTitle = contentDetailsDic["supportfootermedicolegalteamtitle"];
                SupportFooterMembershipTeamTitle = contentDetailsDic["supportfootermembershipteamtitle"];

                // Each contact entry fills two properties: its Title and its Detail.
                MedicoLegalTeamPhoneUk = contactDetailsDictionary["medicolegalteamphoneuk"].Title;
                MedicoLegalDetails = contactDetailsDictionary["medicolegalteamphoneuk"].Detail;

                MedicoLegalInternational = contactDetailsDictionary["medicolegalteamphoneinternational"].Title;
                MedicoLegalInternationalDetail = contactDetailsDictionary["medicolegalteamphoneinternational"].Detail;

                MedicoLegalEmail = contactDetailsDictionary["medicolegalteamemail"].Detail;
                MedicoLegalEmailTitle = contactDetailsDictionary["medicolegalteamemail"].Title;

                MembershipTeamPhoneUk = contactDetailsDictionary["membershipteamphoneuk"].Title;
                MembershipDetails = contactDetailsDictionary["membershipteamphoneuk"].Detail;

                MembershipInternational = contactDetailsDictionary["membershipteamphoneinternational"].Title;
                MembershipInternationalDetail = contactDetailsDictionary["membershipteamphoneinternational"].Detail;

                MembershipEmailTitle = contactDetailsDictionary["membershipteamemail"].Title;
                MembershipEmailTitleDetail = contactDetailsDictionary["membershipteamemail"].Detail;
            }
            catch(Exception ex)
            {
                // The log records the class and method names. The page keeps whatever was assigned
                // before the failure.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(GetContentAsync));
            }
        }


        /// <summary>
        /// Being async void, this relies on its own catch. Any exception, including a null support
        /// argument, is logged.
        /// </summary>
        private async void OnItemTapped(SupportItem support)
        {
            try
            {
                // This is an exact, case-sensitive match on the displayed title, so a title with
                // different casing or wording takes the detail-page branch.
                if (support.Title == "Membership")
                {
                    // Navigate to the page using Shell navigation
                    if (Shell.Current.CurrentPage is not SupportMembershipLandingPage)
                        await Shell.Current.GoToAsync("SupportMembershipLandingPage");
                }
                else
                {
                    // Navigate to the page using Shell navigation
                    if (Shell.Current.CurrentPage is not SupportDetailPage)
                    {
                        // The item is passed as a JSON string under the "SupportItem" key, so the
                        // detail page has to deserialize it from that key and type. Shell URL-decodes
                        // string query values, so the JSON is escaped to arrive whole.
                        var supportJson = Uri.EscapeDataString(JsonConvert.SerializeObject(support));
                        // Checking the current page first stops a repeated tap from pushing a
                        // second copy of the same page. The true argument animates the transition.
                        await Shell.Current.GoToAsync("SupportDetailPage", true, new Dictionary<string, object>
                        {
                            { "SupportItem", supportJson }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Awaiting the log call inside the catch keeps the error from escaping the async
                // void method.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(OnItemTapped));
            }

        }

        // Method to calculate the height for a single bodyContent
        private double CalculateWebViewHeight(string bodyContent, int charactersPerLine = 50, double lineHeightEm = 1.0, double fontSizePx = 16)
        {
            // Calculate line height in pixels
            double lineHeightPx = lineHeightEm * fontSizePx;

            // The height is estimated from the character count alone. With the defaults, the line
            // height is 1.0 × 16 = 16 px. For example, a 120-character body gives ceil(120 / 50) =
            // 3 lines, so 3 × 16 = 48 px. An empty body gives 0, and a null body throws at Length.
            double totalHeight = Math.Ceiling(bodyContent.Length / (double)charactersPerLine) * lineHeightPx;

            // Add padding for safety
            double basePadding = 30;
            // The fixed 30 px is added to every result, so the 120-character example returns 78
            // and an empty body returns 30.
            return totalHeight + basePadding;
        }
    }
}
