/*
 * Runs the My News topic step. It loads the page texts and every topic together with its stored
 * choice, and lets the user flip choices on those items. On Continue it rewrites the
 * NewsTopicsItems table from the list, then sends a message for the next step. Toggles change the
 * same ManageSettings objects that ContinueAsync saves, so choices persist only on items that came
 * from LoadContent.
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
    /// My News step 3: pick topics (stored in NewsTopicsItems), then Continue tells the home page
    /// to show the next step.
    /// </summary>
    public partial class NewsConfigurationVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty]
        private string newsTopicsHeader;

        [ObservableProperty]
        private string newsTopicsDescription;

        [ObservableProperty]
        private string newsTopicsContinue;

        [ObservableProperty]
        private ObservableCollection<ManageSettings> manageTopics = new();

        public ICommand NewsTopicsContinueButton { get; }

        public NewsConfigurationVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            NewsTopicsContinueButton = new AsyncRelayCommand(ContinueAsync);
            // Not awaited: the texts and the list fill in when the data arrives.
            _ = LoadContent();
        }

        public async Task LoadContent()
        {
            try
            {
                // ToDictionary needs each Dictionaries Key exactly once. A repeated key throws,
                // the catch logs it, and neither the texts nor the topic list get set.
                var texts = (await _contentRepo.GetAllDataAsync<Dictionaries>()).ToDictionary(d => d.Key, d => d.Value);
                NewsTopicsHeader = texts.GetValueOrDefault("newstopicsheader");
                NewsTopicsDescription = texts.GetValueOrDefault("newstopicsdescription");
                NewsTopicsContinue = texts.GetValueOrDefault("newstopicscontinue");
                ManageTopics = await NewsChoices.LoadAsync<Topics, NewsTopicsItems>(_contentRepo);
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContent));
            }
        }

        /// <summary>
        /// Generates ToggleSelectionCommand for the list items; a null parameter is ignored.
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
                // The message below is sent only after the save completes. If saving throws, the
                // error is logged and no step change is sent.
                await NewsChoices.SaveAsync<NewsTopicsItems>(_contentRepo, ManageTopics);
                // The token is this class's name, so only recipients registered under that token
                // receive this step change.
                WeakReferenceMessenger.Default.Send(new BooleanMessage(true), nameof(NewsConfigurationVM));
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(ContinueAsync));
            }
        }
    }
}
