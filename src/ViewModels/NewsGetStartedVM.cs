/*
 * Backs a news introduction screen: it fills title, description and call-to-action text from
 * stored key/value entries. When its button runs, it broadcasts a true message under this class
 * name and records in preferences that the screen was shown. Loading is not awaited, so the text
 * arrives later through change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace RENVIREL.ViewModels
{
    public partial class NewsGetStartedVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        private readonly ILogService errorLog;
        [ObservableProperty]
        private string myNewsTitle;


        [ObservableProperty]
        private string myNewsDescription;


        [ObservableProperty]
        private string myNewsCalltoAction;


        public bool VisibleNews = false;
        public System.Windows.Input.ICommand NewsGetStartedButton
        {
            get { return new Microsoft.Maui.Controls.Command(Gotonextpage); }
        }
        public NewsGetStartedVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            this._contentRepo = contentRepo;
            this.errorLog = errorLog;

            // Not awaited; LoadContent catches and logs its own failures, so construction returns
            // before the text is set.
            LoadContent();


        }

        public async Task LoadContent()
        {
            try
            {
                var settingsList = await _contentRepo.GetAllDataAsync<Dictionaries>();
                // Duplicate keys make ToDictionary throw, and so does a missing key below; either
                // way, properties already assigned keep their values and the rest stay unset.
                var settings = settingsList.ToDictionary(d => d.Key, d => d.Value);

                MyNewsTitle = settings["mynewstitle"];

                MyNewsDescription = settings["mynewsdescription"];


                MyNewsCalltoAction = settings["mynewscalltoaction"];

            }
            catch (Exception ex)
            {
                // Log the exception
                await errorLog.InsertErrorLogAsync(ex, this.GetType().Name, "LoadContent");
            }
        }
        [RelayCommand]
        private void Gotonextpage()
        {


            VisibleNews = true;


            // Only receivers registered with this same token get the message.
            WeakReferenceMessenger.Default.Send(new BooleanMessage(VisibleNews), nameof(NewsGetStartedVM));

            Preferences.Set("IsNewsgetstartedShown", true);
        }
    }
}
