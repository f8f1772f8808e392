/*
 * Drives a page that shows translated header, button, back and privacy-policy text plus a list of
 * countries, and routes the user onward. Construction starts GetContentAsync, which reads the text
 * from dictionary records by key and builds Countries from stored regions. The bound properties
 * raise change notifications, so the view updates when loading finishes. GoLoginPage sends the
 * user to GetStartedPage when a login flag is stored and to MemberLoginPage otherwise, while
 * BackCommand pops one level of Shell navigation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Services;
using RENVIREL.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    public partial class MemberCountryVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;
        private readonly IApiService _apiService;
        private readonly IArticleDataService _articleDataService;
        public ICommand BackCommand { get; }
        private readonly IPopularDataService _popularDataService;
        private readonly MemberLoginVM memberLoginVM;

        [ObservableProperty]
        private ObservableCollection<Country> countries;


        [ObservableProperty]
        private string headerOne;
        [ObservableProperty]
        private string headerTwo;
        [ObservableProperty]
        private string name;
        [ObservableProperty]
        private string memberCountryButton;
        [ObservableProperty]
        private string privacyPolicyText;
        [ObservableProperty]
        private string back;
        [ObservableProperty]
        private Country selectedCountry;
        public MemberCountryVM(ICommonRepo commonRepo, ILogService errorLog, IApiService apiService, IArticleDataService articleDataService, IPopularDataService popularDataService)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            _apiService = apiService;
            _articleDataService = articleDataService ?? throw new ArgumentNullException(nameof(articleDataService));
            _popularDataService = popularDataService ?? throw new ArgumentNullException(nameof(popularDataService));
            BackCommand = new Command(onBack);

            // The load is not awaited, so the text properties and Countries stay null until it
            // completes.
            GetContentAsync();
        }

        public async Task GetContentAsync()
        {
            var dict = await _commonRepo.GetListOfData<Dictionaries>(d => d.Key == "membercountryheaderone" || d.Key == "membercountryheadertwo" || d.Key == "membercountrybutton" ||
            d.Key == "landingpageprivacypolicy"|| d.Key == "back");
            // ToDictionary throws if two records share a key, and each indexer below throws
            // KeyNotFoundException when one of the five keys is absent.
            var contentDict = dict.ToDictionary(d => d.Key, d => d.Value);
            HeaderOne = contentDict["membercountryheaderone"];
            HeaderTwo = contentDict["membercountryheadertwo"];
            MemberCountryButton = contentDict["membercountrybutton"];
            Back = contentDict["back"];
            var regionList = await _commonRepo.GetAllDataAsync<Regions>();
            // Each region becomes a Country carrying only its Id and Title.
            Countries = new ObservableCollection<Country>(regionList.Select(x => new Country { Id = x.Id, Title = x.Title }));
            PrivacyPolicyText = contentDict["landingpageprivacypolicy"];

        }

        /// <summary>
        /// The toolkit generates a GoLoginPageCommand property for the view to bind.
        /// </summary>
        [RelayCommand]
        public async Task GoLoginPage()
        {
            var userNameId = Preferences.Get("loginflag", string.Empty);
            // Skipped when the login page is already showing, so repeated taps do not push it
            // again.
            if (Shell.Current.CurrentPage is not MemberLoginPage)
            {
                var logoutFlag = await SecureStorage.Default.GetAsync("logoutflag");
                if (!string.IsNullOrEmpty(logoutFlag))
                {
                    SecureStorage.Default.Remove("logoutflag");
                }

                // A non-empty loginflag preference means a stored login, which goes straight to
                // GetStartedPage.
                if (!string.IsNullOrEmpty(userNameId))
                {
                    await Shell.Current.GoToAsync($"{nameof(GetStartedPage)}");
                }
                else
                {
                    await Shell.Current.GoToAsync($"{nameof(MemberLoginPage)}");
                }
            }
        }

        public async void onBack()
        {
            // ".." is Shell's relative route for going back one page.
            await Shell.Current.GoToAsync("..");
        }


    }
}
