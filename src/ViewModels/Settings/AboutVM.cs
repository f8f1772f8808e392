using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// The about page: copyright, the app's version, and the terms and privacy items.
    /// </summary>
    public partial class AboutVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty] private string copyright;
        [ObservableProperty] private string appVersion;
        [ObservableProperty] private string appVersionnumber;
        [ObservableProperty] private ObservableCollection<About> termsandcondition = new();
        [ObservableProperty] private string back;
        [ObservableProperty] private string title;

        public AboutVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            // Set in the constructor, so the version shows even if loading the texts fails.
            AppVersionnumber = AppInfo.Current.VersionString;
            _ = LoadContentAsync();
        }

        private async Task LoadContentAsync()
        {
            try
            {
                var dictionaries = await _contentRepo.GetAllDataAsync<Dictionaries>();
                // Returns the value of the first row with the key, or an empty string when there
                // is none, so a missing key leaves a blank label instead of failing.
                string Text(string key) => dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty;
                Back = Text("back");
                Title = Text("settingsabout");
                Copyright = Text("aboutcopyright");
                AppVersion = Text("aboutappversion");
                // Order is held as a string; the terms item is built first and privacy second.
                Termsandcondition = new ObservableCollection<About>
                {
                    new About { Key = "termsandconditions", Value = Text("termsandconditions"), Order = "1" },
                    new About { Key = "privacypolicy", Value = Text("privacypolicy"), Order = "2" }
                };
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        [RelayCommand]
        private async Task ItemTapped(About item)
        {
            // Only these two Keys navigate; a null item or any other Key does nothing.
            if (item?.Key == "termsandconditions")
                await Shell.Current.GoToAsync("TermsAndConditionsPage");
            else if (item?.Key == "privacypolicy")
                await Shell.Current.GoToAsync("PrivacyPolicyPage");
        }

        /// <summary>The header's back: one level up in Shell navigation.</summary>
        public IAsyncRelayCommand BackCommand { get; } = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
    }
}
