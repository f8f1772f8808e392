/*
 * Loads support-page text and three membership buttons from the local repository when the view
 * model is created, then handles taps on those buttons. The constructor wires ItemTappedCommand
 * and starts GetContentAsync without awaiting it, so the bound properties fill in after
 * construction and any failure there is only logged. A tap goes through OnItemTapped, which can
 * show a one-time hint popup, tracked in Preferences, before navigating with Shell. Before opening
 * the FAQ or guide listings, it first empties the SortFilterItem table.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RENVIREL.DataModels;
using RENVIREL.Helper;
using RENVIREL.Interfaces;
using RENVIREL.Models;
using RENVIREL.Views;
using RENVIREL.Views.HintPages;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RENVIREL.ViewModels
{
    public partial class SupportMembershipLandingVM : ObservableObject
    {
        private readonly ICommonRepo _commonRepo;
        private readonly ILogService _errorLog;

        /// <summary>
        /// The button list in display order; it is replaced as a whole collection, not changed item
        /// by item.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Dictionary> supportOption;


        #region Header      
        [ObservableProperty]
        private string headerTitle;

        [ObservableProperty]
        private string headerDescriptionOne;
        #endregion

        #region Footer
        [ObservableProperty]
        private string supportFooterMembershipTeamTitle;
        #endregion
        #region membershipTeamPhoneUk
        [ObservableProperty]
        private string membershipTeamPhoneUk;
        [ObservableProperty]
        private string membershipDetails;
        #endregion
        #region membershipTeamPhoneInternational
        [ObservableProperty]
        private string membershipInternational;
        [ObservableProperty]
        private string membershipInternationalDetail;
        [ObservableProperty]
        private string membershipInternationalTitle;
        #endregion
        #region membershipTeamEmail
        [ObservableProperty]
        private string membershipEmailTitleDetail;
        [ObservableProperty]
        private string membershipEmailTitle;
        #endregion

        public SupportMembershipLandingVM(ICommonRepo commonRepo, ILogService logService)
        {
            _commonRepo = commonRepo;
            _errorLog = logService;
            ItemTappedCommand = new RelayCommand<Dictionary>(OnItemTapped);
            // Not awaited, so the properties stay null until loading finishes; exceptions are
            // caught and logged inside, never reaching the constructor.
            GetContentAsync();
        }
        /// <summary>
        /// Get the List of Support Dictionaries Page Support
        /// Get the page Content
        /// </summary>
        /// <returns></returns>     
        private async Task GetContentAsync()
        {
            try
            {
                List<RENVIREL.DataModels.Dictionaries> DataList;
                // Only records whose Key is one of the three button keys come back. Ordering then
                // uses each key's IndexOf in desiredOrder, so manage gets 0, guide 1 and FAQs 2.
                // OrderBy is stable, so duplicate keys keep the repository's order.
                var buttons = await _commonRepo.GetListOfData<RENVIREL.DataModels.Dictionaries>(d => d.Key == "supportbuttonmanageyourmembership" || d.Key == "supportbuttonmembershipfaqs" || d.Key == "supportbuttonmembershipguide");
                // Create an explicit order
                List<string> desiredOrder = new() { "supportbuttonmanageyourmembership", "supportbuttonmembershipguide", "supportbuttonmembershipfaqs" };

                // Order the list based on the order of keys
                DataList = buttons.OrderBy(item => desiredOrder.IndexOf(item.Key)).ToList();
                // Map the database objects to model objects
                SupportOption = new ObservableCollection<Dictionary>(DataList.Select(item => new Dictionary { Id = item.Id, Value = item.Value, Key = item.Key, Updated = item.Updated }));
                // All Dictionaries records are fetched again here, separately from the filtered
                // button query, to look up the page text by key.
                var contentDetails = await _commonRepo.GetAllDataAsync<RENVIREL.DataModels.Dictionaries>();
                var membershipSupportContactDetails = await _commonRepo.GetAllDataAsync<RENVIREL.DataModels.ContactActions>();
                // ToDictionary throws on a duplicate key, and the indexers below throw when a key
                // is absent; either stops the remaining assignments, leaving the later properties
                // unset.
                var pageContent = contentDetails.ToDictionary(d => d.Key, d => d.Value);
                // Each contact key maps to a pair of its Title and Detail, read separately in the
                // lines below.
                var contactDetails = membershipSupportContactDetails.ToDictionary(d => d.Key, d => new { d.Title, d.Detail });
                HeaderTitle = pageContent["supportmembershipheadertitle"];
                HeaderDescriptionOne = pageContent["supportmembershipheaderdescriptionone"];
                SupportFooterMembershipTeamTitle = pageContent["supportfootermembershipteamtitle"];
                MembershipTeamPhoneUk = contactDetails["membershipteamphoneuk"].Title;
                MembershipDetails = contactDetails["membershipteamphoneuk"].Detail;
                MembershipInternational = contactDetails["membershipteamphoneinternational"].Title;
                MembershipInternationalDetail = contactDetails["membershipteamphoneinternational"].Detail;
                MembershipEmailTitle = contactDetails["membershipteamemail"].Title;
                MembershipEmailTitleDetail = contactDetails["membershipteamemail"].Detail;
            }
            catch (Exception ex)
            {
                // The log entry records the class name and method name with the exception.
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "GetContentAsync");
            }

        }
        public ICommand ItemTappedCommand { get; }

        /// <summary>
        /// async void because RelayCommand takes a synchronous action; nothing awaits this, so
        /// every exception must be caught here.
        /// </summary>
        private async void OnItemTapped(Dictionary support)
        {
            try
            {
                // Rebuilt on each tap, creating new popup instances; only PopupInstance is used
                // from each pair. Manage-membership has no entry, so it never gets a popup.
                var popupMapping = new Dictionary<string, PagePopupPair>
                {
                    { "supportbuttonmembershipfaqs", new PagePopupPair("ArticlesLandingPage", new FAQsHint()) },
                    { "supportbuttonmembershipguide", new PagePopupPair("ArticlesLandingPage", new GuideHint()) }
                };
                string key = support.Key;
                if (popupMapping.TryGetValue(key, out var pagePopupPair))
                {
                    // One flag per key, for example "PopupShownsupportbuttonmembershipfaqs"; once
                    // set to true, that popup is not shown again on this device.
                    string preferencesKey = $"PopupShown{key}";
                    if (!Microsoft.Maui.Storage.Preferences.Get(preferencesKey, false))
                    {
                        // ShowPopup is not awaited, so navigation below proceeds while the popup
                        // is still open.
                        Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopup(pagePopupPair.PopupInstance);
                        Microsoft.Maui.Storage.Preferences.Set(preferencesKey, true);
                    }
                }
                switch (key)
                {
                    case "supportbuttonmanageyourmembership":
                        await Shell.Current.GoToAsync("ProfileMemberPage");
                        break;
                    case "supportbuttonmembershipfaqs":
                        // Clears stored SortFilterItem rows before opening the listing, so no rows
                        // from an earlier selection remain.
                        await _commonRepo.TruncateTableAsync<SortFilterItem>();
                        // The articleTypeName query value carries a space encoded as %20.
                        await Shell.Current.GoToAsync("MembershipFaqLandingPage?articleTypeName=Membership%20FAQs");
                        break;
                    case "supportbuttonmembershipguide":
                        await _commonRepo.TruncateTableAsync<SortFilterItem>();
                        await Shell.Current.GoToAsync("MembershipGuideLandingPage?articleTypeName=Membership%20guides");
                        break;
                    // Keys other than the three buttons do nothing.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "OnItemTapped");
            }
        }
    }

}
