/*
 * Supplies the first-run screen's texts and its navigation commands. The constructor starts
 * GetContentAsync without awaiting it, so the bound texts begin null and fill in through change
 * notification once the Dictionaries rows are read. The join, member login, privacy and terms
 * commands each push a Shell route, while Back and Done pop one level.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Views;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// First-run hub: leads to joining (ShowWebsitePage), to member login (MemberCountryPage), to the
    /// privacy policy and to the terms. Also the binding context of ShowWebsitePage and its header.
    /// </summary>
    public partial class LandingVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private string landingpagetitle;
        [ObservableProperty]
        private string landingpagedescription;
        [ObservableProperty]
        private string landingpagejoinbutton;
        [ObservableProperty]
        private string landingpageloginbutton;
        [ObservableProperty]
        private string privacyPolicyText;
        [ObservableProperty]
        private string termsText;
        [ObservableProperty]
        private string landingpagejoinurl;
        [ObservableProperty]
        private string back;
        [ObservableProperty]
        private string header;
        [ObservableProperty]
        private string done;

        public ICommand BackCommand { get; }
        public ICommand DoneCommand { get; }

        public LandingVM(ICommonRepo commonRepo, ILogService errorLog)
        {
            _commonRepo = commonRepo;
            _errorLog = errorLog;
            // BackCommand and DoneCommand are one command instance, so both buttons pop the
            // current Shell page.
            BackCommand = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
            DoneCommand = BackCommand;
            _ = GetContentAsync();
        }

        public async Task GetContentAsync()
        {
            try
            {
                // One filtered read takes every key starting with "landingpage" plus three keys
                // shared with other pages. ToDictionary throws on a duplicate Key, and the catch
                // then logs it before any text is assigned.
                var dict = (await _commonRepo.GetListOfData<Dictionaries>(d => d.Key.StartsWith("landingpage") ||
                        d.Key == "termsandconditions" || d.Key == "back" || d.Key == "donebutton"))
                    .ToDictionary(d => d.Key, d => d.Value);
                // GetValueOrDefault gives null for a key absent from the table, so that property
                // stays null rather than failing the load.
                Landingpagetitle = dict.GetValueOrDefault("landingpagetitle");
                Landingpagedescription = dict.GetValueOrDefault("landingpagedescription");
                Landingpagejoinbutton = dict.GetValueOrDefault("landingpagejoinbutton");
                Landingpageloginbutton = dict.GetValueOrDefault("landingpageloginbutton");
                PrivacyPolicyText = dict.GetValueOrDefault("landingpageprivacypolicy");
                TermsText = dict.GetValueOrDefault("termsandconditions");
                Landingpagejoinurl = dict.GetValueOrDefault("landingpagejoinurl");
                Back = dict.GetValueOrDefault("back");
                // The header of ShowWebsitePage reuses the join button's text rather than a key of
                // its own.
                Header = Landingpagejoinbutton;
                Done = dict.GetValueOrDefault("donebutton");
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown; the constructor discards the task, so nothing
                // else observes them.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(GetContentAsync));
            }
        }

        /// <summary>
        /// The attribute generates JoinCommand, and likewise a command for each of the three
        /// methods below, for the view to bind.
        /// </summary>
        [RelayCommand]
        private Task Join() => Shell.Current.GoToAsync(nameof(ShowWebsitePage));

        [RelayCommand]
        private Task MemberLogin() => Shell.Current.GoToAsync(nameof(MemberCountryPage));

        [RelayCommand]
        private Task PrivacyPolicy() => Shell.Current.GoToAsync(nameof(PrivacyPolicyPage));

        [RelayCommand]
        private Task Terms() => Shell.Current.GoToAsync(nameof(TermsAndConditionsPage));
    }
}
