/*
 * Runs the My News interest step. It loads the page texts and every interest with its stored
 * choice, and lets the user flip choices on those items. On Continue it rewrites the NewsInterests
 * table from the list and then messages the home page. Toggles change the same ManageSettings
 * objects that ContinueAsync saves, so the saved choices are exactly the items the user sees as
 * selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// My News step 2: pick interests (stored in NewsInterests), then Continue tells the home page
    /// to show the next step.
    /// </summary>
    public partial class NewsInterestVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private string newsInterestsHeader;

        [ObservableProperty]
        private string newsInterestsDescription;

        [ObservableProperty]
        private string newsInterestsContinue;

        [ObservableProperty]
        private ObservableCollection<ManageSettings> manageInterests = new();

        public ICommand NewsInterestsContinueButton { get; }

        public NewsInterestVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            NewsInterestsContinueButton = new AsyncRelayCommand(ContinueAsync);
            // Not awaited: the texts and the list fill in when the data arrives.
            _ = LoadContent();
        }

        public async Task LoadContent()
        {
            try
            {
                // ToDictionary needs unique keys. A duplicated Dictionaries Key throws, the catch
                // logs it, and the texts and interest list stay unset.
                var texts = (await _contentRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                NewsInterestsHeader = texts.GetValueOrDefault("newsinterestsheader");
                NewsInterestsDescription = texts.GetValueOrDefault("newsinterestsdescription");
                NewsInterestsContinue = texts.GetValueOrDefault("newsinterestscontinue");
                ManageInterests = await NewsChoices.LoadAsync<Interests, NewsInterests>(_contentRepo);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContent));
            }
        }

        /// <summary>
        /// Generates ToggleSelectionCommand; a null item is ignored.
        /// </summary>
        [RelayCommand]
        private void ToggleSelection(ManageSettings item)
        {
            if (item != null)
                item.IsSelected = !item.IsSelected;
        }

        private async Task ContinueAsync()
        {
            try
            {
                // The step message follows only a finished save. A failed save is logged and sends
                // nothing, so the page stays on this step.
                await NewsChoices.SaveAsync<NewsInterests>(_contentRepo, ManageInterests);
                // Sent under this class's name as the token, so only recipients registered with
                // that token react.
                WeakReferenceMessenger.Default.Send(new BooleanMessage(true), nameof(NewsInterestVM));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(ContinueAsync));
            }
        }
    }
}
