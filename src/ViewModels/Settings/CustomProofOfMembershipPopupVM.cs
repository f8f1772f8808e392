/*
 * Shows a payment-due dialog whose text and payment address come from the content repository. Only
 * the message comes from its own key, membershipsubscriptionduedialogmessage; the title, buttons
 * and address come from the same keys used by the membership card dialog. The constructor starts
 * LoadContent without awaiting it, so bindings update as each property is set. Both commands rely
 * on ClosePopup being assigned by the dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using System.Windows.Input;
namespace RENVIREL.ViewModels.Settings
{
    public partial class CustomProofOfMembershipPopupVM : ObservableObject
    {
        private readonly ICommonRepo _contentRepo;
        /// <summary>
        /// Records each exception caught in LoadContent and Pay, tagged with this type's name and
        /// the failing method's name.
        /// </summary>
        private readonly ILogService _errorLog;
        private readonly ISQLiteDb _sqliteDb;

        [ObservableProperty]
        string membershipsubscriptionduedialogmessage;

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

        public CustomProofOfMembershipPopupVM(ICommonRepo contentRepo, ILogService errorLog, ISQLiteDb sqliteDb)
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
                // Fetches only the listed keys in one query and indexes the rows by key. A
                // duplicate key makes ToDictionary throw, and the catch logs it before any
                // property is set.
                var contentDictionary = (await _contentRepo.GetListOfData<Dictionaries>(d =>
                    d.Key == "membershipsubscriptionduedialogmessage" ||
                    d.Key == "membershipcardsubscriptionduedialogtitle" ||
                    d.Key == "dialogcancelbutton" ||
                    d.Key == "membershipcardsubscriptionduedialogpaynowbutton" ||
                    d.Key == "settings" ||
                    d.Key == "back" ||
                    d.Key == "membershipcardsubscriptionpaynowurl"
                ))
                .ToDictionary(d => d.Key, d => d.Value);

                // A key with no row throws KeyNotFoundException and skips every later assignment.
                // For example, if the message row is missing, all five properties stay unset.
                Membershipsubscriptionduedialogmessage = contentDictionary["membershipsubscriptionduedialogmessage"];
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
                // The address must be an absolute URI; a null or malformed value throws here and
                // is logged, so no browser opens.
                var uri = new Uri(Membershipcardsubscriptionpaynowurl);
                // Only the iOS branch checks the launcher's result, writing a console line when it
                // reports false.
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
