/*
 * Loads the header markup, then stretches the view horizontally.
 */
using Microsoft.Maui.Controls;

namespace RENVIREL.Views.Settings;

public partial class HeaderView : ContentView
{
    public HeaderView()
    {
        InitializeComponent();
        // Set after loading, so this overrides any markup value.
        HorizontalOptions = LayoutOptions.FillAndExpand;
    }
}
