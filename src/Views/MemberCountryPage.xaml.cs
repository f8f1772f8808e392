/*
 * Lets the user pick a single country from a list, keeps a continue button enabled only while a
 * country is selected, and saves the chosen country's title and id to secure storage. Either
 * handler can drive the selection: a tap on an item's grid or the collection view's selection
 * change. Both write the same two storage keys, so the most recent selection is the one kept.
 */
using Microsoft.Extensions.DependencyInjection;
namespace RENVIREL.Views;

using System.Linq;
using RENVIREL.ViewModels;
using RENVIREL.Models;

public partial class MemberCountryPage : ContentPage
{
    public MemberCountryPage()
    {
        InitializeComponent();
        // GetService returns null if MemberCountryVM is unregistered, and the tap handler then
        // skips all selection logic.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<MemberCountryVM>();
    }
    async void OnPrivacyPolicyTapped(object sender, TappedEventArgs e)
    {
        await Shell.Current.GoToAsync($"PrivacyPolicyPage");
    }

    public async void OnCountryTapped(object sender, EventArgs e)
    {
        var viewModel = BindingContext as MemberCountryVM;
        if (viewModel != null)
        {
            var grid = sender as Grid;
            var country = grid?.BindingContext as Country;
            if (country != null)
            {
                if (country.IsSelected)
                {
                    // A tap on the selected country deselects it
                    country.IsSelected = false;
                    MemberCountryButton.IsEnabled = false;
                }
                else
                {
                    // Otherwise it becomes the only selected country
                    foreach (var c in viewModel.Countries)
                    {
                        c.IsSelected = false;
                    }
                    country.IsSelected = true;
                    MemberCountryButton.IsEnabled = true;
                    // A null title or id is stored as an empty string; deselecting writes nothing,
                    // so earlier values stay stored.
                    await SecureStorage.Default.SetAsync("CountryName", country.Title ?? string.Empty);
                    await SecureStorage.Default.SetAsync("RegionId", country.Id ?? string.Empty);
                }
            }
        }
        // Runs even when no view model or country was found.
        MemberCountryButton.TextColor = Colors.White;
    }
    public async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only the first previous and current items are used.
        var previousSelected = e.PreviousSelection.FirstOrDefault() as Country;
          if (previousSelected != null)
        {
            previousSelected.IsSelected = false;
        }
    
        var selectedCountry = e.CurrentSelection.FirstOrDefault() as Country;
        if (selectedCountry != null)
        {
            selectedCountry.IsSelected = true;
            MemberCountryButton.IsEnabled = true;
            await SecureStorage.Default.SetAsync("CountryName", selectedCountry.Title ?? string.Empty);
            await SecureStorage.Default.SetAsync("RegionId", selectedCountry.Id ?? string.Empty);
        }
        else
        {
            // An empty selection disables the button but leaves the stored values in place.
            MemberCountryButton.IsEnabled = false;
        }
        MemberCountryButton.TextColor = Colors.White;
    }
}
