using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RENVIREL.DataModels;
using RENVIREL.Services;
using RENVIREL.Services.Utilities;
using RENVIREL.ViewModels;

namespace RENVIREL.Views
{
    public partial class MainNavMenuPage : ContentView
    {
        // ----------------------------------------------------
        // Services & state
        // ----------------------------------------------------
        private readonly FileService _fileService = new FileService();
        private readonly EncryptedJSONParser _jsonProcessor;
        private readonly LoggingService _logger = new LoggingService(nameof(MainNavMenuPage));

        // Optional tint set; callers can also use SetIconPerText(text, color)
        public static Color IconColorPerText { get; set; } = Colors.White;

        public MainNavMenuPage()
        {
            // 1) bootstrap XAML
            InitializeComponent();

            // 2) configure JSON reader via the encrypted-json parser
            IConfigurationBuilder builder = new ConfigurationBuilder();
            _jsonProcessor = new EncryptedJSONParser(_fileService, builder);

            // 3) tint icons on load (safe too)
            this.Loaded += (_, __) => SetIconPerText("", IconColorPerText);
        }

        /// <summary>
        /// Swap the left accordion icon based on the menu item text.
        /// </summary>
        public void OnContentLoaded(string btnText)
        {
            // IconColorPerText is static, so every instance of this view tints with the same
            // color.
            SetIconPerText(btnText, IconColorPerText);
        }

        // ----------------------------------------------------
        // Icon tinting helper
        // ----------------------------------------------------
        public void SetIconPerText(string text, Color iconColor)
        {
            // The empty string passed by the Loaded handler returns here, so that call changes no
            // icon.
            if (string.IsNullOrWhiteSpace(text)) return;

            // Matching ignores case and surrounding spaces, so the case labels must stay
            // lowercase; unmatched text leaves every icon unchanged.
            switch (text.Trim().ToLowerInvariant())
            {
                case "school_contract":
                    MainMenuItemListSelectionExpander.IconColor = iconColor;
                    break;

                case "hospital_contract":
                    MainMenuHospitalListExpander.IconColor = iconColor;
                    break;

                case "education_contract":
                    MainMenuContractsListExpander.IconColor = iconColor;
                    break;

                case "add_info":
                    MainMenuAddInfoExpander.IconColor = iconColor;
                    break;

                case "issues_reports":
                    aboutusExpanderIEvents.IconColor = iconColor;
                    break;

                case "trainings":
                    ChildBrachOpenRENVIRELCourses.IconColor = iconColor;
                    break;

                case "download_app":
                    DownloadAppButton.IconColor = iconColor;
                    break;

                case "about":
                    aboutusExpander.IconColor = iconColor;
                    break;

                case "privacy_policy":
                    PrivacyPolicyMenuItem.IconColor = iconColor;
                    break;

                case "terms_service_strings":
                    TermAndServiceMenuItem.IconColor = iconColor;
                    break;

                case "cancell_account":
                    CANCELLAccountMenuItem.IconColor = iconColor;
                    break;

                case "delete_account":
                    DeleteAccountMenuItem.IconColor = iconColor;
                    break;
            }
        }

        // ----------------------------------------------------
        // Item template of the help & support menu list
        // ----------------------------------------------------
        internal DataTemplate CreateHelpSupportItemTemplate()
        {
            // The factory runs for each item the list realizes, so every item gets its own grid,
            // button, handler subscription and resource lookup.
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid
                {
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };

                var helpsupportlistMenuItem = new Button
                {
                    StyleId = "HelpsupportlistMenuItem",
                    Margin = new Thickness(6, -15, 0, 0),
                    BackgroundColor = Colors.Transparent,
                    FontFamily = "FreightSans-Pro-Medium",
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                helpsupportlistMenuItem.Clicked += MenuItem_Clicked;
                // The binding context is the list item, so each button shows that item's Value.
                helpsupportlistMenuItem.SetBinding(Button.TextProperty, new Binding(nameof(MenuItems.Value)));

                object? renvirelBlue = null;
                // The page's own resources are searched first and the application's only if the
                // key is absent there; if neither has it, the button keeps its default text color.
                bool found = Resources.TryGetValue("RENVIRELBlue", out renvirelBlue);
                if (!found && Application.Current != null)
                    found = Application.Current.Resources.TryGetValue("RENVIRELBlue", out renvirelBlue);
                if (found)
                    helpsupportlistMenuItem.SetValue(Button.TextColorProperty, renvirelBlue);

                helpsupportlistMenuItem.VerticalOptions = LayoutOptions.Center;

                itemGrid.Children.Add(helpsupportlistMenuItem);
                return itemGrid;
            });
        }

        // ----------------------------------------------------
        // Button handlers
        // ----------------------------------------------------

        protected async void OnDeleteClicked(object sender, EventArgs e)
        {
            // The handler is async void, so any exception that escapes it cannot be observed by a
            // caller; the catch below is the only place failures from the reads or alerts get
            // handled.
            try
            {
                string contentXpressAccount = await _jsonProcessor.JSONReadAsync("ContentXpressAccount");
                string userName = await _jsonProcessor.JSONReadAsync("UserName");

                // A blank or missing user name shows an alert and stops before the confirmation
                // prompt appears.
                if (string.IsNullOrWhiteSpace(userName))
                {
                    await Application.Current!.MainPage!.DisplayAlert("Oh No!",
                        "Something went wrong trying to delete the user's account. Please contact our support team. They will be able to help you.",
                        "OK");
                    return;
                }

                // The accept button is labelled with the user name and the cancel button reads
                // "Cancel"; the result is true only when the user-name button is tapped.
                bool confirmation = await Application.Current!.MainPage!.DisplayAlert(
                    "Account Deletion",
                    "To delete your account, contact support at support@mail.example.\n",
                    userName, "Cancel");

                if (!confirmation)
                    return;  // user cancelled
            }
            catch (Exception ex)
            {
                // The exception goes to the log only; the user sees a generic message.
                _logger.Error("OnDeleteClicked failed", ex);
                await Application.Current!.MainPage!.DisplayAlert("Error",
                    "Something went wrong trying to delete your account. Please contact our support team.",
                    "OK");
            }
        }

        protected async void OnBetaServerClicked(object sender, EventArgs e)
        {
            try
            {
                // Only "PRE" writes "yes" and sets the flag to true; any other environment value
                // writes the other marker and clears the flag. Both keys receive the same value in
                // either branch.
                if (WebAddressService.EnvironmentValue == "PRE")
                {
                    await _jsonProcessor.JSONWriteAsync("connect_new_server", "yes");
                    await _jsonProcessor.JSONWriteAsync("connect_new_server_message", "yes"); 
                    MainPage.IsToConnectPreServer = true;
                }
                else
                {
                    
                    await _jsonProcessor.JSONWriteAsync("connect_new_server", "Not_conected");
                    await _jsonProcessor.JSONWriteAsync("connect_new_server_message", "Not_conected");
                    MainPage.IsToConnectPreServer = false;
                }

                // Every write is awaited before CheckRoute is called.
                await _jsonProcessor.JSONWriteAsync("LocateCourse", ""); // clear locator
                (Application.Current!.MainPage as MainPage)?.CheckRoute("connectBETA");
            }
            catch (Exception ex)
            {
                // A failed write skips the remaining writes and the route change, and this failure
                // is only logged, with no alert shown.
                _logger.Error("OnBetaServerClicked failed", ex);
            }
        }

        protected void downloadappclicked(object sender, EventArgs e)
        {
            try { Launcher.OpenAsync("https://app.example"); }
            catch { /* ignore */ }
        }
    }
}
