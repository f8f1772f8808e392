/*
 * Shows a MAUI page whose XAML bindings resolve against a ProofOfMembershipVM taken from
 * dependency injection.
 */
using RENVIREL.ViewModels;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;

namespace RENVIREL.Views;

public partial class ProofOfMembershipPage : ContentPage
{
    public ProofOfMembershipPage()
    {
        InitializeComponent();
        // Each construction builds a new app container; GetService returns null if the view model
        // is unregistered.
        BindingContext = MauiProgram.CreateMauiApp().Services.GetService<ProofOfMembershipVM>();
    }
}
