using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using RENVIREL.ViewModels;

namespace RENVIREL.Views;

public partial class MembershipCardPage : ContentPage
{
    private bool _overlayInputTransparent;

    public MembershipCardPageVM MembershipCardPageViewModel { get; }

    public MembershipCardPage(MembershipCardPageVM membershipCardPageViewModel)
    {
        // Must run first, because LogoImage and CardLogoImage exist only after the XAML has
        // loaded.
        InitializeComponent();

        // Set the logo images.
        LogoImage.Source = "main_logo.png";
        CardLogoImage.Source = "main_logo.png";

        // Set the ViewModel
        BindingContext = MembershipCardPageViewModel = membershipCardPageViewModel;
    }

    // Flip Card to Back and display only the BackGrid
    private async void OnFlipCardTapped(object sender, EventArgs e)
    {
        // Animate the front grid rotation
        await FrontGrid.RotateYTo(-90, 250);

        // Hide the front grid and show back grid
        FrontGrid.IsVisible = false;
        // Parked edge-on at 90 degrees so it becomes visible with no face showing, then turns in
        // to 0 as the second half of the flip.
        BackGrid.RotationY = 90;
        BackGrid.IsVisible = true;

        // Animate the back grid rotation
        await BackGrid.RotateYTo(0, 250);
    }

    // Flip Card to Front and display only the FrontGrid
    private async void OnFlipCardBackTapped(object sender, EventArgs e)
    {
        // Animate the back grid rotation
        await BackGrid.RotateYTo(90, 250);

        // Hide the back grid and show front grid
        BackGrid.IsVisible = false;
        // Starts edge-on from the opposite side (-90) so the return turn mirrors the forward flip.
        FrontGrid.RotationY = -90;
        FrontGrid.IsVisible = true;

        // Animate the front grid rotation
        await FrontGrid.RotateYTo(0, 250);
    }

    // Reset the card flip back
    private async void ResetFlipCard()
    {
        // Animate the back grid rotation
        await BackGrid.RotateYTo(90, 250);

        // Hide the back grid and show front grid
        BackGrid.IsVisible = false;
        FrontGrid.RotationY = -90;
        FrontGrid.IsVisible = true;

        // Animate the front grid rotation
        await FrontGrid.RotateYTo(0, 250);
    }

    private void OnCloseButtonTapped(object sender, EventArgs e)
    {
        // Not awaited, so the close tap returns at once while the card turns back to its front.
        ResetFlipCard();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The card is fetched on the first appearance; coming back from the website keeps it.
        if (!MembershipCardPageViewModel.DisplayContentPage)
            await MembershipCardPageViewModel.LoadCardAsync();
    }

    /// <summary>
    /// Any text holding "@" goes to the mail app; everything else is sent to the dialer as a tel:
    /// link.
    /// </summary>
    private async void OnLabelTapped(object sender, TappedEventArgs e)
    {
        var label = sender as Label;

        // Get the text from the label
        string text = label?.Text;

        // A label with an empty or null text opens nothing.
        if (!string.IsNullOrEmpty(text))
        {
            // Check if the text is an email
            if (text.Contains("@"))
            {
                // Open default email app with the email address
                await Launcher.OpenAsync(new Uri($"mailto:{text}"));
            }
            else // Assume it's a phone number
            {
                // Open default phone app with the phone number
                await Launcher.OpenAsync(new Uri($"tel:{text}"));
            }
        }
    }


}
