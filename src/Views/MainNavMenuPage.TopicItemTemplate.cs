/*
 * Builds the template that shows each topic in the menu as a tappable label inside a white frame.
 * The label's text comes from the item's Name, its color comes from a resource looked up first on
 * this page and then app-wide, and each tap goes to TopicsMenuItem_Clicked.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Net.Security;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace RENVIREL.Views;

public partial class MainNavMenuPage : ContentView
{
    // Item layout for one topic in the menu list
    private DataTemplate CreateTopicsMenuItemTemplate()
    {
        // The factory runs for each realized item, so every row gets its own label and tap
        // recognizer.
        return new DataTemplate(() =>
        {
            var topicsMenuItem = new Label
            {
                StyleId = "TopicsMenuItem",
                Margin = new Thickness(15, 5, 0, 5),
                BackgroundColor = Colors.Transparent,
                FontFamily = "FreightSans-Pro-Medium",
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 350
            };
            topicsMenuItem.SetBinding(Label.TextProperty, "Name");
            // If neither dictionary holds the key, FindResource returns null and null is what gets
            // set here.
            topicsMenuItem.SetValue(Label.TextColorProperty, FindResource("RENVIRELBlue"));

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TopicsMenuItem_Clicked;
            topicsMenuItem.GestureRecognizers.Add(tapGesture);

            var itemFrame = new Frame
            {
                Margin = new Thickness(0, -1, 0, -1),
                Padding = new Thickness(1),
                BackgroundColor = Colors.White,
                BorderColor = Colors.Transparent,
                CornerRadius = 0,
                Content = topicsMenuItem
            };

            var itemLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start
            };
            itemLayout.Children.Add(itemFrame);

            return itemLayout;
        });
    }

    private object FindResource(string key)
    {
        // A key in the page's own resources wins over the same key in the application resources.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
