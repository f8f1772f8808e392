/*
 * Lets the member pick which My News interests to follow. ManageInterestsVM only supplies the
 * header key and a load and save pair built on NewsChoices for Interests and NewsInterests, and
 * ManageChoicesVM does the rest. Its constructor starts loading the texts and choices without
 * awaiting, so the bound properties fill in later. ToggleSelection flips IsSelected on the items
 * held in ManageItems, and Done passes that same collection to the save delegate before going
 * back. Back leaves without saving, so any toggles made on the page are not stored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// Settings, Manage interests: the My News interests, shown as chosen in NewsInterests,
    /// toggled, and stored again with Done.
    /// </summary>
    public partial class ManageInterestsVM : ManageChoicesVM
    {
        /// <summary>
        /// The header key is also the key of the Manage interests row in SettingsVM, so the header
        /// and the menu row show the same text.
        /// </summary>
        public ManageInterestsVM(ICommonRepo contentRepo, ILogService errorLog)
            : base(contentRepo, errorLog, "settingsmanageinterests",
                   repo => NewsChoices.LoadAsync<Interests, NewsInterests>(repo),
                   (repo, items) => NewsChoices.SaveAsync<NewsInterests>(repo, items))
        {
        }
    }

    /// <summary>
    /// The manage pages' common part: header texts (Back, Header, Done), the choices, their
    /// toggle, and Done that saves and goes back.
    /// </summary>
    public abstract partial class ManageChoicesVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;
        private readonly string _headerKey;
        /// <summary>
        /// The load and save delegates come from each subclass, so this base class never names the
        /// stored types it reads or writes.
        /// </summary>
        private readonly Func<ICommonRepo, Task<ObservableCollection<ManageSettings>>> _load;
        private readonly Func<ICommonRepo, IEnumerable<ManageSettings>, Task> _save;

        [ObservableProperty] private string back;
        [ObservableProperty] private string header;
        [ObservableProperty] private string done;
        [ObservableProperty] private ObservableCollection<ManageSettings> manageItems = new();

        protected ManageChoicesVM(ICommonRepo contentRepo, ILogService errorLog, string headerKey,
            Func<ICommonRepo, Task<ObservableCollection<ManageSettings>>> load,
            Func<ICommonRepo, IEnumerable<ManageSettings>, Task> save)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            _headerKey = headerKey;
            _load = load;
            _save = save;
            // This call is not awaited. LoadContentAsync catches and logs its own exceptions, so a
            // failed load leaves empty texts and an empty list.
            _ = LoadContentAsync();
        }

        public async Task LoadContentAsync()
        {
            try
            {
                var dictionaries = await _contentRepo.GetAllDataAsync<Dictionaries>();
                // Uses the first entry whose key matches exactly. A missing key gives an empty
                // string rather than null.
                string Text(string key) => dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty;
                Back = Text("back");
                Header = Text(_headerKey);
                Done = Text("donebutton");
                // Assigning a new collection raises the change event for ManageItems. If reading
                // Dictionaries throws, this line is never reached and the list stays empty.
                ManageItems = await _load(_contentRepo);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        [RelayCommand]
        private void ToggleSelection(ManageSettings item)
        {
            // A null parameter is ignored.
            if (item != null)
                item.IsSelected = !item.IsSelected;
        }

        /// <summary>Stores the choices, so the My News feed reads them, and goes back.</summary>
        [RelayCommand]
        private async Task DoneTapped()
        {
            try
            {
                // Saving runs before navigation. If the save throws, GoToAsync is skipped and the
                // page stays open, and the error is logged.
                await _save(_contentRepo, ManageItems);
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(DoneTapped));
            }
        }

        /// <summary>
        /// DoneCommand is the generated DoneTappedCommand, exposed as IRelayCommand.
        /// </summary>
        public IRelayCommand DoneCommand => DoneTappedCommand;

        /// <summary>The header's back: leaves without storing.</summary>
        public IAsyncRelayCommand BackCommand { get; } = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
    }
}
