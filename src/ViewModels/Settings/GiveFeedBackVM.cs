/*
 * Loads the feedback page's back label, title and form address from the Dictionaries table without
 * waiting, and offers a command that goes one level up.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;

namespace RENVIREL.ViewModels.Settings
{
    /// <summary>
    /// The feedback page: the organisation's feedback form, at the address the content gives.
    /// </summary>
    public partial class GiveFeedBackVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService _errorLog;

        [ObservableProperty] private string rENVIRELFeedbackUrl;
        [ObservableProperty] private string back;
        [ObservableProperty] private string title;

        public GiveFeedBackVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            _ = LoadContentAsync();
        }

        private async Task LoadContentAsync()
        {
            try
            {
                // If reading the table throws, the catch logs it and all three values stay unset.
                var dictionaries = await _contentRepo.GetAllDataAsync<Dictionaries>();
                // Takes the first row for each key, or an empty string when the key is absent. A
                // missing address therefore leaves the feedback URL empty rather than throwing.
                string Text(string key) => dictionaries.FirstOrDefault(d => d.Key == key)?.Value ?? string.Empty;
                Back = Text("back");
                Title = Text("settingsgivefeedback");
                RENVIRELFeedbackUrl = Text("givefeedbackurl");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(LoadContentAsync));
            }
        }

        /// <summary>The header's back: one level up in Shell navigation.</summary>
        public IAsyncRelayCommand BackCommand { get; } = new AsyncRelayCommand(() => Shell.Current.GoToAsync(".."));
    }
}
