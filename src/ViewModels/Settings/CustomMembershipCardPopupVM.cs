/*
 * Shows a dialog whose title, message, button labels and payment address are read as text entries
 * from the content repository. The user can open that address in the browser or dismiss the
 * dialog. The constructor starts LoadContent without awaiting it, so the bound properties fill in
 * later and raise change notifications as they are set. Both commands close nothing until whoever
 * shows the dialog assigns ClosePopup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using System.Windows.Input;
namespace RENVIREL.ViewModels.Settings
{
    public partial class CustomMembershipCardPopupVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        /// <summary>
        /// Records each exception caught in LoadContent and Pay, tagged with this type's name and
        /// the failing method's name.
        /// </summary>
        private readonly ILogService _errorLog;
        private readonly ISQLiteDb _sqliteDb;

        [ObservableProperty]
        string membershipcardsubscriptionduedialogmessage;

        [ObservableProperty]
        string membershipcardsubscriptionduedialogtitle;

        [ObservableProperty]
        string cancelButton;

        [ObservableProperty]
        string payButton;

        [ObservableProperty]
        string membershipcardsubscriptionpaynowurl;


        public ICommand PayCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>Closes the popup that shows this view model; set by the popup.</summary>
        public Action ClosePopup { get; set; }

        public CustomMembershipCardPopupVM(ICommonRepo contentRepo, ILogService errorLog, ISQLiteDb sqliteDb)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            _sqliteDb = sqliteDb;
            // Pay catches and logs its own errors, so a tap never throws out of this command; both
            // commands close the popup.
            PayCommand = new Command(async () => { await Pay(); ClosePopup?.Invoke(); });
            CancelCommand = new Command(() => ClosePopup?.Invoke());
            LoadContent();
        }


        async Task LoadContent()
        {
            try
            {
                // Fetches only the listed keys in one query and indexes the rows by key. If two
                // rows share a key, ToDictionary throws and the catch logs it, so no property is
                // set.
                var contentDictionary = (await _contentRepo.GetListOfData<Dictionaries>(d =>
                    d.Key == "membershipcardsubscriptionduedialogmessage" ||
                    d.Key == "membershipcardsubscriptionduedialogtitle" ||
                    d.Key == "dialogcancelbutton" ||
                    d.Key == "membershipcardsubscriptionduedialogpaynowbutton" ||
                    d.Key == "settings" ||
                    d.Key == "back" ||
                    d.Key == "membershipcardsubscriptionpaynowurl"
                ))
                .ToDictionary(d => d.Key, d => d.Value);

                // Each lookup throws KeyNotFoundException when its key has no row, which stops the
                // assignments there. For example, a missing title row leaves the message set but
                // the title, both buttons and the address unchanged.
                Membershipcardsubscriptionduedialogmessage = contentDictionary["membershipcardsubscriptionduedialogmessage"];
                Membershipcardsubscriptionduedialogtitle = contentDictionary["membershipcardsubscriptionduedialogtitle"];
                CancelButton = contentDictionary["dialogcancelbutton"];
                PayButton = contentDictionary["membershipcardsubscriptionduedialogpaynowbutton"];
                Membershipcardsubscriptionpaynowurl = contentDictionary["membershipcardsubscriptionpaynowurl"];
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "LoadContent");
            }
        }

        private async Task Pay()
        {
            try
            {
                // A null or malformed address, for example after a failed LoadContent, throws here
                // and is logged, so nothing is launched.
                var uri = new Uri(Membershipcardsubscriptionpaynowurl);
                // On iOS a false result from the launcher is only written to the console; on other
                // platforms the result is not checked.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    if (!await Launcher.OpenAsync(uri))
                    {
                        Console.WriteLine("Failed to open URL");
                    }
                }
                else
                {
                    await Launcher.Default.OpenAsync(uri);
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "Pay");
            }
        }
    }
}
