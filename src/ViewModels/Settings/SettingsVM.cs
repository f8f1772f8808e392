/*
 * Builds the settings page's three menu groups from Dictionaries texts and routes taps by each
 * item's key. The constructor starts the load without awaiting it. Each item keeps its
 * Dictionaries key next to its display text, and ItemTapped switches on that key to pick a Shell
 * route. Sign out goes through its own command, which resolves CustomSignOutVM and calls it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// The settings page: membership and My News choices, sign out, and about/feedback.
    /// </summary>
    public partial class SettingsVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        /// <summary>
        /// These three collections are replaced whole by LoadContentAsync and never changed item by
        /// item.
        /// </summary>
        [ObservableProperty] private ObservableCollection<RENVIREL.Models.Settings> menuItemList = new();
        [ObservableProperty] private ObservableCollection<RENVIREL.Models.Settings> signOutMenuItemList = new();
        [ObservableProperty] private ObservableCollection<RENVIREL.Models.Settings> aboutMenuItemList = new();
        [ObservableProperty] private string back;
        [ObservableProperty] private string title;

        public SettingsVM(ICommonRepo contentRepo, ILogService errorLog)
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
                // Item keeps the key as well as the display text, because ItemTapped chooses its
                // route from the key. A missing text becomes an empty string.
                RENVIREL.Models.Settings Item(string key) => new RENVIREL.Models.Settings
                {
                    Key = key,
                    Value = dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty
                };
                Back = Item("back").Value;
                Title = Item("settings").Value;
                // Membership, interests and topics rows. Their keys must match the cases in
                // ItemTapped to navigate.
                MenuItemList = new ObservableCollection<RENVIREL.Models.Settings>
                {
                    Item("supportbuttonmanageyourmembership"), Item("settingsmanageinterests"), Item("settingsmanagetopics")
                };
                SignOutMenuItemList = new ObservableCollection<RENVIREL.Models.Settings> { Item("settingssignout") };
                AboutMenuItemList = new ObservableCollection<RENVIREL.Models.Settings> { Item("settingsabout"), Item("settingsgivefeedback") };
            }
            catch (Exception ex)
            {
                // If reading Dictionaries fails, the lists stay empty and the failure is only
                // logged.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        [RelayCommand]
        private async Task ItemTapped(RENVIREL.Models.Settings item)
        {
            // A null item or a key not listed here, such as "settingssignout", gives a null route,
            // and nothing happens.
            string route = item?.Key switch
            {
                "supportbuttonmanageyourmembership" => "ProfileMemberPage",
                "settingsmanageinterests" => "ManageInterestsPage",
                "settingsmanagetopics" => "ManageTopicsPage",
                "settingsabout" => "AboutPage",
                "settingsgivefeedback" => "GiveFeedbackPage",
                _ => null
            };
            if (route != null)
                await Shell.Current.GoToAsync(route);
        }

        [RelayCommand]
        private async Task SignOut(RENVIREL.Models.Settings item)
        {
            // The sign-out view model is taken from the services of MauiProgram.CreateMauiApp().
            var signOut = MauiProgram.CreateMauiApp().Services.GetService<CustomSignOutVM>();
            await signOut.SignOutAsync();
        }

        /// <summary>The header's back: one level up in Shell navigation.</summary>
        public IAsyncRelayCommand BackCommand { get; } = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
    }
}
