/*
 * Code-behind for a .NET MAUI content view whose layout comes from its paired XAML.
 */
using Microsoft.Maui.Controls;

namespace RENVIREL.Views.Settings;

public partial class PrivacyHeaderView : ContentView
{
    public PrivacyHeaderView()
    {
        // Builds the controls declared in the XAML; without this call the view shows nothing.
        InitializeComponent();
    }
}
