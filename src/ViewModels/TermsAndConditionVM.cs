/*
 * Loads the terms and conditions and privacy policy texts for a MAUI page and exposes them as
 * bindable properties. The constructor starts the load without awaiting it. The load reads short
 * labels and two HTML bodies from the common repository, wraps each body in a styled HTML
 * document, and assigns the results so bound views update as each property changes. A back command
 * pops the Shell navigation stack.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using RENVIREL.ModelRepositories;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    public partial class TermsAndConditionVM : ObservableObject
    {
        /// <summary>
        /// Supplies both kinds of lookup by string key: Dictionaries items for short labels and
        /// Content items for titled HTML bodies.
        /// </summary>
        private readonly ICommonRepo _contentRepo;
        /// <summary>
        /// The toolkit source generator turns each of these fields into a public property with a
        /// capitalised name, such as HeaderText. Only those properties raise change notification,
        /// so the code below assigns the properties, never the fields.
        /// </summary>
        [ObservableProperty]
        string headerText;
        [ObservableProperty]
        string termsAndConditionsBodyText;
        [ObservableProperty]
        string privacyPolicyHeaderText;
        [ObservableProperty]
        string privacyPolicyBodyText;
        [ObservableProperty]
        string privacytitle;
        [ObservableProperty]
        string title;
        [ObservableProperty]
        string back;

        /// <summary>
        /// Used only in the catch block of the content load.
        /// </summary>
        private readonly ILogService _errorLog;

        /// <summary>
        /// Both fields and the command are set before the load starts, because the load runs on its
        /// own and reads the repository and log fields. Views may bind before any text arrives; the
        /// values appear as each assignment raises its notification.
        /// </summary>
        public TermsAndConditionVM(ICommonRepo contentRepo, ILogService errorLog)
        {
            _contentRepo = contentRepo;
            _errorLog = errorLog;
            BackCommand = new RelayCommand(OnBack);
            _=GetContentAsync();
        }

        public async Task GetContentAsync()
        {
            // The constructor discards this task, so failures are logged here.
            try
            {
            // The three label lookups run one after another and finish before any label is
            // assigned. If one throws, no label is set and the body loads below are skipped,
            // because all the steps share one try block.
            var back = await _contentRepo.GetSingleDataAsync<Dictionaries>("back");
            var title = await _contentRepo.GetSingleDataAsync<Dictionaries>("termsandconditions");
            var policy = await _contentRepo.GetSingleDataAsync<Dictionaries>("privacypolicy");
            Privacytitle = policy.Value;
            Title = title.Value;
            Back = back.Value;


            // Reuses the key of the title lookup, but asks for the Content type, so it reads a
            // different kind of record.
            var terms = await _contentRepo.GetSingleDataAsync<Content>("termsandconditions");
            // With no terms stored, the terms page gets an empty body and the privacy policy below
            // still loads.
            HeaderText = terms?.Title;
           
            // The &nbsp; entities become plain spaces.
            var termsBody = terms?.Body.Replace("&nbsp;", " ");
            // Reused for both documents. The terms document is assigned to its property before the
            // privacy document overwrites this variable.
            string content = null;
                
            // The body is already HTML, so the rest goes into the page as it is, other entities
            // and link addresses included, with only target="_blank" removed.
            var termsHtml = RemoveTargetBlank(termsBody);
                // Double braces are literal CSS braces in the interpolated string.
                content = $@"
                <html>
                <head>
                    <style>
                       
                        body {{                          
                            font-size: 13px;
                          font-family: 'Arial', sans-serif;


                        }}
                                     a {{
                                         color:#17365d;
                                         font-weight:normal;
                            
                                     }}

                                            p, h2, h3{{margin: 0;
                                            padding-left: 10; 
                                            text-indent: 0; 
                                        }}

                                          ol {{margin: 0;
                                            padding-left: 25; 
                                            text-indent: 0; 
                                        }}

                    p {{ 
                          margin-bottom: 15px;
                          font-family: 'Arial', sans-serif;
                        }}

                        h2 {{
                            color:#17365d;
                            font-weight:700;
                            font-size:28px;
                           margin-bottom:19px;
                        }}
                        h3 {{
                            color:#17365d;
                            font-weight:700;
                            font-size: 24px;
                             margin-bottom:19px;                           
                        }}
                        h4 {{
                            color:#000000;
                            font-weight:550;
                            font-size: 18px;
                            margin-top:25px;
                            font-family: 'Arial', sans-serif;
                        }}
                        ol {{
                            list-style-type: decimal;
                      
           
                        }}
                        ol li::marker {{
                            color: #e1161f;
                        
                     
                        }}
                        li {{
                            color: initial;
                            margin-bottom:12px;
                             font-family: 'Arial', sans-serif;
               
                        }}
                        p strong a {{
                                color: Black; 
                                font-weight: bold; 
                                text-decoration: none; 
                            }}
                    </style>
                </head>
                <body>
                    <h4>{HeaderText}</h4>
                    {termsHtml}
                </body>
                </html>";
            // Assigned once, after the whole document is built, so bound views receive a single
            // complete page.
            TermsAndConditionsBodyText = content;

            // Loaded only after the terms document is assigned. A failure while loading the terms
            // therefore also leaves the privacy policy unloaded.
            var privacy = await _contentRepo.GetSingleDataAsync<Content>("privacypolicy");
            if (privacy != null)
            {
                PrivacyPolicyHeaderText = privacy.Title;

                // This step runs only when a record exists, and reads its Body directly.
                var privacyBody = privacy.Body.Replace("&nbsp;", " ");

                // As for the terms, the HTML goes in as it is.
                var privacyHtml = RemoveTargetBlank(privacyBody);

                    content = $@"
              <html>
              <head>
                  <style>
                      body {{
                          font-family: 'Arial', sans-serif;
                          font-size: 13px;
                          margin: 0px;
                          padding: 0px;
                      }}
                      p {{
                          margin: 10px 0px 0px 0px;
                          padding: 10px;
                          font-weight:normal;
                      }}
                      a {{
                          color:#17365d;
                          font-weight:normal;
                      }}
                      h4 {{
                            color:#000000;
                            font-weight:550;
                            font-size: 18px;
                            margin-top:25px;
                            font-family: 'Arial', sans-serif;
                          }}
                      </style>
                  </head>
                  <body>
                  <h4>{PrivacyPolicyHeaderText}</h4>
                      {privacyHtml}
                  </body>
                  </html>";
                // The privacy document uses a smaller stylesheet than the terms document. Only the
                // body font, paragraph spacing, link colour and the h4 heading are styled.
                PrivacyPolicyBodyText = content;
            }
            else
            {
                // Only the header is cleared. PrivacyPolicyBodyText keeps its earlier value, which
                // is null on a first load.
                PrivacyPolicyHeaderText = "";
            }
            }
            catch (Exception ex)
            {
                // Records the exception with the class and method names. Any properties assigned
                // before the failure keep their values.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, nameof(GetContentAsync));
            }
        }
        /// <summary>
        /// Removes only the exact text target="_blank" with double quotes. Variants such as single
        /// quotes or extra spaces stay in the HTML. A null or empty input is returned unchanged, so
        /// a missing body does not throw here.
        /// </summary>
        private string RemoveTargetBlank(string htmlContent)
        {
            if(!string.IsNullOrEmpty(htmlContent))
            {
                htmlContent = htmlContent.Replace("target=\"_blank\"", "");
            }

            return htmlContent;
        }
        private async void OnBack()
        {
            // In Shell navigation, ".." goes back one level, to the page that pushed this one.
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Get-only, so the constructor is the only place it can be assigned.
        /// </summary>
        public ICommand BackCommand { get; }
    }
}
