/*
 * Fills a support detail page from a JSON item passed through navigation and from repository text
 * and contact entries. The navigation setter deserializes the item and copies its title, body and
 * web view height into bindable properties. The body setter wraps raw HTML in a fixed style block
 * and applies it only after a 300 ms pause, so fast repeated assignments collapse into one update.
 * GetContent loads footer titles and medico-legal contact details by fixed keys, then reapplies
 * the item's title and body if the item is already set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RENVIREL.DataModels;
using RENVIREL.Helpers;
using RENVIREL.Models;
using RENVIREL.Views;
using System.Runtime.InteropServices.JavaScript;
using Newtonsoft.Json;
using System.Linq;
using RENVIREL.Interfaces;
using System.Threading;

namespace RENVIREL.ViewModels
{
    [QueryProperty(nameof(SupportItemJson), "SupportItem")]
    public partial class SupportDetailVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        public SupportDetailVM(ICommonRepo commonRepo, ILogService logService)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;
            // GetContent is started but not awaited, so the constructor returns before the
            // repository data arrives and those properties are filled in later.
            GetContent();
        }

        /// <summary>
        /// Set only by the SupportItemJson setter; GetContent reads it to reapply Title and Body.
        /// </summary>
        private SupportItem? supportItem;
        [ObservableProperty]
        private string? supportFooterMedicoLegalTeamTitle;
        [ObservableProperty]
        private string? supportFooterMembershipTeamTitle;
        [ObservableProperty]
        private string? medicoLegalTeamPhoneUk;
        [ObservableProperty]
        private string? medicoLegalDetails;
        [ObservableProperty]
        private string? membershipDetails;
        [ObservableProperty]
        private string? medicoLegalInternational;
        [ObservableProperty]
        private string? medicoLegalInternationalDetail;
        [ObservableProperty]
        private string? medicoLegalInternationalEmail;
        [ObservableProperty]
        private string medicoLegalEmailTitle;

        [ObservableProperty]
        private string medicoLegalEmail;

        private string? supportItemJson;
        public string? SupportItemJson
        {
            get => supportItemJson;
            set
            {
                supportItemJson = value;
                // A null or empty query value leaves supportItem null, so the bound properties
                // keep their previous values.
                supportItem = JsonConvert.DeserializeObject<SupportItem>(supportItemJson);
                if (supportItem != null)
                {
                    Title = supportItem.Title;
                    Body = supportItem.Body;
                    WebViewHeight = supportItem.WebViewHeight;
                }
            }
        }

        private double webViewHeight;
        public double WebViewHeight
        {
            get => webViewHeight;
            set => SetProperty(ref webViewHeight, value);
        }

        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        /// <summary>
        /// Shared between the Body setter and its delayed continuation, which reads whatever
        /// document was built last rather than the one present when its delay began.
        /// </summary>
        string htmlContent = string.Empty;
        private string body;
        public string Body
        {
            get => body;
            set
            {
                // The backing field holds the wrapped HTML document, not the raw value passed in,
                // so this test compares the new fragment against the earlier wrapped output.
                if (body != value)
                {
                    var styleBlock = $@"
                   <style>

                  body {{
                      font-size: 13px;

                     font-family: 'Arial', sans-serif;
                  }}

                  a {{
                      color: #17365d;
                  }}

                  p,
                  h2,
                  h3 {{

                      margin: 0;
                      padding-left: 10;
                      text-indent: 0;
                  }}

                 ol {{
                      margin: 0;
                      padding-left: 25px;
                      text-indent: 0;
                      list-style-type: decimal; / Ensure ordered lists use numbers /
                  }}

                  p {{
                      font-family: 'Arial', sans-serif;
                      margin-bottom: 15px;
                  }}

                  h2 {{
                      color: #17365D;
                      font-size: 28px;
                      margin-bottom: 19px;
                  }}

                  h3 {{
                      color: #17365d;
                      font-weight: 700;
                      font-size: 24px;
                      margin-bottom: 19px;
                  }}
                  h4{{
                            color:#17365d;
                            margin-bottom:19px;
                            font-size:22px;}}

                  li {{
                      font-family: 'Arial', sans-serif;
                      color: initial;
                      margin-bottom: 12px;
                  }}

                 ol li::marker {{
                      color: #e1161f; / Customize marker for ordered lists /
                  }}

                  ul {{
                      list-style-type: disc;
                  }}

                  ul li::marker {{
                      color: #e1161f;
                  }}
                    iframe {{
                         display: none;  
                           }}

                  p strong {{
                      font-weight: bold;
                  }}

                  </style>";
                    // For example, assigning "<p>Hi</p>" produces
                    // "<html><head><style>…</style></head><body><p>Hi</p></body></html>".
                    htmlContent = $"<html><head>{styleBlock}</head><body>{value}</body></html>";
                    // Cancelling the pending delay means only the last assignment within 300 ms
                    // reaches the bound property; assigning "a" and then "b" 100 ms later
                    // publishes only the wrapped "b".
                    _throttleCts?.Cancel();
                    _throttleCts = new CancellationTokenSource();
                    // The continuation is scheduled on the synchronization context captured when
                    // the setter runs, so the property change is raised on that context.
                    Task.Delay(300, _throttleCts.Token).ContinueWith(t =>
                    {
                        // ContinueWith runs even when the delay was cancelled, so this check is
                        // what drops the superseded updates.
                        if (!t.IsCanceled)
                        {
                            SetProperty(ref body, htmlContent);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
        /// <summary>
        /// Replaced on every Body change; the previous token is cancelled before a new one is
        /// created.
        /// </summary>
        private CancellationTokenSource? _throttleCts;

        public async Task GetContent()
        {

            var contentDetails = await _commonRepo.GetAllDataAsync<Dictionaries>();
            var contactActions = await _commonRepo.GetAllDataAsync<ContactActions>();
            // ToDictionary throws if two rows share a key, and the lookups below throw if a
            // required key is missing.
            var texts = contentDetails.ToDictionary(d => d.Key, d => d.Value);
            var contacts = contactActions.ToDictionary(d => d.Key, d => new { d.Title, d.Detail });

            SupportFooterMedicoLegalTeamTitle = texts["supportfootermedicolegalteamtitle"];
            SupportFooterMembershipTeamTitle = texts["supportfootermembershipteamtitle"];
            MedicoLegalTeamPhoneUk = contacts["medicolegalteamphoneuk"].Title;
            MedicoLegalDetails = contacts["medicolegalteamphoneuk"].Detail;
            MedicoLegalInternational = contacts["medicolegalteamphoneinternational"].Title;
            MedicoLegalInternationalDetail = contacts["medicolegalteamphoneinternational"].Detail;
            MedicoLegalEmailTitle = contacts["medicolegalteamemail"].Title;
            MedicoLegalEmail = contacts["medicolegalteamemail"].Detail;

            // Covers the case where the navigation item was set before loading finished, so the
            // item's title and body are applied again after the data arrives.
            if (supportItem != null)
            {
                Title = supportItem.Title;
                Body = supportItem.Body;
            }

        }
    }


}
