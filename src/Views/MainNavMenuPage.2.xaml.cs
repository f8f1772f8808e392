using RENVIREL.ViewModels;
using Microsoft.Maui.Controls;

namespace RENVIREL.Views;

public partial class MainNavMenuPage : ContentView
{
    public MainNavMenuPage()
    {
        InitializeComponent();
        // Hides the Shell navigation bar for this view; the XAML sets the same flag.
        Shell.SetNavBarIsVisible(this, false);
    }
}
