/*
 * Loads hint texts from a content repository into bindable properties for the app's hint overlays
 * and popups, and offers commands that navigate away from them. The constructor starts LoadContent
 * without awaiting it, so the properties start empty and fill in later, each raising a change
 * notification through the generated ObservableProperty setters. LoadContent reads the welcome
 * popup strings from Dictionaries records and the per-page hint strings from HintItems records,
 * picking each by a key and, for HintItems, also by a section key. The two navigation methods go
 * through the MAUI Shell, and one also opens a ResourceHint popup once the home page is reached.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Views.HintPages;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RENVIREL.Views;

namespace RENVIREL.ViewModels
{
    public partial class HintVM : ObservableObject
    {
        #region Command
       
        /// <summary>
        /// Each read of this property builds a new MAUI Command around Gotonextpage, and the
        /// GotonextpageCommand generated from the RelayCommand attribute runs the same method.
        /// </summary>
        public ICommand TopicsItemSelectButton => new Command(Gotonextpage);
        public ICommand ResourceGetStartedButton => new Command(Gotonextresourcepage);
        /// <summary>
        /// Source of the Dictionaries and HintItems records that LoadContent queries.
        /// </summary>
        private readonly ICommonRepo? _contentRepo;
        /// <summary>
        /// Receives any exception thrown while loading, together with the class name and the method
        /// name.
        /// </summary>
        private readonly ILogService _errorLog;
        public HintVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            // The returned Task is not awaited, so construction finishes before any data arrives,
            // and bindings pick up the values later through property change notifications.
            LoadContent();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Texts for the home page hints: each pair holds a hint's message and its button caption,
        /// both read from the homepagehints section.
        /// </summary>
        [ObservableProperty]
        private string homeMenuHintText;

        [ObservableProperty]
        private string homeMenuHintButton;

        [ObservableProperty]
        private string homeSupportHintText;

        [ObservableProperty]
        private string homeSupportHintButtonText;

        [ObservableProperty]
        private string homeMoreHintText;

        [ObservableProperty]
        private string homeMoreHintButtonText;

        /// <summary>
        /// Menu hint text and button caption for each landing page tab, one pair per section key.
        /// </summary>
        [ObservableProperty]
        private string newsMenuHintText;

        [ObservableProperty]
        private string newsMenuHintButtonText;

        [ObservableProperty]
        private string caseStudiesMenuHintText;

        [ObservableProperty]
        private string caseStudiesMenuHintButtonText;

        [ObservableProperty]
        private string guideMenuHintText;

        [ObservableProperty]
        private string guideMenuHintButtonText;

        [ObservableProperty]
        private string journalMenuHintText;

        [ObservableProperty]
        private string journalMenuHintButtonText;

        [ObservableProperty]
        private string videoMenuHintText;

        [ObservableProperty]
        private string videoMenuHintButtonText;

        [ObservableProperty]
        private string fAQMenuHintText;

        [ObservableProperty]
        private string fAQMenuHintButtonText;


        //-----------------Hints Pop up Section start here-----------------------

        [ObservableProperty]
        private string hintsWelcomeTitle;

        /// <summary>
        /// Together with the title above, the welcome popup strings come from Dictionaries records
        /// rather than HintItems.
        /// </summary>
        [ObservableProperty]
        private string hintsWelcomeDescription;

        [ObservableProperty]
        private string hintsWelcomeOkText;


        [ObservableProperty]
        private ObservableCollection<HintItems> homeHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> newsHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> caseStudyHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> guideHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> journalHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> videoHintItemList;

        [ObservableProperty]
        private ObservableCollection<HintItems> fAQsHintItemList;

        #endregion


        #region Methods

        /// <summary>
        /// Fills every text property in a fixed order inside one try block. Each lookup uses First,
        /// which throws when no record matches. The catch then logs the error, and the failing
        /// property and all later ones keep their prior values, which are null on a fresh instance.
        /// </summary>
        private async Task LoadContent()
        {
            try
            {
                // All Dictionaries records are fetched once and then searched in memory for each
                // key.
                var dictionaries=  await _contentRepo.GetAllDataAsync<Dictionaries>();
                // The conditional maps a null or empty Value to "", so a record whose Value is
                // null yields "", while a record holding "Welcome" yields "Welcome". The matching
                // query runs twice, once for the test and once for the result.
                HintsWelcomeTitle = String.IsNullOrEmpty(dictionaries.Where(x => x.Key == "hintswelcometitle").First().Value) ? "" : dictionaries.Where(x => x.Key == "hintswelcometitle").First().Value;
                HintsWelcomeDescription = String.IsNullOrEmpty(dictionaries.Where(x => x.Key == "hintswelcomedescription").First().Value) ? "" : dictionaries.Where(x => x.Key == "hintswelcomedescription").First().Value;
                HintsWelcomeOkText = String.IsNullOrEmpty(dictionaries.Where(x => x.Key == "hintswelcomeoktext").First().Value) ? "" : dictionaries.Where(x => x.Key == "hintswelcomeoktext").First().Value;

                // HintItems records are fetched once, and every lookup below filters this
                // in-memory list.
                var hintItemList = await _contentRepo.GetAllDataAsync<HintItems>();
                // A hint is identified by Key plus HintSectionKey, because the same Key, such as
                // menuhint, recurs across sections. If several records share both keys, the first
                // match wins.
                HomeMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "homepagehints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "homepagehints").First().Text;
                HomeMenuHintButton = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "homepagehints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "homepagehints").First().ButtonText;
                HomeSupportHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "supporthint" && x.HintSectionKey== "homepagehints").First().Text) ? "" : hintItemList.Where(x => x.Key == "supporthint" && x.HintSectionKey== "homepagehints").First().Text;
                HomeSupportHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "supporthint" && x.HintSectionKey== "homepagehints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "supporthint" && x.HintSectionKey== "homepagehints").First().ButtonText;
                HomeMoreHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "morehint" && x.HintSectionKey== "homepagehints").First().Text) ? "" : hintItemList.Where(x => x.Key == "morehint" && x.HintSectionKey== "homepagehints").First().Text;
                HomeMoreHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "morehint" && x.HintSectionKey== "homepagehints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "morehint" && x.HintSectionKey== "homepagehints").First().ButtonText;

                // Each landing page tab reads only its menuhint entry from its own section key,
                // for example landingpagenewshints for the news tab.
                NewsMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagenewshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagenewshints").First().Text;
                NewsMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagenewshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagenewshints").First().ButtonText;

                CaseStudiesMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagecasestudieshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagecasestudieshints").First().Text;
                CaseStudiesMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagecasestudieshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagecasestudieshints").First().ButtonText;

                GuideMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpageguideshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpageguideshints").First().Text;
                GuideMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpageguideshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpageguideshints").First().ButtonText;

                JournalMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagejournalshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagejournalshints").First().Text;
                JournalMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagejournalshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagejournalshints").First().ButtonText;

                VideoMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagepodcastsandvideoshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagepodcastsandvideoshints").First().Text;
                VideoMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagepodcastsandvideoshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagepodcastsandvideoshints").First().ButtonText;

                FAQMenuHintText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagefaqshints").First().Text) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagefaqshints").First().Text;
                FAQMenuHintButtonText = String.IsNullOrEmpty(hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagefaqshints").First().ButtonText) ? "" : hintItemList.Where(x => x.Key == "menuhint" && x.HintSectionKey== "landingpagefaqshints").First().ButtonText;
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, and because the constructor does not await
                // this Task, nothing else observes the exception.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadContent");
            }
        }

        /// <summary>
        /// Navigates to the landing page
        /// </summary>
        [RelayCommand]
        private async void Gotonextpage()
        {
            // Navigates by a route name equal to the page class name, which resolves only if Shell
            // knows a route with that name.
            await Shell.Current.GoToAsync(nameof(LandingPage));
        }

        /// <summary>
        /// Navigates to the home page and shows the resource hint
        /// </summary>
        private async void Gotonextresourcepage()
        {
            // The popup is created and shown only after the navigation task completes, so it opens
            // over the home page.
            await Shell.Current.GoToAsync(nameof(HomePage));
            var popup = new ResourceHint();
            // The Community Toolkit's ShowPopupAsync completes when the popup closes, so this
            // method stays suspended until the user dismisses it.
            await Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(popup);
        }
    #endregion
    }
}
