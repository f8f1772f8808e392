/*
 * Code-behind for the app's flyout navigation menu: tap handlers read the tapped row's text or
 * bound item and turn it into a Shell route, a topic query or an external browser launch. Resource
 * rows look their text up in a route table. They skip a repeat tap by remembering the last
 * resource type and the page it opened, and they show a one-time hint popup per type, tracked in
 * Preferences. Unmatched text in the resource and plain menu handlers falls back to HomePage. The
 * view model resolved in the constructor supplies the topic items and the social link targets.
 */
using CommunityToolkit.Maui.Views;
using RENVIREL.DataModels;
using RENVIREL.Helper;
using RENVIREL.ViewModels;
using RENVIREL.Views.HintPages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Platform;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using System.Web;
using System.ComponentModel.DataAnnotations;
using RENVIREL.Models;

namespace RENVIREL.Views;

public partial class MainNavMenuPage : ContentView
{
    /// <summary>
    /// Text of the last resource row that led to navigation; it stays null until the first such
    /// tap, so the repeat check cannot match before then.
    /// </summary>
    private string _lastArticleType = null;
    /// <summary>
    /// The Shell page shown right after that navigation, compared by reference with the current
    /// page.
    /// </summary>
    private Page _lastArticlePage;

    public MainNavMenuPage()
	{
		InitializeComponent();
        Shell.SetNavBarIsVisible(this, false);

        // The view model comes from the running app's service provider, so it shares its services.
        BindingContext = Application.Current.Handler.MauiContext.Services.GetService<MainNavMenuVM>();
    }

    private async void SettingMenuItem_Clicked(object sender, EventArgs e)
    {
        Shell.Current.FlyoutIsPresented = false;
        await Shell.Current.GoToAsync($"SettingsPage");
    }

    private async void FavouritesMenuItem_Clicked(object sender, EventArgs e)
    {
        Shell.Current.FlyoutIsPresented = false;

        await Shell.Current.GoToAsync("EditFavouritesPage");
    }

    private async void ResourceMenuItem_Clicked(object sender, EventArgs e)
    {
        Shell.Current.FlyoutIsPresented = false;

        // The sender must be a Frame whose content is a StackLayout; the first Label inside
        // supplies the lookup text, and any other layout ends the handler quietly.
        var frame = sender as Frame;
        if (frame?.Content is not StackLayout stackLayout)
            return;

        var label = stackLayout.Children.OfType<Label>().FirstOrDefault();
        if (label == null)
            return;

        string buttonText = label.Text;

        // Keys must equal the label text exactly, including case; for example "Case studies"
        // navigates with articleTypeName=Case Study as a query parameter.
        var routeMap = new Dictionary<string, string>
    {
        { "News", "ArticlesLandingPage?articleTypeName=News" },
        { "Journals", "JournalMainLandingPage" },
        { "Case studies", "ArticlesLandingPage?articleTypeName=Case Study" },
        { "FAQs", "ArticlesLandingPage?articleTypeName=FAQ" },
        { "Guides", "ArticlesLandingPage?articleTypeName=Guide" },
        { "Podcasts and videos", "ArticlesLandingPage?articleTypeName=Video" },
    };

        if (routeMap.TryGetValue(buttonText, out var route))
        {
            // Tapping the resource type recorded in _lastArticleType does nothing while the page it
            // opened is still the one shown; once the user has gone elsewhere it opens again.
            if (_lastArticleType == buttonText && Shell.Current.CurrentPage == _lastArticlePage)
                return;

            await Shell.Current.GoToAsync(route);
            // Recorded only after GoToAsync completes, so CurrentPage is the page the route just
            // opened.
            _lastArticleType = buttonText;
            _lastArticlePage = Shell.Current.CurrentPage;

            var popupMap = new Dictionary<string, PagePopupPair>
        {
            { "News", new PagePopupPair("ArticlesLandingPage", new NewsHint()) },
            { "Journals", new PagePopupPair("ArticlesLandingPage", new JournalHint()) },
            { "Case studies", new PagePopupPair("ArticlesLandingPage", new CaseStudyHint()) },
            { "FAQs", new PagePopupPair("ArticlesLandingPage", new FAQsHint()) },
            { "Guides", new PagePopupPair("ArticlesLandingPage", new GuideHint()) },
            { "Podcasts and videos", new PagePopupPair("ArticlesLandingPage", new VideoHint()) }
        };

            if (popupMap.TryGetValue(buttonText, out var popupPair))
            {
                // For example, tapping "FAQs" uses the key PopupShownFAQs; while that preference
                // stays true, the FAQ hint is not shown again.
                string preferenceKey = $"PopupShown{buttonText}";
                if (!Preferences.Get(preferenceKey, false))
                {
                    // The popup appears after navigation has finished, over the newly shown page.
                    Application.Current.MainPage.ShowPopup(popupPair.PopupInstance);
                    Preferences.Set(preferenceKey, true);
                }
            }
        }
        else
        {
            // Any label text missing from the table, such as an edited caption, sends the user to
            // HomePage.
            await Shell.Current.GoToAsync("HomePage");
        }
    }


    private async void MenuItem_Clicked(object sender, EventArgs e)
    {
        Shell.Current.FlyoutIsPresented = false;

        // The rows are Labels; a Button row gives its text the same way.
        string buttonText = (sender as Label)?.Text ?? ((Button)sender).Text;

        // Use a dictionary to map button text to navigation routes
        var routeMap = new Dictionary<string, string>
            {
                { "Membership card", "MembershipCardPage" },
                { "Get help and support", "SupportMainLandingPage" },
                { "Privacy policy", "PrivacyPolicyPage" },
                { "Proof of membership", "ProofOfMembershipPage" }
            };

        // Check if the button text matches anything in the routeMap
        if (routeMap.TryGetValue(buttonText, out var route))
        {
            await Shell.Current.GoToAsync(route);
        }
        else
        {
            // As with resource rows, unmatched text opens HomePage.
            await Shell.Current.GoToAsync("HomePage");
        }
    }
    
    private async void TopicsMenuItem_Clicked(object sender, EventArgs e)
    {
        // TopicsItemList on this view model is scanned for the item bound to the tapped label.
        var viewModel = this.BindingContext as MainNavMenuVM;
        Shell.Current.FlyoutIsPresented = false;
        if (sender is Label label)
        {
            foreach (var topicsItem in viewModel.TopicsItemList)
            {
                // The row's own topic is matched, so a title the converter reshapes still opens it,
                // and topics sharing a title trigger a single navigation.
                if (label.BindingContext == topicsItem)
                {
                    // Only the topic's title is passed, under the key topicsItems, as a navigation
                    // parameter object.
                    var Params = new Dictionary<string, object>
                    {
                        { "topicsItems", topicsItem.Title }
                    };

                    await Shell.Current.GoToAsync("TopicsArticlesLandingPage", Params);
                }
            }
        }
    }
    private async void twitterMenuItem_Clicked(object sender, EventArgs e)
    {
        var viewModel = this.BindingContext as MainNavMenuVM;

        if (viewModel is not null)
        {
            // Opens the view model's link in the platform's preferred browser mode; unlike the
            // other handlers, the flyout is left open.
            await Browser.OpenAsync(viewModel.TwitterMenuItem, BrowserLaunchMode.SystemPreferred);
        }
    }

    private async void youtubeMenuItem_Clicked(object sender, EventArgs e)
    {
        var viewModel = this.BindingContext as MainNavMenuVM;

        if (viewModel is not null)
        {
            // Same pattern as the Twitter link, using the YouTube target.
            await Browser.OpenAsync(viewModel.YoutubeMenuItem, BrowserLaunchMode.SystemPreferred);
        }
    }

    private async void facebookMenuItem_Clicked(object sender, EventArgs e)
    {
        var viewModel = this.BindingContext as MainNavMenuVM;

        if (viewModel is not null)
        {
            // Same pattern again, using the Facebook target.
            await Browser.OpenAsync(viewModel.FacebookMenuItem, BrowserLaunchMode.SystemPreferred);
        }
    }
}
